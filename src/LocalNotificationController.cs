/*
 * Schedules Android local notifications each time the app starts. Pending notifications are
 * cleared first, then two are queued: a weekly repeating one for Saturday at 18:55, and a one-off
 * at 18:55 a number of days ahead that comes from FirebaseController. Both delays are measured
 * from the current time to a target built on today's midnight, so the time of day changes the
 * delay.
 */
using System;
using Assets.SimpleAndroidNotifications;
using UnityEngine;

public class LocalNotificationController : SingletonBehaviour<LocalNotificationController>
{
    private void Start()
    {
        // This has to run before the two Set calls, or it would also cancel the notifications they
        // schedule; running it first keeps repeated launches from stacking duplicates.
        NotificationManager.CancelAll();
        SetRepeatNotification();
        SetNextDayNotification();
    }

    public void SetRepeatNotification() {
        DateTime closestSaturday = GetClosestSaturday();
        // Example: on Friday at 20:00 the target is Saturday 18:55, so the span is 22h55m.
        TimeSpan span = closestSaturday - DateTime.Now;

        var notificationParams = new NotificationParams
        {
            Id = NotificationIdHandler.GetNotificationId(),
            Delay = span,
            Title = LocalizationManager.Instance.GetText("LOCAL_NOTIF_TITLE"),
            Message = LocalizationManager.Instance.GetText("LOCAL_NOTIF_TEXT"),
            Ticker = LocalizationManager.Instance.GetText("LOCAL_NOTIF_TEXT"),
            Sound = true,
            Vibrate = true,
            Vibration = new[] { 500, 500, 500 },
            Light = true,
            LightOnMs = 1000,
            LightOffMs = 1000,
            LightColor = Color.magenta,
            SmallIcon = NotificationIcon.Diamond,
            SmallIconColor = new Color32(232, 78, 46, 255),
            LargeIcon = "app_icon",
            ExecuteMode = NotificationExecuteMode.Exact,
            Repeat = true,
            RepeatInterval = TimeSpan.FromDays(7),
        };

        // The first alert fires after the span, then every 7 days, so it stays on Saturdays at
        // 18:55.
        NotificationManager.SendCustom(notificationParams);
    }
    public void SetNextDayNotification() {
        DateTime notificationTime = GetNextNotificationTime();
        TimeSpan span = notificationTime - DateTime.Now;
        NotificationManager.SendWithAppIcon(span, LocalizationManager.Instance.GetText("LOCAL_NOTIF_TITLE"), LocalizationManager.Instance.GetText("LOCAL_NOTIF_TEXT"), new Color32(232, 78, 46, 255), NotificationIcon.Diamond);
    }

    private DateTime GetClosestSaturday() {
        DateTime saturday = DateTime.Today;
        DateTime now = DateTime.Now;
        // Once today's 18:55 has passed, today is skipped.
        if (now.TimeOfDay >= new TimeSpan(18, 55, 0)) {
            saturday = saturday.AddDays(1);
        }
        while (saturday.DayOfWeek != DayOfWeek.Saturday)
        {
            saturday = saturday.AddDays(1);
        }
        
        saturday =  saturday.AddHours(18);
        saturday = saturday.AddMinutes(55);
        return saturday;
    }

    private DateTime GetNextNotificationTime() {

        DateTime today = DateTime.Today;
        DateTime finalTime;
        DateTime now = DateTime.Now;

        // This is the day offset. The argument 1 is passed along with the key lookup, so the
        // result may be that value when nothing else is set.
        int localNotifAfterDays = FirebaseController.instance.GetLocalNotifAfterDaysValue(1);
        // On Thursday one extra day is added. With an offset of 1 the alert lands on Saturday
        // 18:55, the same time as the weekly notification.
        if (now.DayOfWeek == DayOfWeek.Thursday)
        {
            finalTime = today.AddDays(localNotifAfterDays + 1);

            finalTime = finalTime.AddHours(18);
            finalTime = finalTime.AddMinutes(55);
            return finalTime;
        }
        else
        {
            // Example: on Monday with offset 1, the alert is Tuesday at 18:55.
            finalTime = today.AddDays(localNotifAfterDays);
            finalTime = finalTime.AddHours(18);
            finalTime = finalTime.AddMinutes(55);
            return finalTime;
        }
        
    }
}
