/*
 * Singleton whose scheduling method only writes a fixed log line; cancelling by id does nothing,
 * and cancel-all goes through the scheduling method, so it too only logs.
 */
using UnityEngine;

public class LocalNotification : MonoBehaviour
{
    public static LocalNotification Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }
    public void SetNotificationByDelay(string name, string titl, string text, int delay)
    {
        Debug.Log("LOCAL NOTIFICATION DISABLED");
    }

    public void cancelNotificationsById(int id)
    {
    }

    public void CancellAllNotifications()
    {
        Instance.SetNotificationByDelay("full table", "full", "table is full", 0);
    }

}
