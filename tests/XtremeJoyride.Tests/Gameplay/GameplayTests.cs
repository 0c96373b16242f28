using System;
using System.IO;
using System.Reflection;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RenviRen;
using Xunit;

namespace XtremeJoyride.Tests.Gameplay
{
    // Runs played through the game screen, as gxGameScreen.StartInstant starts them, frame by frame in the test game
    // (200 frames a second of game time);
    // each test leaves the game on the main menu, where it starts.
    [Collection("xCore")]
    public class GameplayTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance and calls Dispose after each test, so every test ends back on
        /// the main menu.
        /// </summary>
        public void Dispose()
        {
            TestGame.Run(() => xCore.Screens.GotoNow("main"));
            TestGame.Frames(2);
        }

        private static gxVehicle vehicle
        {
            get { return gxLevelManager.Instance.Vehicle; }
        }

        /// <summary>
        /// This walks the base types because GetField with NonPublic | Instance does not find
        /// private fields declared on a base class.
        /// </summary>
        private static object member(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
                if (f != null)
                    return f.GetValue(o);
            }

            // A field that is not found throws with its name, rather than giving the test a null.
            throw new MissingFieldException(o.GetType().Name, name);
        }

        private static object gameMode
        {
            get { return member(gxLevelManager.Instance, "_gameMode"); }
        }

        /// <summary>
        /// Two frames let a pending screen change settle first. The wait then lasts until the car
        /// is on its wheels and moving, so the run is really under way.
        /// </summary>
        private static void start(gxGameModes mode)
        {
            TestGame.Frames(2);
            TestGame.Run(() => gxGameScreen.StartInstant(mode));
            TestGame.FramesUntil(() => vehicle.IsWheelOnGround && vehicle.Speed > 1.0f);
        }

        [Fact]
        public void AClassicRunEndsWithItsCashInTheWalletOnceAndItsHighscoreSaved()
        {
            // a first start: no highscores yet
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "profile_data.txt"));
            // With the data file gone, Initialize starts from an empty profile.
            TestGame.Run(() => gxProfile.Initialize());
            TestGame.Run(() => gxProfile.Instance.Nickname = "tester");
            start(gxGameModes.Classic);
            int cash = TestGame.Run(() => gxProfile.Instance.Data.Cash);

            // a jump high into the air, landed on the wheels with a flip counted: its bonus is paid
            TestGame.Run(() => vehicle.MainBody.LinearVelocity = new Vector2(2.0f, -9.0f));
            TestGame.FramesUntil(() => !vehicle.IsOnGround);
            // Set while the car is in the air, so the landing counts one flip; metrics.Flips > 0
            // is checked at the end.
            TestGame.Run(() => vehicle.NumRotations = 1);
            TestGame.FramesUntil(() => vehicle.IsOnGround);
            // 60 frames is 0.3 s of game time, for the landing bonus to be paid.
            TestGame.Frames(60);

            // the last heart: thrown into the air and turned over until the car lands on its roof, breaks apart or lies there
            TestGame.Run(() => vehicle.Health = 1);
            TestGame.FramesUntil(() =>
            {
                // On the ground and not rising, the car is kicked up at 8. In the air and turning
                // slower than 3, it is given a spin scaled by its mass.
                if (!vehicle.IsBroken && vehicle.IsOnGround && vehicle.MainBody.LinearVelocity.Y > -1.0f)
                    vehicle.MainBody.LinearVelocity = new Vector2(0.0f, -8.0f);
                else if (!vehicle.IsBroken && !vehicle.IsOnGround && Math.Abs(vehicle.MainBody.AngularVelocity) < 3.0f)
                    vehicle.ApplyAngularImpulse(vehicle.MainBody.Mass * 0.5f);
                return gxLevelManager.Instance.IsGameOver;
            }, 30);
            // 200 frames is one second of game time, for the game-over widget to show its figures.
            TestGame.Frames(200);

            object widget = member(gameMode, "_gameoverWidget");
            // The fourth data sprite shows the run's total. It must match the wallet's gain,
            // formatted with the game's culture, so the run's cash was added exactly once.
            string shownTotal = TestGame.Run(() => ((xTextSprite)((System.Collections.IList)member(widget, "_dataSprites"))[3]).Text);
            Assert.Equal(shownTotal, (TestGame.Run(() => gxProfile.Instance.Data.Cash) - cash).ToString("$#,###", xCore.Culture));

            gxGameMetrics metrics = TestGame.Run(() => (gxGameMetrics)member(gameMode, "_metrics"));
            int cashAfter = TestGame.Run(() => gxProfile.Instance.Data.Cash);

            // what was saved is there at the next start: the wallet and the run in the local highscores
            TestGame.Run(() => gxProfile.Initialize());
            Assert.Equal(cashAfter, TestGame.Run(() => gxProfile.Instance.Data.Cash));
            gxLocalHighscoreData[] highscores = TestGame.Run(() => gxProfile.Instance.Data.Highscores);
            // Exactly one highscore matches, so the run was saved once and not twice.
            Assert.Single(highscores, h => h.Distance == metrics.Distance && h.CashEarned == metrics.TotalCash && h.NumFlips == metrics.Flips);
            Assert.True(metrics.Distance > 0 && metrics.Flips > 0);
        }

        [Fact]
        public void EscapePausesTheRunAndResumeGoesOn()
        {
            start(gxGameModes.Classic);

            TestGame.Press(Keys.Escape);
            TestGame.Frames(200);
            Assert.Equal(xScreenState.Paused, TestGame.Run(() => xCore.Screens["game"].State));
            float x = TestGame.Run(() => vehicle.Position.X);
            TestGame.Frames(200);
            // The paused car must not move at all over another second.
            Assert.Equal(x, TestGame.Run(() => vehicle.Position.X));

            // This taps the pause menu's resume button.
            TestGame.Tap(550, 420);
            TestGame.FramesUntil(() => xCore.Screens["game"].State == xScreenState.Active);
            TestGame.Frames(200);
            // Once resumed, the car must cover more than 10 units in a second.
            Assert.True(TestGame.Run(() => vehicle.Position.X) > x + 10.0f);
        }

        [Fact]
        public void RushHourHasTrafficAndATapTakesTheCarToTheUpperLaneWhereItDrivesOn()
        {
            start(gxGameModes.Traffic);
            Assert.True(TestGame.Run(() => ((gxAiManager)member(gameMode, "_aiManager")).ActiveVehicles.Count) > 0);

            TestGame.Tap(400, 240);
            TestGame.Frames(400);

            // Level 1 is the upper lane.
            Assert.Equal(1, TestGame.Run(() => vehicle.Level));
            float x = TestGame.Run(() => vehicle.Position.X);
            TestGame.Frames(200);
            // on the upper lane, 1.7 m above the lower one, and moving
            Assert.InRange(TestGame.Run(() => vehicle.WheelPositions[0].Y), -1.7f - 0.5f, -1.7f);
            Assert.True(TestGame.Run(() => vehicle.Position.X) > x + 10.0f);

            // a Classic run next draws only its own hills, up to where the next hill is added: every textured vertex it draws
            // lies at a point of their outline (its stroke reaches 1 px past it)
            start(gxGameModes.Classic);
            gxTerrainSegment[] hills = TestGame.Run(() => (gxTerrainSegment[])member(gameMode, "_terrain"));
            // This waits until the second hill exists, so both hills are in the drawn buffer.
            TestGame.FramesUntil(() => hills[1] != null, 60);
            VertexPositionColorTexture[] drawn = (VertexPositionColorTexture[])member(xGraphics.Instance, "_texVertsFill");
            // Each textured triangle holds three vertices.
            int drawnCount = TestGame.Run(() => xGraphics.Instance.TextureFillCount) * 3;
            for (int i = 0; i < drawnCount; i++)
                Assert.True(drawn[i].Color == Color.Transparent || Array.Exists(hills, h => Array.Exists(h.Pts, p => Math.Abs(p.X * 100f - drawn[i].Position.X) < 2.0f)), "stale vertex " + i);
        }

        [Fact]
        public void InCruiseAHeadOnCrashWithTrafficGoesOnShowingThePlayersOwnHearts()
        {
            start(gxGameModes.Cruise);
            gxAiManager traffic = TestGame.Run(() => (gxAiManager)member(gameMode, "_aiManager"));
            // The wait lasts until the first traffic car is active.
            TestGame.FramesUntil(() => traffic.ActiveVehicles.Count > 0, 20);

            // sent back down the road: the two cars meet head on
            gxVehicle car = TestGame.Run(() => traffic.ActiveVehicles[0].Vehicle);
            int health = TestGame.Run(() => vehicle.Health);
            int carHealth = TestGame.Run(() => car.Health);
            // At -15 the car is sent back down the road towards the player.
            TestGame.Run(() => car.MainBody.LinearVelocity = new Vector2(-15.0f, 0.0f));
            // The wait ends as soon as either car loses health from the crash.
            TestGame.FramesUntil(() => car.Health < carHealth || vehicle.Health < health, 5);
            TestGame.Frames(400);

            Assert.True(car.IsAiControlled);
            // The controller's _activeHealth must follow the player's car, not the traffic car it
            // hit.
            Assert.Equal(TestGame.Run(() => vehicle.Health), TestGame.Run(() => (int)member(gxLevelManager.Instance.Controller, "_activeHealth")));
        }

        [Fact]
        public void InCruiseTheFirstHillStaysUnderACarStillFarBackOnIt()
        {
            start(gxGameModes.Cruise);
            gxTerrainSegment[] terrain = TestGame.Run(() => (gxTerrainSegment[])member(gameMode, "_terrain"));
            gxAiManager traffic = TestGame.Run(() => (gxAiManager)member(gameMode, "_aiManager"));
            gxTerrainSegment first = terrain[0];
            float end = first.TrailingEdge.X;
            // TrailingEdge is in pixels, so this waits until the player is 23 m before the first
            // hill ends.
            TestGame.FramesUntil(() => vehicle.Position.X > end - 2300.0f, 60);

            // traffic within reach of the player: one car just past the first hill's end, one more than 50 m before it
            gxAiVehicle lagging = TestGame.Run(() =>
            {
                xAssetManager assets = (xAssetManager)member(gameMode, "_assets");
                // Dividing by 100 turns pixels into metres, and Y * 100 - 100 places each car 1 m
                // above the ground. The first car stands 1 m past the hill's end; the second
                // stands 5240 px, that is 52.4 m, before it.
                traffic.Deploy(new Vector2(end + 100, terrain[1].GetNearestVertex(end / 100 + 1).Y * 100 - 100), 0, assets);
                return traffic.Deploy(new Vector2(end - 5240, first.GetNearestVertex(end / 100 - 52.4f).Y * 100 - 100), 0, assets);
            });
            TestGame.Frames(2);

            // The lagging car must still be active, and the first hill must still be in place
            // under it.
            Assert.Contains(lagging, TestGame.Run(() => traffic.ActiveVehicles));
            Assert.Same(first, terrain[0]);
        }

        [Fact]
        public void TheLevelModeLoadsTest0AndDrivesOnItsGround()
        {
            start(gxGameModes.Level);

            Assert.IsType<gxLevelMode>(TestGame.Run(() => gameMode));
            float x = TestGame.Run(() => vehicle.Position.X);
            TestGame.Frames(200);
            // the level's ground is 40 level units (x10 px) down
            Assert.InRange(TestGame.Run(() => vehicle.WheelPositions[0].Y), 3.0f, 4.0f);
            Assert.True(TestGame.Run(() => vehicle.Position.X) > x + 10.0f);
        }
    }
}
