// Stand-in for MonoGame-Android's AndroidGameActivity (the activity that hosts a Game) and its static
// Game.Activity, which DesktopGL's Game lacks: a C# 14 static extension property on Game.
using Android.App;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Activity
    {
        // The view the activity shows: the game's window, which shows itself when the game runs.
        internal GameWindow ContentView { get; private set; }

        public void SetContentView(GameWindow window)
        {
            ContentView = window;
            // this device's touch screen is the mouse, once the game's window exists
            Input.Touch.TouchPanel.EnableMouseTouchPoint = true;
            Input.Touch.TouchPanel.EnableMouseGestures = true;
        }
    }

    public static class GameActivityExtensions
    {
        private static Activity _activity;

        extension(Game)
        {
            // The activity hosting the game; a game started without one (Program.Main) runs on the
            // device's own activity.
            public static Activity Activity
            {
                get { return _activity ?? (_activity = new Activity()); }
                set { _activity = value; }
            }
        }
    }
}
