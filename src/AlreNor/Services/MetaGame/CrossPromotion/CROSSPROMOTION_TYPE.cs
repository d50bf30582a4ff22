namespace AlreNor.Services.MetaGame.CrossPromotion
{
    /// <summary>
    /// The places a promotion is shown; CrossPromotionController.crossPromotionAdsTypes gives each
    /// one's server ads type, media kind and size.
    /// </summary>
    public enum CROSSPROMOTION_TYPE { INTERSTITIAL_IMAGE, INTERSTITIAL_VIDEO, HUB_FEATURE }
}
