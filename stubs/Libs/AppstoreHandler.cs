// Stand-in for the device's app store page opener (AppstoreHandler plugin): openAppInStore prints
// the app id and records it in AppstoreHandler.OpenedApps.
using System.Collections.Generic;
using UnityEngine;

public class AppstoreHandler : Singleton<AppstoreHandler>
{
    /// <summary>Stand-in record: every app id asked for, in order.</summary>
    public static readonly List<string> OpenedApps = new List<string>();

    public void openAppInStore(string appId)
    {
        Debug.Log("AppstoreHandler: open app in store " + appId);
        OpenedApps.Add(appId);
    }
}
