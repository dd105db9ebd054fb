// Stand-in for Prime31.EtceteraAndroid (Etcetera plugin): keeps the scheduled local notifications and logs each call.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    /// <summary>
    /// Only the notification calls exist here, while Prime31's EtceteraAndroid also has toasts,
    /// alerts and other device features.
    /// </summary>
    public static class EtceteraAndroid
    {
        private static readonly SortedDictionary<int, AndroidNotificationConfiguration> scheduled = new SortedDictionary<int, AndroidNotificationConfiguration>();
        private static int lastId;

        public static IReadOnlyDictionary<int, AndroidNotificationConfiguration> ScheduledNotifications
        {
            get { return scheduled; }
        }

        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            int id = config.requestCode >= 0 ? config.requestCode : ++lastId;
            if (id > lastId)
            {
                lastId = id;
            }
            scheduled[id] = config.Copy();
            Debug.Log("EtceteraAndroid.scheduleNotification " + id + " in " + config.secondsFromNow + " s: " + config.title + " / " + config.subtitle);
            return id;
        }

        public static void cancelNotification(int notificationId)
        {
            scheduled.Remove(notificationId);
            Debug.Log("EtceteraAndroid.cancelNotification " + notificationId);
        }

        public static void cancelAllNotifications()
        {
            scheduled.Clear();
            Debug.Log("EtceteraAndroid.cancelAllNotifications");
        }
    }
}
