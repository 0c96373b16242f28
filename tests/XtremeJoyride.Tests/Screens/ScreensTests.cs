using System;
using System.Collections;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using play.billing.v3;
using RenviRen;
using Xunit;

namespace XtremeJoyride.Tests.Screens
{
    // The customize screens and the cash store, as ProjectGame registers them, used with the mouse.
    [Collection("xCore")]
    public class ScreensTests : IDisposable
    {
        // the other tests find the game on its main menu
        public void Dispose()
        {
            TestGame.Run(() => xCore.Screens.GotoNow("main"));
            TestGame.Frames(2);
        }

        /// <summary>
        /// Waits until the screen takes input, so that a tap which follows is not lost, and fails
        /// if another screen has the focus by then.
        /// </summary>
        private static void show(string id)
        {
            TestGame.Run(() => xCore.Screens.GotoNow(id));
            // a new screen takes no input in its first tenth of a second
            TestGame.FramesUntil(() => !xCore.Screens.FocusedScreen.IsForceActivated);
            Assert.Equal(id, TestGame.ActiveScreen);
        }

        private static void tap(Vector2 position)
        {
            TestGame.Tap(position.X, position.Y);
        }

        // A finger put down on a buy button and lifted, handed to the screen's buttons within one update (a lift
        // given to the touch panel between frames, as TestGame.Tap does, never reaches a touch button).
        private static void buy(int index)
        {
            TestGame.Run(() =>
            {
                xScreen store = xCore.Screens.FocusedScreen;
                object widget = TestGame.Field<IList>(store, "_cashPurchases")[index];
                Vector2 position = TestGame.Field<xSpriteTouchButton>(widget, "_button").Position;

                // The press goes through an Update before the lift is handed in, so the button
                // sees both states in turn.
                store.ButtonGroup.UpdateTouchButtons(new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Pressed, position) }));
                store.ButtonGroup.Update();
                store.ButtonGroup.UpdateTouchButtons(new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Released, position) }));
                store.ButtonGroup.Update();
            });
            // The game acts on the purchase in these frames, before any cash is read.
            TestGame.Frames(2);
        }

        private static int cash
        {
            // Read on the game's thread, so each use is a fresh value taken between frames.
            get { return TestGame.Run(() => gxProfile.Instance.Cash); }
        }

        [Fact]
        public void UnpaidStoreAnswerGrantsNothing()
        {
            show("morecash");
            int before = cash;

            // PaysPurchases is left false here, so the store answers unpaid.
            buy(0);

            Assert.Equal(before, cash);
        }

        [Fact]
        public void PaidCashPackIsGrantedOnce()
        {
            show("morecash");
            int before = cash;

            BillingService.PaysPurchases = true;
            try
            {
                buy(0);
            }
            finally
            {
                // Reset even when buy throws: the flag is static, and the other tests expect
                // unpaid answers.
                BillingService.PaysPurchases = false;
            }
            Assert.Equal(before + 100000, cash);

            // at the next start billing asks the store what it holds: the pack was used up when it was granted
            TestGame.Run(() => gxBillingManager.Initialize());
            Assert.Equal(before + 100000, cash);
        }

        [Fact]
        public void CustomizeChoicesAreSaved()
        {
            // saved: the truck with its first decal on a blue body
            TestGame.Run(() =>
            {
                gxVehicleData truck = gxProfile.Instance.GetVehicleData(0);
                truck.IsDecalUnlocked[0] = true;
                truck.DecalType = 0;
                gxProfile.Instance.SetVehicleColor(0, Color.Blue);
                // Static, and read when the screen loads, so it is set before show.
                gxCustomizeScreen.VehicleType = 0;
            });
            show("customize");

            // the bare car's tile; Load reads back what the profile file holds
            tap(TestGame.Run(() => TestGame.Field<IList>(xCore.Screens.FocusedScreen, "_decals")[0] as gxDecalSelectWidget).Position);
            // Load replaces what is in memory, so the assertion checks what was saved.
            TestGame.Run(() => gxProfile.Instance.Load());
            Assert.Equal(-1, TestGame.Run(() => gxProfile.Instance.GetVehicleData(0).DecalType));

            // the body color: a finger on the color slider
            gxColorSliderWidget slider = TestGame.Run(() => TestGame.Field<gxColorSliderWidget>(xCore.Screens.FocusedScreen, "_colorSlider"));
            // 10 px in from the slider's start on its 460 px track: a color that must differ from
            // the blue saved above.
            tap(TestGame.Run(() => TestGame.Field<xSpriteTouchButton>(slider, "_button").Position) + new Vector2(10, 0));
            Color chosen = TestGame.Run(() => slider.Color);
            Assert.NotEqual(Color.Blue, chosen);

            TestGame.Run(() => gxProfile.Instance.Load());
            Assert.Equal(chosen, TestGame.Run(() => gxProfile.Instance.GetVehicleData(0).ChassisColor));
        }
    }
}
