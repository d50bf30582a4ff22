using AlreNor.Services.DevTools;

namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// One of a product's assets (a picture, a model, ...), kept as the JSON object the server
    /// gave.
    /// </summary>
    public class ShopProductAsset : JSONObjectClass
    {
    }
}
