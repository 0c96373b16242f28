// Stand-ins for Xamarin.Android's Android.OS, Android.Net, Android.Provider, Android.Util and Android.Widget,
// as the game's files use them.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Android.Content;

namespace Android.OS
{
    // The state an activity saved before the phone stopped it; the desktop starts every activity afresh (null).
    public class Bundle
    {
    }
}

namespace Android.Net
{
    public class Uri
    {
        private readonly string _uriString;

        private Uri(string uriString)
        {
            _uriString = uriString;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return _uriString;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            // The device's id: 64 bits in hex like the phone's, derived from this machine's id so that it is
            // the same on every start.
            private static readonly Lazy<string> _androidId = new Lazy<string>(() =>
            {
                string machine = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
                if (machine.Length == 0)
                    machine = Environment.MachineName;
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(machine));
                return Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
            });

            // Settings this device holds: the Android id only; others are not set (null).
            public static string GetString(ContentResolver resolver, string name)
            {
                // The resolver is ignored and any other name gives null here, unlike Android,
                // which looks every setting up through the resolver.
                return name == AndroidId ? _androidId.Value : null;
            }
        }
    }
}

// The game's files import these and use nothing from them.
namespace Android.Util
{
    internal static class UtilNamespace
    {
    }
}

namespace Android.Widget
{
    internal static class WidgetNamespace
    {
    }
}
