/*
 * Schedules Android local notifications while the app is in the background and clears them when it
 * returns. Pausing, losing focus or quitting calls SendLocalNotifications. That method first
 * cancels everything pending, runs the registered close actions, and then posts one notification
 * per entry in notifs, each delayed by a time derived from its duration and unit. Resuming or
 * regaining focus cancels all pending notifications. On Awake, the data of the notification that
 * launched the app, or null, is passed to OnAppLaunchedFromNotification.
 */
using UnityEngine;
using AlreNor.Services.MetaGame;
using AlreNor.Services.MetaGame.LocalNotification;
using System.Collections.Generic;

namespace Shell.AlreNorSDK.Services.MetaGame.LocalNotifications
{
    using System;
    using Assets.SimpleAndroidNotifications;
    using Assets.SimpleAndroidNotifications.Data;
    using Assets.SimpleAndroidNotifications.Enums;
    using UnityEngine.Events;

    /// <summary>
    /// Serializable so that the string-taking event can be wired up in the Unity inspector.
    /// </summary>
    [Serializable]
    public class NotificationCallBackEvent : UnityEvent<string>
    {

    }

    public class LocalNotificationHandler : Singleton<LocalNotificationHandler>
    {
        const string iosNotificationInfosKey = "NotifKey";
        const string iosUserNotificationPermissionEnabledKey = "iosUserNotificationPermissionEnabled";

        #region Editor-Settings
        [Header("Global activator")]
        public bool AreNotificationsEnabled = true;

        [Header("Settings")]
        public bool autoAskNotifications = true;
        /// <summary>
        /// OnValidate keeps this value at zero or above.
        /// </summary>
        public float delayBeforeAskingForNotifications = 0.5f;

        [Header("Callback To know if app is open via local notification")]
        public NotificationCallBackEvent OnAppLaunchedFromNotification;

        public bool addBadgeCount = true;

        [Header("Static notifications")]
        public List<Notif> notifs;
        #endregion


        /// <summary>
        /// These callbacks run at the start of every SendLocalNotifications call, before notifs is
        /// read, so they can add last-minute entries.
        /// </summary>
        public List<System.Action> actions;

        #region Unity-Loops
        public string notifTitle;
        void Awake()
        {
            string data = null;
            // data stays null when the app was not opened from a notification or the notification
            // carried no data, and the event still fires with null.
            var initialNotification = NotificationManager.GetNotificationCallback();
            if (initialNotification != null && initialNotification.Data != null)
                data = initialNotification.Data;

            if (OnAppLaunchedFromNotification != null)
            {
                OnAppLaunchedFromNotification.Invoke(data);
            }
        }

        public void Start()
        {
            // Replaces the action list, which discards any action registered earlier, and cancels
            // notifications left over from a previous background period.
            actions = new List<System.Action>();
            cancelAllLocalNotifications();
        }

        public void askForNotifications()
        {
            // Nothing to ask for on Android
        }

        public void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                SendLocalNotifications();
            }
            else
            {
                cancelAllLocalNotifications();
            }
        }

        public void OnApplicationQuit()
        {
            SendLocalNotifications();
        }

        /// <summary>
        /// Pause and focus changes can both fire for one transition; the cancel at the start of
        /// SendLocalNotifications stops the second call from doubling the scheduled notifications.
        /// </summary>
        public void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                SendLocalNotifications();
            }
            else
            {
                cancelAllLocalNotifications();
            }
        }

        #endregion


        public void clearAllNotifications()
        {
            notifs.Clear();
        }

        public void AddNotification(Notif n)
        {
            notifs.Add(n);
        }

        public void AddNotification(int duration, LOCALNOTIFICATION_UNIT timeunit, string message, string callbackData)
        {
            notifs.Add(new Notif(duration, timeunit, message, callbackData));
        }

        public void SendLocalNotifications()
        {
            cancelAllLocalNotifications();
            // Pending notifications are cancelled even when the switch is off, so turning it off
            // also clears them.
            if (!AreNotificationsEnabled)
                return;

            int notifCount = 0;
            //Trigger last actions
            if (actions != null)
            {
                foreach (System.Action a in actions)
                {
                    a.Invoke();
                }
            }

            for (int i = 0; i < notifs.Count; ++i)
            {
                if (addBadgeCount)
                {
                    notifCount++;
                }

                // Each notification gets a random id, so ids are not stable across calls, and a
                // null callbackData is sent as "default".
                var notificationParams = new NotificationParams
                {
                    Id = UnityEngine.Random.Range(0, int.MaxValue),
                    Delay = TimeSpan.FromSeconds(GetDelay(i)),
                    Title = notifTitle,
                    Message = notifs[i].message,
                    Sound = notifs[i].sound,
                    Vibrate = notifs[i].vibrate,
                    Light = notifs[i].light,
                    SmallIcon = notifs[i].smallIcon,
                    SmallIconColor = notifs[i].color,
                    LargeIcon = "app_icon",
                    Multiline = notifs[i].Multiline,
                    CallbackData = notifs[i].callbackData ?? "default",
                    Importance = notifs[i].importance,
                    LightColor = notifs[i].lightColor
                };

                NotificationManager.SendCustom(notificationParams);
            }
        }

        public void cancelAllLocalNotifications()
        {
            NotificationManager.CancelAll();
        }

        /**
          *  add one system.action which will be executed on application close
          * @param a System.Action: action that will be executed
          */
        public void ExecuteOnApplicationClose(System.Action a)
        {
            actions.Add(a);
        }

        /*
         * Remove all actions on application close 
         */
        public void ResetAllActionsOnApplicationClose()
        {
            // Takes effect from the next SendLocalNotifications call.
            actions = new List<System.Action>();
        }

        /// <summary>
        /// Builds an absolute date by calendar arithmetic from now, so Months and Years follow real
        /// month and year lengths, unlike GetDelay. An index past the end returns now.
        /// </summary>
        private DateTime GetDate(int i)
        {
            if (i >= notifs.Count)
                return DateTime.Now;

            DateTime now = DateTime.Now;
            Notif notif = notifs[i];
            switch (notif.timeUnit)
            {
                case LOCALNOTIFICATION_UNIT.Years:
                    return now.AddYears(notif.duration);
                case LOCALNOTIFICATION_UNIT.Months:
                    return now.AddMonths(notif.duration);
                case LOCALNOTIFICATION_UNIT.Days:
                    return now.AddDays(notif.duration);
                case LOCALNOTIFICATION_UNIT.Hours:
                    return now.AddHours(notif.duration);
                case LOCALNOTIFICATION_UNIT.Minutes:
                    return now.AddMinutes(notif.duration);
                default:
                    return now.AddSeconds(notif.duration);
            }
        }

        /// <summary>
        /// Converts an entry's duration to seconds with fixed unit lengths, where a month is 30
        /// days and a year is 365. For example, 2 Hours gives 2*60*60 = 7200 and 1 Months gives
        /// 2592000. An index past the end gives 0, and any unit not listed is read as seconds.
        /// </summary>
        private float GetDelay(int i)
        {
            if (i >= notifs.Count)
                return 0;

            int duration = notifs[i].duration;
            switch (notifs[i].timeUnit)
            {
                case LOCALNOTIFICATION_UNIT.Years:
                    return duration * 60 * 60 * 24 * 365;
                case LOCALNOTIFICATION_UNIT.Months:
                    return duration * 60 * 60 * 24 * 30;
                case LOCALNOTIFICATION_UNIT.Days:
                    return duration * 60 * 60 * 24;
                case LOCALNOTIFICATION_UNIT.Hours:
                    return duration * 60 * 60;
                case LOCALNOTIFICATION_UNIT.Minutes:
                    return duration * 60;
                default:
                    return duration;
            }
        }

        public void OnValidate()
        {
            delayBeforeAskingForNotifications = Mathf.Max(0f, delayBeforeAskingForNotifications);

            // try getting the app name from the bundle settings if not filled out in the editor
            if (string.IsNullOrEmpty(notifTitle))
            {
                // An empty title falls back to the product name set in the Unity player settings.
                notifTitle = Application.productName;
            }
        }
    }

    /// <summary>
    /// One notification entry, editable in the inspector. Its duration and timeUnit together give
    /// its delay from the moment the app goes to the background.
    /// </summary>
    [Serializable]
    public class Notif
    {
        public int duration;
        public LOCALNOTIFICATION_UNIT timeUnit;
        public string message;

        public string callbackData;
        public bool light;

        // Android specific
        [Header("Android specific")]
        public bool sound = true;
        public bool vibrate = true;
        public NotificationIcon smallIcon = NotificationIcon.Star;
        public Color color = Color.black;
        public bool Multiline = true;
        public NotificationImportance importance = NotificationImportance.Default;
        public Color lightColor = Color.red;

        /// <summary>
        /// Fields not set here keep their declared defaults, such as sound and vibration on and a
        /// Star small icon.
        /// </summary>
        public Notif(int duration, LOCALNOTIFICATION_UNIT timeUnit, string message, string callbackData)
        {
            this.duration = duration;
            this.timeUnit = timeUnit;
            this.message = message;
            this.callbackData = callbackData;
        }

    }
}
