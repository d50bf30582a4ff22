/*
 * Wraps the Facebook SDK in promises: FBDelegate turns one Graph API GET into a JSON promise, and
 * the FbWraper singleton runs FB.Init on first access, pauses the game while the SDK hides it, and
 * logs in by requesting read permissions, then fetching the profile and resolving with it plus the
 * access token.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using AlreNor.Libs.JSON;
using RSG;
using UnityEngine;

namespace AlreNor.Tools.Facebook
{
	public class FBDelegate
	{
		private FacebookDelegate<IGraphResult> graphCallback;
		private Promise<JSONObject> resultPromise;
		private readonly string route;
		private readonly Dictionary<string, string> parameters;
		public IPromise<JSONObject> ResultPromise { get { return resultPromise; } }

		public FBDelegate (string route, Dictionary<string, string> parameters = null)
		{
			this.route = route;
			this.resultPromise = new Promise<JSONObject> ();
			if (parameters == null)
				parameters = new Dictionary<string, string> ();
			this.parameters = parameters;

			graphCallback = (IGraphResult result) =>
				{
					// A cancel, error text or missing result dictionary rejects; otherwise the raw
					// response text is parsed, not ResultDictionary.
					if (result.Cancelled || !String.IsNullOrEmpty(result.Error) || result.ResultDictionary == null)
					{
						resultPromise.Reject(new Exception("Route : " + route + " Error: " + result.Error + " result : " + result.RawResult));
						return;
					}

					resultPromise.Resolve(JSONNode.Parse(result.RawResult).AsObject);
				};

		}

		public void StartCall ()
		{
			// The Graph call is handed to MainThreadExecutor to run in an update rather than on
			// the calling thread.
			AlreNor.Tools.Unity.MainThreadExecutor.ExecuteInUpdate (() => {
				FB.API (route, HttpMethod.GET, graphCallback, parameters);
			});
		}
	}

	public class FbWraper
	{
		private static FbWraper instance;
		private Promise<JSONObject> logInPromise;

		private FbWraper ()
		{
			FB.Init (InitCallback, OnHideUnity);
		}

		public static FbWraper Instance {
			get {
				if (instance == null)
					instance = new FbWraper ();

				return instance;
			}
		}

		/// <summary>
		/// Touching Instance is enough, because the constructor starts FB.Init.
		/// </summary>
		public static void Init ()
		{
			//trigger the creation of the instance if necessary
			FbWraper instance = FbWraper.Instance;
		}

		private void InitCallback ()
		{
			if (FB.IsInitialized) {
				// Signal an app activation App Event
				FB.ActivateApp ();
			} else {
				//Handle FB.Init
				Debug.Log ("Failed to Initialize the Facebook SDK");
			}
		}

		private void OnHideUnity (bool isGameShown)
		{
			// A time scale of 0 freezes time-based updates while the SDK covers the game; 1
			// restores normal speed.
			if (!isGameShown) {
				// Pause the game - we will need to hide
				Time.timeScale = 0;
			} else {
				// Resume the game - we're getting focus again
				Time.timeScale = 1;
			}
		}

		public IPromise<JSONObject> LogIn ()
		{
			// Each call replaces the promise, so an earlier pending login is no longer settled by
			// AuthCallback.
			logInPromise = new Promise<JSONObject> ();

			List<string> perms = new List<string> {
				"public_profile",
				"email",
				"user_friends",
				"user_birthday",
				"user_location",
				"user_gender"
			};

			FB.LogInWithReadPermissions (perms, AuthCallback);

			return logInPromise;
		}

		public void Logout ()
		{
			FB.LogOut ();
		}

		/// <summary>
		/// Success is judged by FB.IsLoggedIn rather than by result, from which only the access
		/// token is read.
		/// </summary>
		private void AuthCallback (ILoginResult result)
		{
			//If user cancelled login 
			if (!FB.IsLoggedIn) {
				logInPromise.Reject (new Exception ("User cancelled login"));
				return;
			}

			//Display user infos
			FBDelegate meFb = new FBDelegate ("me?fields=id, first_name, last_name, gender, email, birthday, location");

			// Handlers attach before StartCall, so the profile promise is observed whenever it
			// settles.
			meFb.ResultPromise.Then (js => {
				js.Add ("access_token", result.AccessToken.TokenString);
				logInPromise.Resolve (js);
			}).Catch (err => {
				logInPromise.Reject (err);
			}).Done ();

			meFb.StartCall ();
		}
	}
}
