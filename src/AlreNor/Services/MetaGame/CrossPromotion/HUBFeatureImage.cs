/*
 * Shows a cross-promotion as a feature image, hiding the FeatureField container while loading or
 * after a failure and showing it once the promotion's sprite has loaded.
 */
using AlreNor.Tools.Extensions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using AlreNor.Tools.NET;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    public class HUBFeatureImage : CrossPromotionBehaviour
    {
        [SerializeField] GameObject FeatureField;

        protected override void FailedPromotion()
        {
            FeatureField.SetActive(false);
        }

        protected override void BeforeLoading()
        {
            base.BeforeLoading();
            FeatureField.SetActive(false);
        }

        protected override void DisplayAds(CrossPromotionModel promotion)
        {
            promotion.PromotionMedia.GetSprite().ThenInMainThread(delegate (Sprite sprite)
            {
                // Unity reports a destroyed component as null, so a sprite that arrives after this
                // object is gone is dropped.
                if (!this)
                {
                    return;
                }
                FeatureField.SetActive(true);
                Image.sprite = sprite;
                Image.preserveAspect = true;
                Image.enabled = true;
                Button.enabled = true;
                IsLoading = false;
                // The click listener is added once per successful load, and the base class runs
                // that load only once per instance.
                Button.onClick.AddListener(OnClickAds);
            });
        }
    }
}
