/*
 * Hosts the game on Android as a full-screen, landscape, single-task activity. It hands itself to
 * the framework's Game, builds the game, shows its window and starts the loop. The billing manager
 * gets to claim activity results before the default handling runs.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Microsoft.Xna.Framework;

namespace RenviRen.Droid
{
    [Activity(
        Label = "Xtreme Joyride",
        Icon = "@drawable/icon",
        AlwaysRetainTaskState = true,
        LaunchMode = Android.Content.PM.LaunchMode.SingleTask,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.SensorLandscape,
        ConfigurationChanges =
            Android.Content.PM.ConfigChanges.Keyboard |
            Android.Content.PM.ConfigChanges.KeyboardHidden |
            Android.Content.PM.ConfigChanges.Orientation
    )]

    public class ProjectGameActivity : AndroidGameActivity
    {
        public ProjectGameActivity()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            
            RequestWindowFeature(WindowFeatures.NoTitle);
            Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);

            // Must come before the ProjectGame constructor, which reads the display size through
            // Game.Activity.
            Game.Activity = this;
            var g = new ProjectGame();
            SetContentView(g.Window);
            g.Run();
        }

        protected override void OnActivityResult(int requestCode,
            Result resultCode, Intent data)
        {
            // The billing manager gets first chance; only results it reports as unhandled fall
            // through to the base class.
            if (!gxBillingManager.Instance.HandleActivityResult(requestCode, resultCode, data))
                base.OnActivityResult(requestCode, resultCode, data);
        }
    }
}
