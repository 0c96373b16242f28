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
        }
    }
}
