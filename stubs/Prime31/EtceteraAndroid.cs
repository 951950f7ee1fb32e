// Stand-in for Prime31's Etcetera plug-in (Android): local notifications are recorded under increasing ids; nothing is shown.
using System.Collections.Generic;

namespace Prime31
{
    public class AndroidNotificationConfiguration
    {
        public readonly long secondsFromNow;
        public readonly string title, subtitle, tickerText;
        public string largeIcon { get; set; }
        public string smallIcon { get; set; }

        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
            this.subtitle = subtitle;
            this.tickerText = tickerText;
        }
    }

    public static class EtceteraAndroid
    {
        static int lastId;
        // The notifications scheduled and not cancelled, by id.
        public static readonly Dictionary<int, AndroidNotificationConfiguration> scheduledNotifications = new Dictionary<int, AndroidNotificationConfiguration>();

        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            scheduledNotifications[++lastId] = config;
            return lastId;
        }

        public static void cancelNotification(int id) { scheduledNotifications.Remove(id); }
    }
}
