using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.DevTools.Request;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    /// <summary>
    /// What each CROSSPROMOTION_TYPE asks the server for and how it is shown.
    /// </summary>
    public class CrossPromotionAdsType
    {
        public readonly string  adsType;
        public readonly bool    isVideo;
        public readonly Vector2 size;

        public CrossPromotionAdsType(string adsType, bool isVideo, Vector2 size)
        {
            this.adsType = adsType;
            this.isVideo = isVideo;
            this.size = size;
        }
    }

    /// <summary>
    /// Fetches promotions from the server and keeps the last one of each ads type.
    /// </summary>
    public static class CrossPromotionController
    {
        public static readonly Dictionary<CROSSPROMOTION_TYPE, CrossPromotionAdsType> crossPromotionAdsTypes = new Dictionary<CROSSPROMOTION_TYPE, CrossPromotionAdsType>
        {
            { CROSSPROMOTION_TYPE.INTERSTITIAL_IMAGE, new CrossPromotionAdsType("interstitial_image", false, new Vector2(600, 600))  },
            { CROSSPROMOTION_TYPE.INTERSTITIAL_VIDEO, new CrossPromotionAdsType("interstitial_video", true,  new Vector2(600, 600))  },
            { CROSSPROMOTION_TYPE.HUB_FEATURE,        new CrossPromotionAdsType("hub_feature",        false, new Vector2(1000, 500)) },
        };

        /// <summary>
        /// The last promotion fetched, by ads type.
        /// </summary>
        public static Dictionary<string, CrossPromotionModel> promotions = new Dictionary<string, CrossPromotionModel>();

        /// <summary>
        /// Asks the server for a promotion of this type; slug asks for one application, null lets the
        /// server choose. With useCache, the last promotion of this type is given again without a
        /// request. An answer that is no valid application, or one of another ads type, rejects.
        /// </summary>
        public static IPromise<CrossPromotionModel> GetPromotion(CROSSPROMOTION_TYPE crossPromotionType, string slug, bool useCache)
        {
            string adsType = crossPromotionAdsTypes[crossPromotionType].adsType;
            if (useCache && promotions.ContainsKey(adsType))
            {
                return Promise<CrossPromotionModel>.Resolved(promotions[adsType]);
            }
            JSONObject param = new JSONObject();
            param.Add("ads_type", adsType);
            if (slug != null) { param.Add("slug", slug); }
            return RequestHandler.Post("/crosspromotion/get", param).Then(
                response =>
                {
                    var promotion = new CrossPromotionModel();
                    if (!promotion.InitWithCheck(response.Data["promotion"].AsObject) || promotion.AdsType != adsType)
                    {
                        return Promise<CrossPromotionModel>.Rejected(new AlreNorError(ERROR_STATUS.UNKNOWN_ERROR, "No valid " + adsType + " promotion."));
                    }
                    promotions[adsType] = promotion;
                    return Promise<CrossPromotionModel>.Resolved(promotion);
                }
            );
        }
    }
}
