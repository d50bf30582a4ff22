/// <summary>
/// Set text on unity Text component with its in-app price when unavailable in iOS Standard
/// </summary>

using System.Collections;
using AlreNor.Libs.JSON;
using AlreNor.Services.ExternalServices.IAP;
using UnityEngine;
using TMPro;

public class InAppPurchasePriceTextSetterCustomCustom : MonoBehaviour
{
	public TextMeshProUGUI textMeshPro;

	public string inAppBundle1;
	public string inAppBundle2;
	public string inAppBundle3;

	public string string1;
    public string string2;

	/// <summary>
	/// Only inAppBundle1 is read; the price is wrapped as string1 + price + string2, e.g. "Only " +
	/// "$4.99" + "!".
	/// </summary>
	private IEnumerator Start()
	{
		//If unity Text or text mesh pro is assign, use it
		SetText("$...");

		string renewString = "weekly=";

		//Wait for in-app purchase system to be initialized
		yield return new WaitUntil(() => IAPManager.Instance != null && IAPManager.Instance.IsInitialized());
		//Check if in-app string is setup
		if (string.IsNullOrEmpty(inAppBundle1)) yield break;

		//Check that local data contains localizedPriceString for given inAppBundle
		JSONObject json = IAPManager.Instance.GetLocalizedInfos(inAppBundle1);
		if (json == null || !json.Has("localizedPriceString")) yield break;

		var localizedPriceString = json["localizedPriceString"].AsString;
		if (localizedPriceString == null) yield break;

		// With price "$4.99" this gives "weekly=$4.99&monthly=".
		renewString += localizedPriceString + "&monthly=";
		
		//Replace unity object text
		SetText(string1 + localizedPriceString + string2);
	}

	/// <summary>
	/// textMeshPro must be assigned in the inspector; this method does no null check.
	/// </summary>
	public void SetText(string str)
    {
		textMeshPro.text = str;
	}
}
