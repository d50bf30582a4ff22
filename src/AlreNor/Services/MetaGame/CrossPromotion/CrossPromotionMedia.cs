using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    /// <summary>
    /// A promotion's image or video: its address and its size in pixels.
    /// </summary>
    public class CrossPromotionMedia
    {
        public string URL    { get; private set; }
        public int    Width  { get; private set; }
        public int    Height { get; private set; }

        public CrossPromotionMedia(JSONObject json)
        {
            if (json == null) { return; }
            URL    = json["url"].AsString;
            Width  = json["width"].AsInt;
            Height = json["height"].AsInt;
        }

        /// <summary>
        /// The image, downloaded once and then reused.
        /// </summary>
        public IPromise<Sprite> GetSprite()
        {
            return Media.GetSprite(URL, true);
        }
    }
}
