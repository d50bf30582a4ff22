/// <summary>
/// Set text on unity Text component with its in-app price when unavailable in iOS Standard
/// </summary>

using System.Collections;
using AlreNor.Libs.JSON;
using AlreNor.Services.ExternalServices.IAP;
using UnityEngine;
using UnityEngine.UI;

public class InAppPurchasePriceTextSetterCustom : MonoBehaviour
{
	public Text textShadow;

	public string inAppBundle;
	public string string1;
    public string string2;

	/// <summary>
	/// Shows "$..." at once, then waits without timeout until the IAP manager exists and is
	/// initialized.
	/// </summary>
	private IEnumerator Start()
	{
		//If unity Text or text mesh pro is assign, use it
		SetText("$...");

		//Wait for in-app purchase system to be initialized
		yield return new WaitUntil(() => IAPManager.Instance != null && IAPManager.Instance.IsInitialized());
		//Check if in-app string is setup
		if (string.IsNullOrEmpty(inAppBundle)) yield break;

		//Check that local data contains localizedPriceString for given inAppBundle
		JSONObject json = IAPManager.Instance.GetLocalizedInfos(inAppBundle);
		// Any missing data ends the coroutine silently, leaving the placeholder shown.
		if (json == null || !json.Has("localizedPriceString")) yield break;

		// The key can be present yet hold a value whose AsString is null; the "$..." placeholder
		// then stays.
		var localizedPriceString = json["localizedPriceString"].AsString;
		if (localizedPriceString == null) yield break;

		//Replace unity object text
		SetText(string1 + localizedPriceString + string2);
	}

	/// <summary>
	/// Writes to the Text on this object, else to a TextMeshProUGUI, never both, and also to
	/// textShadow when it is set.
	/// </summary>
	public void SetText(string str)
    {
		var textUI = GetComponent<Text>();
		if (textUI != null)
			textUI.text = str;
		else
		{
			var textMP = GetComponent<TMPro.TextMeshProUGUI>();
			if (textMP != null)
				textMP.text = str;
		}

		
		if (textShadow != null)
		{
			textShadow.text = str;
		}
	}
}
