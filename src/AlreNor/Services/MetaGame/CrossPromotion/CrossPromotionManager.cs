/*
 * Keeps one persistent manager that preloads cross-promotions and shows them, with video
 * promotions played through pooled VideoPlayers that render into a shared RenderTexture. Init
 * waits for the selected application and then gets one promotion per requested type, reusing a
 * pending or finished promise from CachedPromises. It also creates a muted, looping, paused
 * VideoPlayer for each video promotion that is not already pooled. CheckAndDisplayCrossPromo runs
 * Init first when CrossPromotionController lacks the promotion or a needed player, then calls
 * DisplayCrossPromo. DisplayCrossPromo records an impression, starts playback and triggers a fresh
 * Init. HideCrossPromo detaches and rewinds a player.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using AlreNor.Services.GamingCloud;
using RSG;
using UnityEngine.Video;
using AlreNor.Tools.NET;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class CrossPromotionManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first manager whose Start runs; until then the Instance getter logs a warning
        /// and returns null.
        /// </summary>
        private static CrossPromotionManager _instance;

        public static CrossPromotionManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    Debug.LogWarning("You should have put this script to a GameObject");
                }
                return _instance;
            }
        }

        public RenderTexture texture;

        public List<CROSSPROMOTION_TYPE> PreloadTypes;

        /// <summary>
        /// Static and keyed by slug + "_" + ad type, so every caller shares these players and finds
        /// one by rebuilding the same key. The players themselves are components on the manager's
        /// GameObject.
        /// </summary>
        public static Dictionary<string, VideoPlayer> CrossPromotionVideoPlayer = new Dictionary<string, VideoPlayer>();

        /// <summary>
        /// Holds one promise per type, either pending or resolved. An entry is dropped on rejection
        /// and on display, so the next Init for that type requests again.
        /// </summary>
        Dictionary<CROSSPROMOTION_TYPE, IPromise<CrossPromotionModel>> CachedPromises = new Dictionary<CROSSPROMOTION_TYPE, IPromise<CrossPromotionModel>>();

        void Start()
        {
            // A later duplicate destroys itself and returns before Init, so only the first manager
            // preloads and persists across scenes.
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }
            else
            {
                if (_instance == null)
                {
                    _instance = this;
                }
            }

            Init(PreloadTypes);
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Initialize the crosspromotion. Fetch the media for the game
        /// </summary>
        public IPromise Init(CROSSPROMOTION_TYPE crossPromotionType)
        {
            return Init(new List<CROSSPROMOTION_TYPE>() { crossPromotionType });
        }

        /// <summary>
        /// Initialize the crosspromotion. Fetch the media for the game
        /// </summary>
        public IPromise Init(List<CROSSPROMOTION_TYPE> crossPromotionTypes)
        {    
            return ApplicationController.GetSelectedApplication(true)
            .Then(delegate (GamingCloud.Application app)
            {
                var lstPromises = new List<IPromise<CrossPromotionModel>>();
                foreach (CROSSPROMOTION_TYPE crossPromotionType in crossPromotionTypes)
                {
                    // Reusing the cached promise keeps repeated Init calls for one type from
                    // starting parallel requests.
                    if (CachedPromises.ContainsKey(crossPromotionType))
                    {
                        lstPromises.Add(CachedPromises[crossPromotionType]);
                        continue;
                    }
                    var promise = CrossPromotionController.GetPromotion(crossPromotionType, null, false);
                    CachedPromises.Add(crossPromotionType, promise);
                    // Removing the entry on rejection lets a later Init retry instead of reusing
                    // the failed promise.
                    promise.Catch(err =>
                    {
                        CachedPromises.Remove(crossPromotionType);
                    });
                    lstPromises.Add(promise);
                }
                // All resolves with every model only once each request succeeds and rejects if any
                // one fails, so the video step below never runs on partial data.
                return Promise<CrossPromotionModel>.All(lstPromises);
            })
            .Then(delegate (IEnumerable<CrossPromotionModel> crossPromotionData)
            {
                foreach (CrossPromotionModel crossPromo in crossPromotionData)
                {
                    if (crossPromo.IsVideo)
                    {
                        string crossPromoVideoPlayerKey = crossPromo.Slug + "_" + crossPromo.AdsType;
                        // A player already pooled under this key is kept as it is, so re-running
                        // Init never adds a second VideoPlayer component for the same promotion.
                        if (!CrossPromotionVideoPlayer.ContainsKey(crossPromoVideoPlayerKey))
                        {
                            VideoPlayer videoPlayer = gameObject.AddComponent<VideoPlayer>();
                            videoPlayer.source = VideoSource.Url;
                            videoPlayer.url = crossPromo.PromotionMedia.URL;
                            videoPlayer.isLooping = true;
                            videoPlayer.playOnAwake = false;
                            videoPlayer.aspectRatio = VideoAspectRatio.FitVertically;
                            videoPlayer.audioOutputMode = VideoAudioOutputMode.Direct;
                            // Track 0 is muted, and the player is prepared but left paused on
                            // frame 0 until DisplayCrossPromo plays it.
                            videoPlayer.SetDirectAudioMute(0, true);
                            videoPlayer.Prepare();
                            videoPlayer.Pause();
                            videoPlayer.frame = 0;
                            CrossPromotionVideoPlayer.Add(crossPromoVideoPlayerKey, videoPlayer);
                        }
                    }
                }
                return Promise.Resolved();
            });
        }

        public IPromise<CrossPromotionModel> CheckAndDisplayCrossPromo(CROSSPROMOTION_TYPE crossPromotionType)
        {
            var adType = CrossPromotionController.crossPromotionAdsTypes[crossPromotionType].adsType;
            var promotions = CrossPromotionController.promotions;
            // A display needs the controller's promotion for the ad type and, for video types, a
            // pooled player under the matching key. If either is missing, Init runs first.
            var isPromotionNull = (promotions == null || !promotions.ContainsKey(adType));
            var crossPromoVideoPlayerKey =
                ((promotions != null && promotions.ContainsKey(adType))
                    ? promotions[adType].Slug + "_" + adType
                    : string.Empty);
            bool weMissSomething = isPromotionNull ||
                                   (CrossPromotionController.crossPromotionAdsTypes[crossPromotionType].isVideo
                                    && (CrossPromotionVideoPlayer == null ||
                                        !CrossPromotionVideoPlayer.ContainsKey(crossPromoVideoPlayerKey)));
            if (weMissSomething)
            {
                return Init(crossPromotionType).Then(delegate ()
                {
                    crossPromoVideoPlayerKey = CrossPromotionController.promotions.ContainsKey(adType)
                        ? CrossPromotionController.promotions[adType].Slug + "_" + adType
                        : string.Empty;
                    return DisplayCrossPromo(crossPromotionType);
                });
            }

            return DisplayCrossPromo(crossPromotionType);
        }

        /// <summary>
        /// Display in textureContainer or a texture in a UI
        /// </summary>
        public IPromise<CrossPromotionModel> DisplayCrossPromo(CROSSPROMOTION_TYPE crossPromotionType)
        {
            string adType = CrossPromotionController.crossPromotionAdsTypes[crossPromotionType].adsType;
            string crossPromoVideoPlayerKey =
                (CrossPromotionController.promotions != null && CrossPromotionController.promotions.ContainsKey(adType))
                    ? CrossPromotionController.promotions[adType].Slug + "_" + adType
                    : string.Empty;
            // Direct indexing relies on the check above or an earlier Init having stored this ad
            // type.
            CrossPromotionModel crossPromo = CrossPromotionController.promotions[adType];
            TrackImpression(adType);
            // Dropping the cached promise makes the Init call below issue a new GetPromotion
            // request for this type instead of returning the promise just shown.
            CachedPromises.Remove(crossPromotionType);
            if (crossPromo.IsVideo)
            {
                CrossPromotionVideoPlayer[crossPromoVideoPlayerKey].targetTexture = texture;
                CrossPromotionVideoPlayer[crossPromoVideoPlayerKey].Play();
                // Play is called before the readiness check, so an unprepared video still starts
                // playing while the caller gets a rejection instead of the model.
                if (!CrossPromotionVideoPlayer[crossPromoVideoPlayerKey].isPrepared)
                {
                    return Promise<CrossPromotionModel>.Rejected(new Exception("Video is not ready to be displayed"));
                }
            }
            // This Init is neither awaited nor returned; the caller receives the current promotion
            // at once while the new request runs.
            Init(crossPromotionType);
            return Promise<CrossPromotionModel>.Resolved(crossPromo);
        }

        /// <summary>
        /// Detach the video from the texture, pause it and rewind it to the first frame
        /// </summary>
        public void HideCrossPromo(string appSlug, CROSSPROMOTION_TYPE adTypeEnum)
        {
            if (CrossPromotionController.crossPromotionAdsTypes[adTypeEnum].isVideo)
            {
                string adType = CrossPromotionController.crossPromotionAdsTypes[adTypeEnum].adsType;
                var crossPromoVideoPlayerKey = appSlug + "_" + adType;
                // Unknown keys are ignored, so hiding a view whose video was never pooled does
                // nothing.
                if (CrossPromotionVideoPlayer.ContainsKey(crossPromoVideoPlayerKey))
                {
                    CrossPromotionVideoPlayer[crossPromoVideoPlayerKey].targetTexture = null;
                    CrossPromotionVideoPlayer[crossPromoVideoPlayerKey].Pause();
                    CrossPromotionVideoPlayer[crossPromoVideoPlayerKey].frame = 0;
                }
            }
        }


        /// <summary>
        /// Method for tracking how many times the crosspromotion has been used
        /// </summary>
        public void TrackImpression(string adType)
        {
            // Fires a GET to the promotion's impression link without observing the result.
            WebRequest.GetRequest(CrossPromotionController.promotions[adType].ImpressionTrackingLinks.GetURL());
        }
    }
}
