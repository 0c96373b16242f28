using System;
using System.IO;
using System.Runtime.CompilerServices;
using Dragonfly;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using RenviRen;
using ThirdPartyNinjas.XnaUtility;
using Xunit;

namespace XtremeJoyride.Tests.Physics
{
    // The game's own vehicle and terrain code on the physics stand-in: gxVehicle.Create builds the chassis and its
    // wheels, gxTerrainSegment the hills, and the world steps at 60 Hz before the vehicle updates, as gxGameMode does.
    public class VehiclePhysicsTests : IClassFixture<VehiclePhysicsTests.Setup>
    {
        // the wheel sprites below are 40 px wide, and gxVehicle makes a wheel's radius 0.005 m per pixel
        private const float WheelRadius = 0.2f;

        private readonly Setup _setup;

        public VehiclePhysicsTests(Setup setup)
        {
            _setup = setup;
        }

        [Fact]
        public void TruckComesToRestOnItsWheelsAndDrivesForwardUnderItsMotor()
        {
            World world = new World(new Vector2(0.0f, 4.5f));
            gxTerrainSegment terrain = gxTerrainSegment.CreateClassicStyle(world, 0, Vector2.Zero, Vector2.Zero, true);
            Vector2 start = terrain.LeadingEdge;
            start.X += 1200;
            gxVehicle truck = gxVehicle.Create(world, start, 0, _setup.Assets);

            run(world, truck, 1.0f);

            Assert.InRange(truck.MainBody.Rotation, -0.2f, 0.2f);
            Assert.True(truck.MainBody.Position.Y < truck.WheelPositions[0].Y);
            Assert.InRange(clearance(terrain, truck.WheelPositions[0]), -0.03f, 0.03f);
            Assert.InRange(clearance(terrain, truck.WheelPositions[1]), -0.03f, 0.03f);

            float x = truck.MainBody.Position.X;
            run(world, truck, 6.0f);

            Assert.True(truck.MainBody.Position.X - x > 15.0f);
            Assert.True(truck.Speed > 5.0f);
            Assert.False(truck.IsBroken);
        }

        static void run(World world, gxVehicle vehicle, float seconds)
        {
            for (int i = 0; i < seconds * 60; i++)
            {
                xCore.ElapsedGameTime = 1.0f / 60.0f;
                world.Step(xCore.ElapsedGameTime);
                vehicle.Update();
            }
        }

        // distance from the wheel's rim to the terrain's outline (negative when sunk into it)
        static float clearance(gxTerrainSegment terrain, Vector2 wheel)
        {
            Vector2 nearest = Vector2.Zero;

            for (int i = 0; i < terrain.Pts.Length - 1; i++)
            {
                Vector2 e = terrain.Pts[i + 1] - terrain.Pts[i];
                float t = MathHelper.Clamp(Vector2.Dot(wheel - terrain.Pts[i], e) / e.LengthSquared(), 0.0f, 1.0f);
                Vector2 d = wheel - (terrain.Pts[i] + t * e);

                if (i == 0 || d.LengthSquared() < nearest.LengthSquared())
                    nearest = d;
            }

            return (nearest.Y < 0.0f ? nearest.Length() : -nearest.Length()) - WheelRadius;
        }

        // A graphics device for the terrain's drawing buffers, the profile in a temporary home, and ss_objects with
        // the sprites a truck asks for.
        public class Setup : IDisposable
        {
            public readonly xAssetManager Assets;
            private readonly Game _game;
            private readonly string _home = Path.Combine(Path.GetTempPath(), "xj-physics-" + Guid.NewGuid().ToString("N"));

            public Setup()
            {
                _game = new Game();
                new GraphicsDeviceManager(_game);
                _game.RunOneFrame();
                xCore.GraphicsDevice = _game.GraphicsDevice;
                xGraphics.Initialize(false, 3000, 3000, 0, 20000, 0);
                xCore.Screens = (xScreenManager)RuntimeHelpers.GetUninitializedObject(typeof(xScreenManager));

                Directory.CreateDirectory(_home);
                Environment.SetEnvironmentVariable("HOME", _home);
                gxProfile.Initialize();

                gxVehicleData data = gxProfile.Instance.GetVehicleData(0);
                SpriteContent content = new SpriteContent();
                content.Add(gxVehicleIconWidget.GetVehicleSprite(0), 128, 40);
                content.Add(gxVehicleIconWidget.GetDecalSprite(0, data.DecalType), 128, 40);
                content.Add("obj_wheel_" + gxVehicleIconWidget.GetFileNameSuffix(0), 40, 40);
                content.Add("obj_wheel_base", 40, 40);
                content.Add("rim_pack_" + data.WheelRimData.PackType + "_" + data.WheelRimData.RimType, 40, 40);
                content.Add("obj_smoke", 16, 16);

                Assets = new xAssetManager(content);
                xAssetManifest manifest = new xAssetManifest();
                manifest.Add("ss_objects", "SSXML", xAssetType.Spritesheet);
                manifest.Load(Assets);
            }

            public void Dispose()
            {
                _game.Dispose();
                Directory.Delete(_home, true);
            }
        }

        // Spritesheets come back as atlases of the named sprites; their textures are left out.
        private class SpriteContent : ContentManager
        {
            private readonly TextureAtlas _atlas = new TextureAtlas();

            public SpriteContent() : base(new GameServiceContainer()) { }

            public void Add(string name, int width, int height)
            {
                _atlas.Regions[name + ".png"] = new TextureRegion { Bounds = new Rectangle(0, 0, width, height) };
            }

            public override T Load<T>(string assetName)
            {
                return typeof(T) == typeof(TextureAtlas) ? (T)(object)_atlas : default(T);
            }
        }
    }
}
