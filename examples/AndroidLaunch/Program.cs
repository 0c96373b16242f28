// Example: the host's part of the phone's start. Android's launcher starts the app's MainLauncher activity,
// SplashActivity; it starts ProjectGameActivity, which creates the game, shows its window and runs it.
using Android.App;

namespace AndroidLaunch
{
    static class Program
    {
        static void Main()
        {
            new Activity().StartActivity(typeof(RenviRen.Droid.SplashActivity));
        }
    }
}
