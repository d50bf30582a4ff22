/*
 * Drives a cross-promotion panel that fetches and shows a promotion each time it is enabled.
 * DisplayUI hides every element and asks CrossPromotionManager to check and display the configured
 * type. It then reveals either the video container or the image, along with the title and ad icon,
 * and fills the image from the media's sprite when that arrives. OnDisable rewinds the video
 * through HideCrossPromo. GoToStore freezes game time behind an overlay until OnClickToResume
 * restores it.
 */
using UnityEngine;
using UnityEngine.UI;
using AlreNor.Tools.NET;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
	public class CrossPromotionMediasView : MonoBehaviour
    {
        public CROSSPROMOTION_TYPE crossPromotionType;
        public GameObject whiteContainer;
        public RawImage videoContainer;
        public Image image;
        public Text gameTitle;
        public Image shadow;
        public Image adIcon;
        public GameObject resumeOverlay;

        /// <summary>
        /// Link URL from the last shown promotion; GoToStore requests it after opening the store
        /// page.
        /// </summary>
        string crossPromoUrl;

        /// <summary>
        /// Stays null until a promotion has been shown, which lets OnDisable skip the hide call.
        /// </summary>
        CrossPromotionModel promotedApplication = null;

        void OnEnable()
        {
            DisplayUI();
        }

        void DisplayUI()
        {
            whiteContainer.SetActive(false);
            videoContainer.enabled = false;
            image.enabled = false;
            adIcon.enabled = false;
            if (shadow != null)
            {
                shadow.enabled = false;
            }

            // If the manager rejects, for example because a video is not prepared, the panel stays
            // hidden.
            CrossPromotionManager.Instance.CheckAndDisplayCrossPromo(crossPromotionType).Then(crossPromotionApp =>
            {
                if (crossPromotionApp.IsVideo)
                {
                    videoContainer.enabled = true;
                }
                else
                {
                    image.enabled = true;
                    crossPromotionApp.PromotionMedia.GetSprite().Then(delegate (Sprite sprite)
                    {
                        image.sprite = sprite;
                    });
                }

                promotedApplication = crossPromotionApp;
                gameTitle.text = crossPromotionApp.Name;
                crossPromoUrl = crossPromotionApp.Links.GetURL();
                whiteContainer.SetActive(true);
                if (shadow != null)
                {
                    shadow.enabled = true;
                }

                adIcon.enabled = true;
            });
        }

        // When you exit the game by clicking on it, make sure that the next time the crosspromotion is displayed,
        // which is going to be after clicking on Home, the video will be played from the beginning
        private void OnDisable()
        {
            if (promotedApplication == null)
            {
                return;
            }
            CrossPromotionManager.Instance.HideCrossPromo(promotedApplication.Slug, crossPromotionType);
        }

        public void GoToStore()
        {
            resumeOverlay.SetActive(true);
            // A timeScale of 0 stops scaled time while the overlay is up; only OnClickToResume
            // sets it back to 1.
            Time.timeScale = 0;

            Singleton<AppstoreHandler>
                .Instance.openAppInStore(promotedApplication.AndroidAppId);

            WebRequest.GetRequest(crossPromoUrl);
        }

        public void OnClickToResume()
        {
            Time.timeScale = 1;
            resumeOverlay.SetActive(false);
        }

        public void OnValidate()
        {
            // Sizes the panel in the editor to the size configured for its type in
            // crossPromotionAdsTypes.
            gameObject.GetComponent<RectTransform>().sizeDelta =
                CrossPromotionController.crossPromotionAdsTypes[crossPromotionType].size;
        }
    }
}
