// Stand-in for the ELAN local-notification plugin (ELANManager): a device that keeps the scheduled notifications
// in memory (StandIns.Notifications) and writes every call to the log. Nothing is shown.
using System;
using UnityEngine;

public static class ELANManager
{
    /// <summary>Schedules a notification delaySeconds from now; returns its id (forcedId when above 0, else a new one).
    /// One already scheduled under that id is replaced.</summary>
    public static int SendNotification(string title, string subtitle, int delaySeconds, int forcedId)
    {
        int id = forcedId > 0 ? forcedId : StandIns.Notifications.NextId++;
        StandIns.Notifications.Scheduled.RemoveAll(n => n.Id == id);
        StandIns.Notifications.Scheduled.Add(new StandIns.Notifications.Notification(id, DateTime.UtcNow.AddSeconds(delaySeconds)));
        Debug.Log("[Notifications] scheduled #" + id + " in " + delaySeconds + " s: " + title + " / " + subtitle);
        return id;
    }

    public static void CancelLocalNotification(int id)
    {
        int removed = StandIns.Notifications.Scheduled.RemoveAll(n => n.Id == id);
        Debug.Log("[Notifications] cancelled #" + id + (removed > 0 ? "" : " (none scheduled)"));
    }

    /// <summary>Removes the notifications whose time has passed.</summary>
    public static void CancelAllFiredNotifs()
    {
        DateTime now = DateTime.UtcNow;
        int removed = StandIns.Notifications.Scheduled.RemoveAll(n => n.Due <= now);
        Debug.Log("[Notifications] cancelled all fired (" + removed + ")");
    }

    /// <summary>The device forgets the id of the notification the app was opened from; the stand-in keeps none, so it only logs.</summary>
    public static void ClearNotifID()
    {
        Debug.Log("[Notifications] ClearNotifID");
    }
}
