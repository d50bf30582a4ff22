// Stand-in for the Simple Android Notifications plugin (Assets.SimpleAndroidNotifications), the
// device's local notifications: SendCustom prints and records the notification in
// NotificationManager.Pending, CancelAll clears them, GetNotificationCallback returns the
// notification that launched the app (NotificationManager.LaunchNotification, which a run sets).
using System;
using System.Collections.Generic;
using Assets.SimpleAndroidNotifications.Data;
using Assets.SimpleAndroidNotifications.Enums;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public bool Sound;
        public bool Vibrate;
        public bool Light;
        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
        public string LargeIcon;
        public bool Multiline;
        public string CallbackData;
        public NotificationImportance Importance;
        public Color LightColor;
    }

    public static class NotificationManager
    {
        /// <summary>Stand-in record: the notifications scheduled and not cancelled.</summary>
        public static readonly List<NotificationParams> Pending = new List<NotificationParams>();

        /// <summary>Stand-in setting: the notification the app was opened from, or null.</summary>
        public static NotificationCallback LaunchNotification;

        public static void SendCustom(NotificationParams notificationParams)
        {
            Debug.Log("Notifications: schedule \"" + notificationParams.Message + "\" in " + notificationParams.Delay.TotalSeconds
                      + " s (" + notificationParams.CallbackData + ")");
            Pending.Add(notificationParams);
        }

        public static void CancelAll()
        {
            Debug.Log("Notifications: cancel all (" + Pending.Count + ")");
            Pending.Clear();
        }

        public static NotificationCallback GetNotificationCallback()
        {
            return LaunchNotification;
        }
    }
}

namespace Assets.SimpleAndroidNotifications.Data
{
    public class NotificationCallback
    {
        public int Id;
        public string Data;
    }
}

namespace Assets.SimpleAndroidNotifications.Enums
{
    public enum NotificationIcon
    {
        Star
    }

    public enum NotificationImportance
    {
        Default
    }
}
