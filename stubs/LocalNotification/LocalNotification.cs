// Stand-in for the local-notification plug-in: scheduled and repeating notifications are kept in a list (never delivered).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    /// <summary>One scheduled notification; IntervalMs is 0 for a one-time one.</summary>
    public class Entry
    {
        public int Id;
        public DateTime FireTime;
        public long IntervalMs;
        public string Title;
        public string Message;

        public override string ToString()
        {
            string repeat = IntervalMs > 0 ? " every " + TimeSpan.FromMilliseconds(IntervalMs) : string.Empty;
            return "#" + Id + " at " + FireTime.ToString("yyyy-MM-dd HH:mm:ss") + repeat + ": " + Title + " - " + Message;
        }
    }

    /// <summary>The notifications now scheduled, in the order they were sent.</summary>
    public static readonly List<Entry> Scheduled = new List<Entry>();

    public static void SendNotification(int id, long delayMs, string title, string message, Color32 bgColor,
        bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
    {
        Add(id, delayMs, 0, title, message);
    }

    public static void SendRepeatingNotification(int id, long delayMs, long intervalMs, string title, string message,
        Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
    {
        Add(id, delayMs, intervalMs, title, message);
    }

    /// <summary>Removes the scheduled notification with this id, if any.</summary>
    public static void CancelNotification(int id)
    {
        Scheduled.RemoveAll(e => e.Id == id);
    }

    /// <summary>Clears notifications already shown; none ever are, so the schedule is unchanged.</summary>
    public static void ClearNotifications()
    {
    }

    static void Add(int id, long delayMs, long intervalMs, string title, string message)
    {
        // A new notification with the same id replaces the old one.
        CancelNotification(id);
        Entry entry = new Entry();
        entry.Id = id;
        entry.FireTime = DateTime.Now.AddMilliseconds(delayMs);
        entry.IntervalMs = intervalMs;
        entry.Title = title;
        entry.Message = message;
        Scheduled.Add(entry);
    }
}
