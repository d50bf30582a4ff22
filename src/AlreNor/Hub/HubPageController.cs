/*
 * Runs the hub's tabs: after the SDK finishes initializing, each page gets Init, and one shared
 * index picks the active page in pages and the highlighted button in buttons, matched by position.
 * Close steps back to Settings from Profile or Unlockable before closing the scene controller.
 */
using System.Collections.Generic;
using UnityEngine;
using AlreNor.Tools.Unity;
using AlreNor.Services.DevTools.Request;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.DevTools.Language;

namespace AlreNor.Hub
{
	public class HubPageController : MonoBehaviour
	{
		/// <summary>
		/// Static, so the selected page outlives this component and a reloaded hub reopens on it.
		/// </summary>
		public static int IndexPage = 0;
		
		[SerializeField] private Template.SceneController Controller ;
		[SerializeField] List<AbstractPage> pages;
		[SerializeField] List<HUBButton> buttons;

		[SerializeField] private GameObject Loader;

		/// <summary>
		/// Counts switches into Profile or Unlockable; each Close call spends one to return to
		/// Settings instead of closing.
		/// </summary>
		int stack = 0;

		// Use this for initialization
		void Start()
		{
			AnalyticsCenter.SendEvent("HUB_OPEN",
				                      AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL |
									  AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);
			Loader.SetActive(true);
			LocalizedTranslate.Init(null,"Translation.json");
			SDK.Init(true).Then((LoginResponse res) => 
			{
				// Unity's null check: stop here if this component was destroyed before the SDK
				// replied.
				if (!this)
					return;

				Loader.SetActive(false);
				foreach(AbstractPage page in pages)
				{
					page.Init(this);
				}

				if(IndexPage!=(int)BUTTONS.Settings)
					SwitchPage((int)BUTTONS.Settings);
				else
					UpdateHUB();
			});
		}

		private void UpdateHUB()
		{
			UpdatePage();
			UpdateButtons();
		}

		public void SwitchPage(int i)
		{
			// Reselecting the current page does nothing, so stack grows only on a real switch.
			if (IndexPage == i)
				return;
			
			IndexPage = i;

			if (i == (int)BUTTONS.Profile || i == (int)BUTTONS.Unlockable)
				stack++;
	   
			UpdateHUB();
		}

		void UpdateButtons()
		{
			for (int i = 0; i < buttons.Count; i++)
			{
				buttons[i].SetValue(i == IndexPage);
			}
		}

		void UpdatePage()
		{
			for (int i = 0; i < pages.Count; i++)
			{
				if (i == IndexPage)
				{
					pages[i].OnDisplay();
					pages[i].gameObject.SetActive(true);
					AnalyticsCenter.SendEvent("HUB_SHOWPAGE",
						new Dictionary<string, object> { { "PAGE_NAME", pages[i].Name} },
						AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL |
									AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);
				}
				else if (pages[i].gameObject.activeInHierarchy)
				{
					pages[i].gameObject.SetActive(false);
					pages[i].OnClose();
				}
			}
		}

		public void Close()
		{
			if(stack >=1)
			{
  
				stack--;
				SwitchPage((int)BUTTONS.Settings);
				return;
			}
			if (Controller == null)
				return;

			AnalyticsCenter.SendEvent("HUB_CLOSE",
									  AnalyticsCenter.PROVIDERS.UNITY | AnalyticsCenter.PROVIDERS.FACEBOOK | AnalyticsCenter.PROVIDERS.WEB_GL |
									  AnalyticsCenter.PROVIDERS.ANSWERS | AnalyticsCenter.PROVIDERS.GAME_ANALYTICS);
			Controller.Close();
		}

	}
}
