/*
 * Checks the screen manager's focus handling, the screens' snapshot render targets and the
 * xGraphics buffer limits inside the running test game. TestGame.Run runs each lambda on the
 * game's thread and hands back its result, and TestGame.Frames advances whole frames. Each test
 * puts back the shared state it replaces, which is the screens' render targets and the xGraphics
 * instance.
 */
using System.Reflection;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using TestScreen = XtremeJoyride.Tests.Dragonfly.DragonflyInputTests.TestScreen;

namespace XtremeJoyride.Tests.Dragonfly
{
    [Collection("xCore")]
    public class DragonflyScreenTests
    {
        /// <summary>
        /// Handle on the private static xGraphics instance, read before a test builds its own and
        /// written back after.
        /// </summary>
        private static readonly FieldInfo _graphicsInstance = typeof(xGraphics).GetField("_singleton", BindingFlags.Static | BindingFlags.NonPublic);

        [Fact]
        public void AScreenRemovedBeforeTheFocusedOneLeavesTheFocusWhereItWas()
        {
            TestGame.Frames(2);
            string focused = TestGame.ActiveScreen;
            TestGame.Run(() =>
            {
                TestScreen removed = new TestScreen();
                // Index 0 places the new screen before the focused one in the manager's list.
                xCore.Screens.GetScreens().Insert(0, removed);
                xCore.Screens.SetFocusedScreen(xCore.Screens[focused]);
                // Marked Remove, so the frame that follows takes it out of the list.
                removed.State = xScreenState.Remove;
            });
            TestGame.Frames(1);

            Assert.Equal(focused, TestGame.ActiveScreen);
            // After that frame the name "test" finds no screen.
            Assert.Null(TestGame.Run(() => xCore.Screens["test"]));
        }

        [Fact]
        public void ScreenSnapshotsAndGraphicsBuffersFollowTheProfilesLimits()
        {
            TestGame.Run(() =>
            {
                bool isHiDef = xCore.GraphicsDevice.GraphicsProfile == GraphicsProfile.HiDef;
                // XNA draws 65535 primitives in one call on Reach, 1048575 on HiDef; the stronger profile takes the larger snapshot
                Assert.Equal(isHiDef ? 1048575 : 65535, xGraphics.MaxSupportedVertices);

                // Clone copies the array of references, so the game's targets survive
                // InitRenderTargets replacing the shared entries.
                RenderTarget2D[] gameTargets = (RenderTarget2D[])TestScreen.RenderTargets.Clone();
                xScreen.InitRenderTargets(xCore.GraphicsDevice);
                int snapshotWidth = TestScreen.RenderTargets[0].Width;
                foreach (RenderTarget2D target in TestScreen.RenderTargets)
                    target.Dispose();
                // The game's targets go back into the same array after the ones made for the test
                // are disposed.
                gameTargets.CopyTo(TestScreen.RenderTargets, 0);
                Assert.Equal(isHiDef ? 2048 : 1024, snapshotWidth);
            });
        }

        [Fact]
        public void SmallGraphicsBuffersTakeWhatFitsAndNoMore()
        {
            TestGame.Run(() =>
            {
                object gameGraphics = _graphicsInstance.GetValue(null);
                try
                {
                    // room for three triangles in each buffer; a square is two
                    xGraphics.Initialize(false, 9, 9, 0, 9, 0);
                    Vector2[] square = { new Vector2(0, 0), new Vector2(10, 0), new Vector2(10, 10), new Vector2(0, 10) };
                    Vector3[] triangle = { Vector3.Zero, Vector3.UnitX, Vector3.UnitY };
                    // Three rounds ask for six triangles of each fill kind, and the counts stop at
                    // the three that fit.
                    for (int i = 0; i < 3; i++)
                    {
                        xGraphics.Instance.AddSolidPolygon(square, Color.White, 0f);
                        xGraphics.Instance.AddTexturedPolygon(square, Color.White, 0f, 1f);
                        xGraphics.Instance.AddTempSolidPolygon(triangle, Color.White);
                        xGraphics.Instance.AddTempSolidPolygon(triangle, Color.White);
                    }

                    Assert.Equal(3, xGraphics.Instance.SolidFillCount);
                    Assert.Equal(3, xGraphics.Instance.TextureFillCount);
                }
                finally
                {
                    // Puts the game's xGraphics back even when an assertion fails.
                    _graphicsInstance.SetValue(null, gameGraphics);
                }
            });
        }
    }
}
