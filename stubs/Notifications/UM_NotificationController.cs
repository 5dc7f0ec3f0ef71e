// Stand-in for UM_NotificationController (Ultimate Mobile plugin, local notifications), for building and running off-engine.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The device's local notification list: keeps and prints what is scheduled; nothing pops up off-device.
/// </summary>
public class UM_NotificationController : SA_Singleton<UM_NotificationController>
{
    public class ScheduledNotification
    {
        public int id;
        public string title;
        public string text;
        public DateTime fireTimeUtc;
    }

    private int lastId;

    /// <summary>
    /// Notifications scheduled and not cancelled, in the order they were scheduled.
    /// </summary>
    public readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();

    /// <summary>
    /// Schedules a notification seconds from now and returns its id.
    /// </summary>
    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        ScheduledNotification notification = new ScheduledNotification();
        notification.id = ++lastId;
        notification.title = title;
        notification.text = message;
        notification.fireTimeUtc = DateTime.UtcNow.AddSeconds(seconds);
        scheduled.Add(notification);
        Debug.Log("Notification scheduled in " + seconds + "s: " + title + " \u2014 " + message);
        return notification.id;
    }

    public void CancelAllLocalNotifications()
    {
        Debug.Log("Notifications cancelled: " + scheduled.Count);
        scheduled.Clear();
    }
}
