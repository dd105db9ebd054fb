// Stand-in for Prime31.AndroidNotificationConfiguration (Etcetera plugin): what a local notification shows and when.
namespace Prime31
{
    public class AndroidNotificationConfiguration
    {
        public long secondsFromNow;
        public string title;
        public string subtitle;
        public string tickerText;
        public string extraData;
        public string smallIcon;
        public string largeIcon;
        public int requestCode = -1;
        public bool sound;
        public bool vibrate;

        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
            this.subtitle = subtitle;
            this.tickerText = tickerText;
        }

        internal AndroidNotificationConfiguration Copy()
        {
            return (AndroidNotificationConfiguration)MemberwiseClone();
        }
    }
}
