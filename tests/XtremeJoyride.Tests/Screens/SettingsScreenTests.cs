using System;
using System.IO;
using Dragonfly;
using Xunit;

namespace XtremeJoyride.Tests.Screens
{
    // The settings screen, as ProjectGame registers it, used with the mouse; the intents it starts are printed.
    [Collection("xCore")]
    public class SettingsScreenTests : IDisposable
    {
        private readonly TextWriter _out = Console.Out;
        private readonly StringWriter _printed = new StringWriter();

        public SettingsScreenTests()
        {
            Console.SetOut(_printed);
        }

        // the other tests find the game on its main menu
        public void Dispose()
        {
            Console.SetOut(_out);
            TestGame.Run(() => xCore.Screens.GotoNow("main"));
            TestGame.Frames(2);
        }

        [Fact]
        public void TheSupportEmailIsAddressedToSupport()
        {
            TestGame.Run(() => xCore.Screens.GotoNow("settings"));
            // a new screen takes no input in its first tenth of a second
            TestGame.FramesUntil(() => !xCore.Screens.FocusedScreen.IsForceActivated);

            // "Send support email", the last button, its top in view at the screen's bottom
            TestGame.Tap(400, 472);

            // a mail app takes the recipients as a list
            Assert.Contains("android.intent.extra.EMAIL=[support@game-support.example]", _printed.ToString());
        }
    }
}
