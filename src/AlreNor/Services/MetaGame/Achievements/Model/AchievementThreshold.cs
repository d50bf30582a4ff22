using AlreNor.Libs.JSON;
using AlreNor.Services.MetaGame.Shop;

namespace AlreNor.Services.MetaGame.Achievements.Model
{
    /// <summary>
    /// A step of an achievement and the shop product it gives ({"prize": {"category_id", "product_id",
    /// "quantity"}}); Prize is null for a step without one.
    /// </summary>
    public class AchievementThreshold
    {
        public ShopProductRef Prize { get; private set; }

        public AchievementThreshold(JSONObject json)
        {
            JSONObject prize = json["prize"].AsObject;
            if (prize != null) { Prize = new ShopProductRef(prize); }
        }
    }
}
