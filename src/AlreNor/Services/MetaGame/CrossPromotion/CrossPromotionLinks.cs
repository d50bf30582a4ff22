using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    /// <summary>
    /// A promotion's links by platform. The game ships for Android, so only that link is read.
    /// </summary>
    public class CrossPromotionLinks
    {
        private readonly string _android;

        public CrossPromotionLinks(JSONObject json)
        {
            if (json == null) { return; }
            _android = json["android"].AsString;
        }

        /// <summary>
        /// Null when the promotion has no link.
        /// </summary>
        public string GetURL()
        {
            return _android;
        }
    }
}
