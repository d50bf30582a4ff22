/*
 * Shows an in-app product's localized price in the UI text on the same GameObject. Start sets a
 * placeholder at once. The coroutine then waits, checking each frame, until the IAP manager exists
 * and reports initialized. It then replaces the placeholder with the localizedPriceString that the
 * manager returns for inAppBundle.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using AlreNor.Services.ExternalServices.IAP;
using AlreNor.Libs.JSON;

public class InAppPurchasePriceTextSetter : MonoBehaviour
{
    public string inAppBundle;

    IEnumerator Start()
    {
        SetText ("$...");
        yield return new WaitUntil ( () => IAPManager.Instance!=null && IAPManager.Instance.IsInitialized() );

        // If the bundle id is empty, the info is missing, or it has no price string, the coroutine
        // ends and the placeholder stays.
        if (string.IsNullOrEmpty (inAppBundle))
            yield break;

        JSONObject json = IAPManager.Instance.GetLocalizedInfos (inAppBundle);
        if (json == null || !json.Has ("localizedPriceString"))
            yield break;

        string priceString = json ["localizedPriceString"].AsString;
        if (priceString == null)
            yield break;

        SetText (priceString);
    }

    public void SetText (string str)
    {
        // A legacy Text component takes priority; TextMeshProUGUI is tried only when there is
        // none, and nothing happens if neither is present.
        Text textUI = GetComponent<Text> ();
        if (textUI != null)
            textUI.text = str;
        else
        {
            TextMeshProUGUI textMP = GetComponent<TextMeshProUGUI> ();
            if (textMP != null)
                textMP.text = str;
        }
    }
}
