/*
 * A Unity component that invokes its RewardedReady UnityEvent whenever AdsCenter's rewarded-loaded
 * notification fires, whatever bool it carries, subscribed until the GameObject is destroyed.
 */
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;
using UnityEngine.Events;

namespace AlreNor.Services.ExternalServices.Ads
{
    public class RewardedLoaderBehaviour : MonoBehaviour
    {
        public UnityEvent RewardedReady;

		private void Awake()
		{
			EventListenerCenter.Default.SubscribeUntilDestroy<bool>(AdsCenter.Notif_Rewarded_Loaded, gameObject, (result) =>
			{
				RewardedReady.Invoke();
			});
		}
	}
}
