/*
 * Shows a GDPR consent popup and reports the user's choice to a caller through an RSG promise.
 * Awake normalizes the privacy link and wires the buttons. The caller then takes the promise from
 * GetCallBack, and the button listeners read that same promise, so it must be fetched before any
 * click. Accept resolves the promise with true, Reject resolves it with false, and Close rejects
 * it. Each of these also records consent in AdsCenter and closes the popup.
 */
using System;
using AlreNor.Services.ExternalServices.Analytics;
using RSG;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace AlreNor.Services.ExternalServices.Ads
{
    public class GDPRPopup : MonoBehaviour
    {
        [Header("Buttons")]
        public Button AcceptButton;
        public Button RejectButton;
        public Button CloseButton;
        public Button PrivacyButton;

        [Header("URL")]
        public string PrivacyURL = "https://studio.example/#/privacy";

        [Header("Animator")]
        public Animator Animator;

        public string AnimatorCloseTrigger = "Close";

        private IAdsProvider _provider;

        /// <summary>
        /// Settled by whichever button is clicked first; all four listeners check that it is still
        /// pending.
        /// </summary>
        private Promise<bool> _closePromise;

        #region UNITY_METHODS

        private void Awake()
        {
            // An empty link falls back to the default, and one lacking a scheme gets an http
            // prefix so Application.OpenURL receives an absolute address.
            if (string.IsNullOrEmpty(PrivacyURL))
            {
                PrivacyURL = "https://studio.example/#/privacy";
            }
            else if (!PrivacyURL.StartsWith("http://") && !PrivacyURL.StartsWith("https://"))
            {
                PrivacyURL = "http://" + PrivacyURL;
            }

            SetupButtons();
        }

        #endregion

        internal IPromise<bool> GetCallBack()
        {
            // Repeated calls share one pending promise, while a settled one is replaced so a new
            // caller waits for a fresh choice.
            if (_closePromise == null || _closePromise.CurState != PromiseState.Pending)
            {
                _closePromise = new Promise<bool>();
            }

            return _closePromise;
        }

        #region PRIVATE_METHODS

        private void SetupButtons()
        {
            if (AcceptButton != null)
            {
                // Clearing first keeps any listeners set in the Inspector from running alongside
                // this handler.
                AcceptButton.onClick.RemoveAllListeners();
                AcceptButton.onClick.AddListener(() =>
                {
                    if (_closePromise.CurState != PromiseState.Pending) return;
                    _closePromise.Resolve(true);

                    AdsCenter.Instance.SetGDPRConsent(GDPREvents.CONSENT_TYPE.ACCEPTED);

                    Close();
                });
            }

            if (RejectButton != null)
            {
                RejectButton.onClick.RemoveAllListeners();
                RejectButton.onClick.AddListener(() =>
                {
                    if (_closePromise.CurState != PromiseState.Pending) return;
                    _closePromise.Resolve(false);

                    AdsCenter.Instance.SetGDPRConsent(GDPREvents.CONSENT_TYPE.DENIED);

                    Close();
                });
            }

            if (CloseButton != null)
            {
                CloseButton.onClick.RemoveAllListeners();
                CloseButton.onClick.AddListener(() =>
                {
                    if (_closePromise.CurState != PromiseState.Pending) return;
                    _closePromise.Reject(new Exception("No status defined."));

                    // Closing without a choice writes back the stored consent, leaving it
                    // unchanged.
                    AdsCenter.Instance.SetGDPRConsent(AdsCenter.Instance.GetGDPRConsent());

                    Close();
                });
            }

            if (PrivacyButton != null)
            {
                PrivacyButton.onClick.RemoveAllListeners();
                PrivacyButton.onClick.AddListener(() =>
                {
                    // The privacy link stops working once a choice has settled the promise.
                    if (_closePromise.CurState != PromiseState.Pending) return;
                    Application.OpenURL(PrivacyURL);
                });
            }
        }

        // Close closes the view.
        private void Close()
        {
            if (Animator == null)
            {
                Destroy(gameObject);
            }
            else
            {
                Animator.SetTrigger(AnimatorCloseTrigger);

                // The one-second delay lets the close animation play before the object is
                // destroyed.
                Destroy(gameObject, 1f);
            }
        }

        #endregion
    }
}
