using System;
using Dragonfly;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using RenviRen;
using Xunit;

namespace XtremeJoyride.Tests.Physics
{
    // The game's own vehicle and terrain code on the physics stand-in, inside the running game (its content, profile
    // and graphics): gxVehicle.Create builds the chassis and its wheels, gxTerrainSegment the hills, and the world
    // steps at 60 Hz before the vehicle updates, as gxGameMode does.
    [Collection("xCore")]
    public class VehiclePhysicsTests
    {
        [Fact]
        public void TruckComesToRestOnItsWheelsAndDrivesForwardUnderItsMotor()
        {
            TestGame.Run(() =>
            {
                // The test uses its own ContentManager, so disposing it at the end unloads only
                // what this test loaded.
                ContentManager content = new ContentManager(xCore.Game.Services, xCore.CoreContent.RootDirectory);
                xAssetManager assets = new xAssetManager(content);
                assets.AddSpritesheet("ss_objects", "SSXML");
                World world = new World(new Vector2(0.0f, 4.5f));
                gxTerrainSegment terrain = gxTerrainSegment.CreateClassicStyle(world, 0, Vector2.Zero, Vector2.Zero, true);
                Vector2 start = terrain.LeadingEdge;
                // 1200 px is 12 m past the hill's leading edge.
                start.X += 1200;
                gxVehicle truck = gxVehicle.Create(world, start, 0, assets);
                // as gxVehicle sizes its wheels: 0.005 m per pixel of the wheel sprite
                float radius = 0.005f * assets.GetSpritesheet("ss_objects").SourceRects["obj_wheel_" + gxVehicleIconWidget.GetFileNameSuffix(0)].Width;

                // One second lets the truck settle on the ground.
                run(world, truck, 1.0f);

                Assert.InRange(truck.MainBody.Rotation, -0.2f, 0.2f);
                // Y grows downwards, so an upright truck has its body above its wheels.
                Assert.True(truck.MainBody.Position.Y < truck.WheelPositions[0].Y);
                // Each wheel's rim must be within 3 cm of the ground, neither floating above it
                // nor sunk into it.
                Assert.InRange(clearance(terrain, truck.WheelPositions[0], radius), -0.03f, 0.03f);
                Assert.InRange(clearance(terrain, truck.WheelPositions[1], radius), -0.03f, 0.03f);

                float x = truck.MainBody.Position.X;
                run(world, truck, 6.0f);

                // Over six seconds under its motor the truck must cover more than 15 m and end
                // faster than 5.
                Assert.True(truck.MainBody.Position.X - x > 15.0f);
                Assert.True(truck.Speed > 5.0f);
                Assert.False(truck.IsBroken);
                content.Dispose();
            });
        }

        [Fact]
        public void AHardLandingOnTheChassisCostsHealth()
        {
            gxVehicle car = startClassicRun();

            try
            {
                int health = TestGame.Run(() => car.Health);

                landOnTheRoof(car);

                // A single hard landing costs exactly one health.
                Assert.Equal(health - 1, TestGame.Run(() => car.Health));
                Assert.False(TestGame.Run(() => car.IsBroken));
            }
            finally
            {
                backToTheMainMenu();
            }
        }

        [Fact]
        public void LosingTheLastHealthBreaksTheChassisIntoItsParts()
        {
            gxVehicle car = startClassicRun();

            try
            {
                Assert.NotEmpty(TestGame.Run(() => car.MainBody.FixtureList));
                TestGame.Run(() => car.Health = 1);

                landOnTheRoof(car);

                TestGame.FramesUntil(() => car.IsBroken);
                // Breaking removes every fixture from the chassis, and the body's position must
                // stay a number.
                Assert.Empty(TestGame.Run(() => car.MainBody.FixtureList));
                Assert.False(float.IsNaN(TestGame.Run(() => car.MainBody.Position.Y)));
            }
            finally
            {
                backToTheMainMenu();
            }
        }

        // a Classic run with the truck as a player starts it: main menu, Start game, the garage's Start, a tap on the
        // loading screen
        static gxVehicle startClassicRun()
        {
            backToTheMainMenu();
            // Vehicle 0 is the truck.
            TestGame.Run(() => gxProfile.Instance.Data.ActiveVehicle = 0);
            TestGame.TapUntil(630, 50, "garage");
            TestGame.TapUntil(600, 350, "loading");
            TestGame.TapUntil(400, 240, "game");
            // 60 frames is 0.3 s of game time for the run to begin.
            TestGame.Frames(60);

            return TestGame.Run(() => gxLevelManager.Instance.Vehicle);
        }

        static void backToTheMainMenu()
        {
            TestGame.Run(() => xCore.Screens.GotoNow("main"));
            TestGame.Frames(2);
        }

        // the car's jump, tilted (as the accelerometer tilts it) over until upside down and held there, until the first
        // landing that hurts
        static void landOnTheRoof(gxVehicle car)
        {
            int health = TestGame.Run(() => car.Health);
            float upright = TestGame.Run(() => car.MainBody.Rotation);
            TestGame.Run(() => car.TriggerJumpUp());

            TestGame.FramesUntil(() =>
            {
                float turned = upright - car.MainBody.Rotation;
                // The car is steered towards half a turn (π) from where it started, damped by its
                // spin and clamped to ±1. Upright and still, π clamps to 1 and gives an impulse of
                // -0.05 × mass; upside down and still, the impulse is 0.
                car.ApplyAngularImpulse(-0.05f * car.MainBody.Mass * MathHelper.Clamp(MathHelper.Pi - turned + 0.5f * car.MainBody.AngularVelocity, -1.0f, 1.0f));
                return car.Health != health;
            }, 20, "the car did not land on its roof");
        }

        static void run(World world, gxVehicle vehicle, float seconds)
        {
            // The loop makes seconds × 60 steps of 1/60 s. ElapsedGameTime is set before each step
            // so the world and the vehicle use the same time.
            for (int i = 0; i < seconds * 60; i++)
            {
                xCore.ElapsedGameTime = 1.0f / 60.0f;
                world.Step(xCore.ElapsedGameTime);
                vehicle.Update();
            }
        }

        // distance from the wheel's rim to the terrain's outline (negative when sunk into it)
        static float clearance(gxTerrainSegment terrain, Vector2 wheel, float radius)
        {
            Vector2 nearest = Vector2.Zero;

            for (int i = 0; i < terrain.Pts.Length - 1; i++)
            {
                Vector2 e = terrain.Pts[i + 1] - terrain.Pts[i];
                // Projecting onto the edge and clamping to 0..1 gives the point of the segment
                // nearest the wheel, not a point on the infinite line.
                float t = MathHelper.Clamp(Vector2.Dot(wheel - terrain.Pts[i], e) / e.LengthSquared(), 0.0f, 1.0f);
                Vector2 d = wheel - (terrain.Pts[i] + t * e);

                // The first edge always seeds the nearest point.
                if (i == 0 || d.LengthSquared() < nearest.LengthSquared())
                    nearest = d;
            }

            // Y grows downwards, so a negative Y means the wheel is above the outline. For
            // example, a centre 0.20 above flat ground with radius 0.18 gives 0.02.
            return (nearest.Y < 0.0f ? nearest.Length() : -nearest.Length()) - radius;
        }
    }
}
