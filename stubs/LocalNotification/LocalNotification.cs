/*
 * Stand-in for the local-notification plugin; nothing is shown. Each notification sent is kept in
 * Sent and each id cancelled in Cancelled, in order, and both are written to the log.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public enum NotificationExecuteMode
    {
        ExactAndAllowWhileIdle
    }

    public class Notification
    {
        public int id;
        public long delaySeconds;
        public string title;
        public string message;
    }

    public static readonly List<Notification> Sent = new List<Notification>();
    public static readonly List<int> Cancelled = new List<int>();

    public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, NotificationExecuteMode executeMode)
    {
        Sent.Add(new Notification { id = id, delaySeconds = delay, title = title, message = message });
        Debug.Log("[LocalNotification] " + id + " in " + delay + " s: " + title + " - " + message);
    }

    public static void CancelNotification(int id)
    {
        Cancelled.Add(id);
        Debug.Log("[LocalNotification] cancelled " + id);
    }
}
