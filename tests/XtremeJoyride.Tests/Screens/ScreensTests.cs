using System;
using System.Collections;
using System.Reflection;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using play.billing.v3;
using RenviRen;
using Xunit;

namespace XtremeJoyride.Tests.Screens
{
    // The game as ProjectGame starts it (its screens, profile, billing); frames are run one at a time.
    public sealed class GameFixture : IDisposable
    {
        public readonly ProjectGame Game;

        public GameFixture()
        {
            Game = new ProjectGame();
            Frames(2);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Game.RunOneFrame();
            }
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [Collection("xCore")]
    public class ScreensTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;

        public ScreensTests(GameFixture game)
        {
            _game = game;
        }

        private static T field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) == null)
            {
                type = type.BaseType;
            }
            return (T)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        private xScreen show(string id)
        {
            xCore.Screens.GotoNow(id);
            _game.Frames(2);
            Assert.Equal(id, xCore.Screens.FocusedScreen.ID);
            return xCore.Screens.FocusedScreen;
        }

        // a finger put down and lifted on a touch button, as the screen's button group sees it
        private static void press(xScreen screen, Vector2 position)
        {
            screen.ButtonGroup.UpdateTouchButtons(new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Pressed, position) }));
            screen.ButtonGroup.Update();
            screen.ButtonGroup.UpdateTouchButtons(new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Released, position) }));
            screen.ButtonGroup.Update();
        }

        private static void pressBuy(xScreen screen, int index)
        {
            object widget = field<IList>(screen, "_cashs")[index];
            press(screen, field<xSpriteTouchButton>(widget, "_button").Position);
        }

        [Fact]
        public void UnpaidStoreAnswerGrantsNothing()
        {
            xScreen store = show("morecash");
            int cash = gxProfile.Instance.Cash;

            pressBuy(store, 0);
            pressBuy(store, 3);

            Assert.Equal(cash, gxProfile.Instance.Cash);
            Assert.False(gxProfile.Instance.IsMultiplierPurchased[0]);
            Assert.Equal(1f, gxProfile.Instance.GetCashMultiplier());
        }

        [Fact]
        public void PaidCashPackIsGrantedOnce()
        {
            xScreen store = show("morecash");
            int cash = gxProfile.Instance.Cash;

            BillingService.PaysPurchases = true;
            try
            {
                pressBuy(store, 0);
            }
            finally
            {
                BillingService.PaysPurchases = false;
            }

            Assert.Equal(cash + 100000, gxProfile.Instance.Cash);

            // a restart asks the store for what it still holds: the pack was used up when it was granted
            gxBillingManager.Initialize();
            Assert.Equal(cash + 100000, gxProfile.Instance.Cash);
        }

        [Fact]
        public void CustomizeChoicesAreSaved()
        {
            // saved: the starter rim on a blue body
            gxProfile.Instance.GetVehicleData(0).WheelRimData = new gxWheelRimData();
            gxProfile.Instance.SetVehicleColor(0, Color.Blue);
            gxCustomizeScreen.VehicleType = 0;
            xScreen customize = show("customize");

            // a rim of the starter pack, which every car has; Load reads back what the profile file holds
            gxRimSelectWidget rim = (gxRimSelectWidget)field<IList>(customize, "_rims")[2];
            customize.ButtonGroup.UpdateTapButtons(rim.Position);
            gxProfile.Instance.Load();
            Assert.Equal(2, gxProfile.Instance.GetVehicleData(0).WheelRimData.RimType);

            // the body color: a finger on the color slider
            gxColorSliderWidget slider = field<gxColorSliderWidget>(customize, "_colorSlider");
            xSpriteTouchButton bar = field<xSpriteTouchButton>(slider, "_button");
            customize.ButtonGroup.UpdateTouchButtons(new TouchCollection(new[] { new TouchLocation(1, TouchLocationState.Pressed, bar.Position + new Vector2(10, 0)) }));
            Color chosen = slider.Color;
            Assert.NotEqual(Color.Blue, chosen);

            gxProfile.Instance.Load();
            Assert.Equal(chosen, gxProfile.Instance.GetVehicleData(0).ChassisColor);
        }
    }
}
