/*
 * Builds customize-screen widgets, rating stars and the run's health icons with the shared assets
 * of a live customize screen. Their sprites are then checked through private fields read by
 * reflection. The checks run inside TestGame.Run, and any profile value a test changes, such as a
 * decal or a rim-pack lock, is put back in a finally block without saving. The last test starts a
 * Classic run, draws the health icons to their own target and removes health with
 * TriggerHealthLoss. Dispose then returns to the main menu.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RenviRen;
using Xunit;

namespace XtremeJoyride.Tests.Screens
{
    // The widgets of the customize screen, the rating stars and the run's health icons, built as the game builds them.
    [Collection("xCore")]
    public class WidgetsTests : IDisposable
    {
        // the other tests find the game on its main menu
        public void Dispose()
        {
            // Two frames let the main menu come up before the next test starts.
            TestGame.Run(() => xCore.Screens.GotoNow("main"));
            TestGame.Frames(2);
        }

        // the customize screen for the truck, whose assets hold every sprite the widgets use
        private static xScreen customize()
        {
            // VehicleType is set before GotoNow, so the screen is built for vehicle 0. The helper
            // waits out the input-free start and returns the screen so tests can use its
            // SharedAssets.
            TestGame.Run(() => { gxCustomizeScreen.VehicleType = 0; xCore.Screens.GotoNow("customize"); });
            TestGame.FramesUntil(() => !xCore.Screens.FocusedScreen.IsForceActivated);
            return TestGame.Run(() => xCore.Screens.FocusedScreen);
        }

        [Fact]
        public void AnIconSwitchedToAnotherVehicleLooksAsOneBuiltForIt()
        {
            // An icon built for vehicle 0 and then switched with SetVehicle(1) is compared with
            // one built for vehicle 1, both at scale 0.5 and the same position.
            xAssetManager assets = customize().SharedAssets;
            TestGame.Run(() =>
            {
                gxVehicleData rally = gxProfile.Instance.GetVehicleData(1);
                int decal = rally.DecalType;
                // Vehicle 1's decal is set to 2 for the comparison, and the finally block restores
                // it.
                rally.DecalType = 2;
                try
                {
                    gxVehicleIconWidget switched = new gxVehicleIconWidget(0, 0.5f, assets);
                    switched.Position = new Vector2(100, 200);
                    switched.SetVehicle(1, assets);
                    gxVehicleIconWidget built = new gxVehicleIconWidget(1, 0.5f, assets);
                    built.Position = new Vector2(100, 200);

                    foreach (string name in new[] { "_chassisSprite", "_decalSprite" })
                    {
                        // Source rectangle, layer, color, scale and position must all match for
                        // the chassis and decal sprites, while for the wheels only the first
                        // sprite's scale is compared.
                        xSprite sprite = TestGame.Field<xSprite>(switched, name), expected = TestGame.Field<xSprite>(built, name);
                        Assert.Equal(expected.SourceRectangle, sprite.SourceRectangle);
                        Assert.Equal(expected.Layer, sprite.Layer);
                        Assert.Equal(expected.Color, sprite.Color);
                        Assert.Equal(expected.Scale, sprite.Scale);
                        Assert.Equal(expected.Position, sprite.Position);
                    }
                    Assert.Equal(TestGame.Field<xSprite[]>(built, "_wheelSprites")[0].Scale, TestGame.Field<xSprite[]>(switched, "_wheelSprites")[0].Scale);
                }
                finally
                {
                    rally.DecalType = decal;
                }
            });
        }

        [Fact]
        public void AnIconsDecalTakesTheDecalColorOnlyWhileItShowsADecal()
        {
            xAssetManager assets = customize().SharedAssets;
            TestGame.Run(() =>
            {
                gxVehicleData truck = gxProfile.Instance.GetVehicleData(0);
                int decal = truck.DecalType;
                // With DecalType at -1 the truck shows no decal, so a color set on the icon reads
                // back as transparent.
                truck.DecalType = -1;
                try
                {
                    gxVehicleIconWidget icon = new gxVehicleIconWidget(0, assets);
                    icon.DecalColor = Color.Gold;
                    Assert.Equal(Color.Transparent, icon.DecalColor);

                    // the decal shown is the one asked for, whatever the profile held before
                    icon.SetDecal(1, assets);
                    // SetDecal(1) makes the icon take the truck's RealDecalColor even though the
                    // profile held -1. With the profile at 1, SetDecal(-1) turns it back to
                    // transparent.
                    Assert.Equal(truck.RealDecalColor, icon.DecalColor);
                    truck.DecalType = 1;
                    icon.SetDecal(-1, assets);
                    Assert.Equal(Color.Transparent, icon.DecalColor);
                }
                finally
                {
                    truck.DecalType = decal;
                }
            });
        }

        [Fact]
        public void RefreshedRimsAndDecalsKeepTheirOwnLocksAndTheBareCarStaysBare()
        {
            xScreen screen = customize();
            TestGame.Run(() =>
            {
                // These arrays belong to the profile and are changed in place, so the three
                // original values are kept for the finally block to restore.
                bool[] packs = gxProfile.Instance.Data.Inventory.IsRimPackUnlocked;
                bool[] decals = gxProfile.Instance.GetVehicleData(0).IsDecalUnlocked;
                bool[] kept = { packs[0], packs[1], decals[1] };
                packs[0] = true;
                packs[1] = false;
                decals[1] = false;
                try
                {
                    // the truck is owned; the rims are four a pack, the decal tiles start with the bare car
                    List<gxRimSelectWidget> rims = TestGame.Field<List<gxRimSelectWidget>>(screen, "_rims");
                    List<gxDecalSelectWidget> tiles = TestGame.Field<List<gxDecalSelectWidget>>(screen, "_decals");
                    rims.ForEach(rim => rim.Refresh());
                    tiles.ForEach(tile => tile.Refresh());

                    // With four rims to a pack, rim 0 is in unlocked pack 0 and rim 4 opens locked
                    // pack 1. Because the tiles start with the bare car, tile 2 is the locked
                    // decal 1.
                    Assert.True(rims[0].IsUnlocked);
                    Assert.False(rims[4].IsUnlocked);
                    Assert.False(tiles[2].IsUnlocked);
                    // Tile 0 is the bare car, so its decal color stays transparent.
                    Assert.Equal(Color.Transparent, tiles[0].DecalColor);
                }
                finally
                {
                    packs[0] = kept[0];
                    packs[1] = kept[1];
                    decals[1] = kept[2];
                }
            });
        }

        [Fact]
        public void TheColorSliderShowsAYellowGreenInItsSecondQuarter()
        {
            xScreen screen = customize();
            gxColorSliderWidget slider = TestGame.Run(() => TestGame.Field<gxColorSliderWidget>(screen, "_colorSlider"));
            TestGame.Run(() =>
            {
                // halfway from yellow to green: three eighths along the slider
                slider.Color = new Color(128, 255, 0);
                // The handle's offset is the slider sprite's X minus the button's X. That offset
                // over 460 must fall between 0.36 and 0.39, which brackets three eighths (0.375).
                float handle = TestGame.Field<xNullSprite>(slider, "_slider").Position.X - TestGame.Field<xSpriteTouchButton>(slider, "_button").Position.X;
                Assert.InRange(handle / 460f, 0.36f, 0.39f);
            });
        }

        [Fact]
        public void RightAlignedRatingStarsEndOnTheirPositionAndKeepTheirOpacity()
        {
            xAssetManager assets = customize().SharedAssets;
            TestGame.Run(() =>
            {
                SpriteBatch sb = new SpriteBatch(TestGame.Game.GraphicsDevice);
                // Both constructors are checked: the one with a single count and the one with two.
                foreach (gxRatingWidget rating in new[] { new gxRatingWidget(2, assets), new gxRatingWidget(2, 3, assets) })
                {
                    rating.Alignment = xHorizontalAlignment.Right;
                    rating.Position = new Vector2(400, 100);
                    rating.Opacity = 100;
                    sb.Begin();
                    rating.Draw(sb);
                    sb.End();

                    // the border of the last star is drawn last
                    Assert.Equal(new Vector2(400, 100), TestGame.Field<xSprite[]>(rating, "_starSprites")[1].Position);
                    Assert.Equal(100, rating.Opacity);
                }
            });
        }

        [Fact]
        public void TheRunShowsEveryHealthIconDimsTheLostOnesAndBeatsTheLastOne()
        {
            // Two frames let any earlier screen change finish before the run starts.
            TestGame.Frames(2);
            TestGame.Run(() => gxGameScreen.StartInstant(gxGameModes.Classic));
            // The wait ends once the vehicle has a wheel on the ground and a speed above 1, so the
            // run's controller is in play.
            TestGame.FramesUntil(() => gxLevelManager.Instance.Vehicle.IsWheelOnGround && gxLevelManager.Instance.Vehicle.Speed > 1.0f);
            gxController controller = TestGame.Run(() => (gxController)gxLevelManager.Instance.Controller);
            xSprite[] icons = TestGame.Run(() => TestGame.Field<xSprite[]>(controller, "_healthSprites"));

            // drawn alone on a clear target, each icon covers its own place
            TestGame.Run(() =>
            {
                GraphicsDevice device = TestGame.Game.GraphicsDevice;
                // A target of 800 by 480 is cleared to transparent, and the private
                // drawHealthSprites is invoked alone, so only the health icons land on it.
                RenderTarget2D target = new RenderTarget2D(device, 800, 480);
                SpriteBatch sb = new SpriteBatch(device);
                device.SetRenderTarget(target);
                device.Clear(Color.Transparent);
                sb.Begin();
                typeof(gxController).GetMethod("drawHealthSprites", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(controller, new object[] { sb });
                sb.End();
                device.SetRenderTarget(null);

                Color[] pixel = new Color[1];
                foreach (xSprite icon in icons)
                {
                    // The single pixel at each icon's position must have a nonzero alpha, which
                    // means that icon drew there.
                    target.GetData(0, new Rectangle((int)icon.Position.X, (int)icon.Position.Y, 1, 1), pixel, 0, 1);
                    Assert.NotEqual(0, pixel[0].A);
                }
            });

            // hit until one health is left, each hit's animation played out
            for (int i = 1; i < icons.Length; i++)
            {
                // icons.Length - 1 hits, each followed by 120 frames, leave one health; for
                // example, three icons take two hits.
                TestGame.Run(() => controller.TriggerHealthLoss());
                TestGame.Frames(120);
            }
            // A lost icon is tinted black at 0.3. Icon 0, the last one left, must grow above scale
            // 1 within the wait, while the lost icon 1 stays at scale 1.
            Assert.Equal(Color.Black * 0.3f, TestGame.Run(() => icons[1].Color));
            TestGame.FramesUntil(() => icons[0].Scale > 1f, 2f, "the last icon does not beat");
            Assert.Equal(1f, TestGame.Run(() => icons[1].Scale));
        }
    }
}
