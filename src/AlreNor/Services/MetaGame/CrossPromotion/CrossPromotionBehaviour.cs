/*
 * Runs a one-time load of a cross-promotion when a UI element is first enabled, then hands the
 * result to a subclass. OnEnable hides the Image and Button, calls the BeforeLoading hook, sets
 * IsLoading and asks CrossPromotionController for a promotion of AdsType. On success the model is
 * stored and passed to DisplayAds; on failure FailedPromotion runs and IsLoading is cleared.
 * Clearing IsLoading on success and re-enabling the Image and Button are left to the subclass's
 * DisplayAds. OnClickAds and ResizeElement both read the stored promotion, so they only make sense
 * after a load has succeeded.
 */
using System;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using AlreNor;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.MetaGame.CrossPromotion;
using AlreNor.Tools.Extensions;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(UnityEngine.UI.Button))]
    public abstract class CrossPromotionBehaviour : MonoBehaviour
    {
        [SerializeField] protected CROSSPROMOTION_TYPE AdsType;
        [SerializeField] protected Image Image;
        [SerializeField] protected UnityEngine.UI.Button Button;
        CrossPromotionModel _promotion;
        protected abstract void DisplayAds(CrossPromotionModel promotion);
        [SerializeField] protected float widthScale = 0.8f;
        [SerializeField] protected float heightScale = 0.8f;

        public bool IsLoading { get; protected set; }
        /// <summary>
        /// Guards OnEnable so that disabling and re-enabling the object neither starts a second
        /// request nor hides an element that is already shown.
        /// </summary>
        bool alreadyEnabled = false;

        void OnEnable()
        {
            if (alreadyEnabled) {
                return;
            }
            alreadyEnabled = true;
            Image.enabled = false;
            Button.enabled = false;
            BeforeLoading();
            // Stays true after a successful load until a subclass clears it; the base class resets
            // it only in the failure path.
            IsLoading = true;
            CrossPromotionController.GetPromotion(AdsType, null, false)
                .Then((CrossPromotionModel promo) => {
                    _promotion = promo;
                    DisplayAds(promo);
                    return promo;
                }).CatchInMainThread((Exception err) => {
                    Debug.Log(err);
                    FailedPromotion();
                    IsLoading = false;
                });
        }

        protected virtual void BeforeLoading()
        {

        }

        protected virtual void FailedPromotion()
        {
        }

        protected virtual void OnClickAds()
        {
            var url = _promotion.Links.GetURL();
            // A null URL ends the click with no analytics event sent and no page opened.
            if (url == null) { return; }
            var eventName = "CROSSPROMO_CLICKED";
            var properties = new Dictionary<string, object>();
            properties.Add("APP_NAME", _promotion.Name);
            properties.Add("TYPE", _promotion.AdsType);

            AnalyticsCenter.SendEvent(
                eventName,
                properties,
                AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL |
                AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);
            Application.OpenURL(url);
        }
        protected void ResizeElement(RectTransform transform)
        {
            // determine the resize factor corresponding to the height and the width
            float widthResizeFactor = Screen.width * widthScale / _promotion.PromotionMedia.Width;
            float heightResizeFactor = Screen.height * heightScale / _promotion.PromotionMedia.Height;

            // take the smallest factor in order to be sure it will fit in the screen (on both width and height)
            float smallestFactor = widthResizeFactor < heightResizeFactor ? widthResizeFactor : heightResizeFactor;
            Vector2 newSize = new Vector2(_promotion.PromotionMedia.Width, _promotion.PromotionMedia.Height);
            // Scales the media's native size by the smaller of the two factors, which keeps its
            // aspect ratio. For example, a 1080x1920 screen with both scales at 0.8 and 1200x600
            // media gives factors 0.72 and 2.56, so the size becomes 864x432.
            transform.sizeDelta = newSize * smallestFactor;
        }
    }
}
