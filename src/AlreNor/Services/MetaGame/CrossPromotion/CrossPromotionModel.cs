using AlreNor.Libs.JSON;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    /// <summary>
    /// An application of the studio as the server describes it for promotion and for the hub.
    /// PromotionMedia, Links and ImpressionTrackingLinks are never null; a missing one is empty.
    /// </summary>
    public class CrossPromotionModel
    {
        public string              Slug                    { get; private set; }
        public string              Name                    { get; private set; }
        public string              AdsType                 { get; private set; }
        public bool                IsVideo                 { get; private set; }
        public string              AndroidAppId            { get; private set; }
        public CrossPromotionMedia PromotionMedia          { get; private set; }
        public CrossPromotionLinks Links                   { get; private set; }
        public CrossPromotionLinks ImpressionTrackingLinks { get; private set; }

        /// <summary>
        /// Reads json and tells whether it describes an application: false, leaving the model as it
        /// was, when json is null or has no slug or no name.
        /// </summary>
        public bool InitWithCheck(JSONObject json)
        {
            if (json == null) { return false; }
            if (string.IsNullOrEmpty(json["slug"].AsString) || string.IsNullOrEmpty(json["name"].AsString)) { return false; }
            Slug                    = json["slug"].AsString;
            Name                    = json["name"].AsString;
            AdsType                 = json["ads_type"].AsString;
            IsVideo                 = json["is_video"].AsBool;
            AndroidAppId            = json["android_app_id"].AsString;
            PromotionMedia          = new CrossPromotionMedia(json["media"].AsObject);
            Links                   = new CrossPromotionLinks(json["links"].AsObject);
            ImpressionTrackingLinks = new CrossPromotionLinks(json["impression_tracking_links"].AsObject);
            return true;
        }
    }
}
