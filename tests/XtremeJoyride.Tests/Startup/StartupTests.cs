/*
 * Checks that after two frames the game focuses the "main" screen with a gxBackgroundScreen behind
 * it, that a tap there opens "settings", and that Escape returns to "main".
 */
using Dragonfly;
using RenviRen;
using Xunit;

namespace XtremeJoyride.Tests.Startup
{
    [Collection("xCore")]
    public class StartupTests
    {
        [Fact]
        public void TheGameStartsOnTheMainMenuWithItsButtons()
        {
            TestGame.Frames(2);

            Assert.Equal("main", TestGame.ActiveScreen);
            Assert.True(TestGame.Run(() => xCore.Screens.BackgroundScreen is gxBackgroundScreen));

            // its buttons answer a finger, and Back (Escape) comes back
            TestGame.Tap(640, 430);
            Assert.Equal("settings", TestGame.ActiveScreen);
            // Escape is sent only after the settings screen's IsForceActivated flag clears; frames
            // run until then.
            TestGame.FramesUntil(() => !xCore.Screens.FocusedScreen.IsForceActivated);
            TestGame.Press(Microsoft.Xna.Framework.Input.Keys.Escape);
            Assert.Equal("main", TestGame.ActiveScreen);
        }
    }
}
