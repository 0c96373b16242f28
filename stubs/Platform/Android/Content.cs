// Stand-in for Xamarin.Android's Android.Content and Android.Content.PM: intents, the content resolver
// and the manifest values the activities name.
using System.Collections.Generic;
using System.Text;

namespace Android.Content
{
    // The phone's settings provider is reached through it (Android.Provider.Settings).
    public class ContentResolver
    {
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";

        private readonly string _action;
        private readonly Android.Net.Uri _data;
        private readonly Dictionary<string, string> _extras = new Dictionary<string, string>();
        private string _type;

        public Intent(string action)
        {
            _action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            _action = action;
            _data = uri;
        }

        public Intent PutExtra(string name, string value)
        {
            _extras[name] = value;
            return this;
        }

        // a list (the recipients of an e-mail), shown in brackets
        public Intent PutExtra(string name, string[] value)
        {
            // Android's Intent keeps a string array as an array extra, which GetStringArrayExtra
            // reads back; this stub keeps only the joined, bracketed text.
            _extras[name] = "[" + string.Join(", ", value) + "]";
            return this;
        }

        public Intent SetType(string type)
        {
            _type = type;
            return this;
        }

        /// <summary>
        /// Android prints a short "Intent { act=… }" summary that notes "(has extras)" without
        /// their values; this stub lists every extra, one per line.
        /// </summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder("action=" + _action);
            if (_data != null)
                text.Append(" data=" + _data);
            if (_type != null)
                text.Append(" type=" + _type);
            foreach (KeyValuePair<string, string> extra in _extras)
                text.Append("\n    " + extra.Key + "=" + extra.Value);
            return text.ToString();
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        SingleTask = 2
    }

    public enum ScreenOrientation
    {
        SensorLandscape = 6
    }

    [System.Flags]
    public enum ConfigChanges
    {
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Orientation = 0x80
    }
}
