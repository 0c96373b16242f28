/*
 * Launcher entry shown with the splash theme. On every start it immediately opens the game
 * activity, and because it keeps no history, backing out of the game does not return to it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace RenviRen.Droid
{
    [Activity(
        Label = "Xtreme Joyride",
        Theme = "@style/Theme.Splash",        
        MainLauncher = true,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.SensorLandscape,
        NoHistory = true)]
    public class SplashActivity : Activity
    {
        public SplashActivity()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }
       
        protected override void OnStart()
        {
            base.OnStart();
            StartActivity(typeof(ProjectGameActivity));
        }
    }

    
}
