namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// A product of the "product_packs" category: it sells other products together; what it holds
    /// is in its category fields.
    /// </summary>
    public class ShopProductPack : ShopProduct
    {
    }
}
