using AlreNor.Services.ExternalServices.Analytics;
/// <summary>
/// Listener when notification "give" data during the app initialisation.
/// It call 1 time 'OnAppOpen' during the unity first scene if the app
/// was hard close, then call 'OnAppOpen' every time the app resume to "foreground"
/// if the app was active state when user click on notification.
/// </summary>
/// 
using System.Collections.Generic;
using UnityEngine;

public class LocalNotificationOpenEvent : MonoBehaviour
{
	/// <summary>
	/// Empty or null data means the app opened without a notification and sends no event.
	/// </summary>
	public void OnAppOpen(string data)
	{
		Debug.Log ("OnAppOpen");
		if (string.IsNullOrEmpty(data))
		{
			Debug.Log("LocalNotification: App open without notification");
			return;
		}

		var param = new Dictionary<string, object> ();
		// Each notification open counts as one with value 1.
		param.Add ("value", 1f);

		AnalyticsCenter.SendEvent( "notifsession",
								   param,
								   AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL | AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS );

		Debug.Log("LocalNotification: App open with notification: '" + data + "'");
	}
}
