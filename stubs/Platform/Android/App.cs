// Stand-in for Xamarin.Android's Android.App: the activities that host the game on the phone.
// The stand-in device runs one activity after another in this process.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    // Names an activity in the manifest; the desktop has no manifest, so it is only read back.
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity
    {
        private static readonly IWindowManager _windowManager = new DeviceWindowManager(new Display(800, 480));
        private static readonly ContentResolver _contentResolver = new ContentResolver();

        private readonly Window _window = new Window();

        public IWindowManager WindowManager { get { return _windowManager; } }
        public ContentResolver ContentResolver { get { return _contentResolver; } }
        public Window Window { get { return _window; } }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public bool RequestWindowFeature(WindowFeatures featureId)
        {
            return _window.RequestFeature(featureId);
        }

        // Another app (browser, store, mail) would open it; this device shows what it would open.
        public void StartActivity(Intent intent)
        {
            Console.WriteLine("StartActivity: " + intent);
        }

        // An activity of this app: created and started here, as the phone does.
        public void StartActivity(Type type)
        {
            Activity activity = (Activity)Activator.CreateInstance(type);
            activity.OnCreate(null);
            activity.OnStart();
        }
    }
}
