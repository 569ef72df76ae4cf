// Plain stand-in for the Simple Android Notifications plugin (a device): nothing is shown, what the game schedules and
// cancels is kept in NotificationManager.Scheduled / Cancelled for the tests to read.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        Bell,
        Diamond
    }

    public enum NotificationExecuteMode
    {
        Inexact,
        Exact
    }

    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public string Ticker;
        public bool Sound;
        public bool Vibrate;
        public int[] Vibration;
        public bool Light;
        public int LightOnMs;
        public int LightOffMs;
        public Color LightColor;
        public NotificationIcon SmallIcon;
        public Color SmallIconColor;
        public string LargeIcon;
        public NotificationExecuteMode ExecuteMode;
        public bool Repeat;
        public TimeSpan RepeatInterval;
    }

    public static class NotificationIdHandler
    {
        private static int lastId;

        public static int GetNotificationId()
        {
            return ++lastId;
        }

        internal static void Reset()
        {
            lastId = 0;
        }
    }

    public static class NotificationManager
    {
        // Pending notifications, in the order they were scheduled.
        public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();
        // Notifications dropped by CancelAll, in the order they had been scheduled.
        public static readonly List<NotificationParams> Cancelled = new List<NotificationParams>();

        /// <summary>
        /// Delay and Repeat are only stored and nothing ever fires, so an entry stays in Scheduled
        /// after its delay has passed, where the plugin would have shown it on the device.
        /// </summary>
        public static int SendCustom(NotificationParams notificationParams)
        {
            Scheduled.Add(notificationParams);
            return notificationParams.Id;
        }

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor,
            NotificationIcon smallIcon = NotificationIcon.Bell, bool silent = false)
        {
            return SendCustom(new NotificationParams
            {
                Id = NotificationIdHandler.GetNotificationId(),
                Delay = delay,
                Title = title,
                Message = message,
                Ticker = message,
                Sound = !silent,
                Vibrate = !silent,
                Vibration = new[] { 500, 500 },
                Light = true,
                LightOnMs = 1000,
                LightOffMs = 1000,
                LightColor = Color.white,
                SmallIcon = smallIcon,
                SmallIconColor = smallIconColor,
                LargeIcon = "app_icon",
                ExecuteMode = NotificationExecuteMode.Inexact
            });
        }

        public static void CancelAll()
        {
            Cancelled.AddRange(Scheduled);
            Scheduled.Clear();
        }

        // Clears the device: scheduled and cancelled lists and the id counter.
        internal static void Reset()
        {
            Scheduled.Clear();
            Cancelled.Clear();
            NotificationIdHandler.Reset();
        }
    }
}
