/*
 * Drives Dragonfly's particle emitters, ribbon, trail and scene layer one step at a time by
 * setting xCore.ElapsedGameTime before each Update, then checks particle state or rendered pixels.
 * Subclasses expose each emitter's protected active list. drawn renders into an off-screen 64x64
 * target and reads it back, so pixel (x, y) is pixels[y * 64 + x]; the tests that draw call it
 * through TestGame.Run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace XtremeJoyride.Tests.Dragonfly
{
    // The effects step by xCore.ElapsedGameTime, which the running game sets each frame: they share its collection.
    [Collection("xCore")]
    public class DragonflyEffectsTests
    {
        /// <summary>
        /// Exposes the protected _active list so the test can read each particle.
        /// </summary>
        private class SimpleEmitter : xSimpleEmitter
        {
            public SimpleEmitter(xSpritesheet sheet) : base("p", sheet, 4, Color.White) { }
            public List<xParticle> Active { get { return _active; } }
        }

        private class ExplosionEmitter : xExplosionEmitter
        {
            public ExplosionEmitter(xSpritesheet sheet) : base("p", sheet, 4, Color.White) { }
            public List<xParticle> Active { get { return _active; } }
        }

        /// <summary>
        /// A sheet with no texture and one 8x8 region named "p", which the emitters are built with;
        /// the particle test never draws it.
        /// </summary>
        private static readonly xSpritesheet _sheet = new xSpritesheet(null, new Dictionary<string, Rectangle> { { "p", new Rectangle(0, 0, 8, 8) } }, "ss_test");

        // Draws on a 64x64 target of its own (one unit a pixel), on the game's thread, and gives back its pixels.
        private static Color[] drawn(Action<Matrix, Matrix> draw)
        {
            GraphicsDevice device = xCore.GraphicsDevice;
            using (RenderTarget2D target = new RenderTarget2D(device, 64, 64))
            {
                device.SetRenderTarget(target);
                device.Clear(Color.Transparent);
                // Opaque writes each pixel's alpha as drawn instead of blending it over the
                // cleared transparent target, and the trail test reads that alpha.
                device.BlendState = BlendState.Opaque;
                // Top-left origin, y pointing down, one unit per pixel, with an identity view.
                draw(Matrix.CreateOrthographicOffCenter(0, 64, 64, 0, 0, 1), Matrix.Identity);
                // The target is unbound before its pixels are read back.
                device.SetRenderTarget(null);
                Color[] pixels = new Color[64 * 64];
                target.GetData(pixels);
                return pixels;
            }
        }

        [Fact]
        public void SimpleAndExplosionParticlesScaleOverTheirLifetimeAndSlowByTheEmittersDrag()
        {
            // A lifetime of 2 with one second elapsed is half a life, so the scale is 1 + (3 − 1)
            // × 0.5 = 2 and the speed is 2 − 0.5 = 1.5.
            SimpleEmitter smoke = new SimpleEmitter(_sheet) { InitialScale = 1f, FinalScale = 3f, ParticleLifetime = 2f, ParticleSpeed = 2f, Drag = 0.5f };
            ExplosionEmitter explosion = new ExplosionEmitter(_sheet) { InitialScale = 1f, FinalScale = 3f, ParticleLifetime = 2f, ParticleSpeed = 2f, Drag = 0.5f };
            smoke.Emit();
            smoke.Emit(1);
            explosion.Emit(1);

            xCore.ElapsedGameTime = 1f;
            smoke.Update();
            explosion.Update();

            // half their life: half way from the initial to the final scale; one step of drag taken off their speed
            foreach (xParticle p in smoke.Active.Concat(explosion.Active))
            {
                Assert.Equal(2f, p.Scale, 3);
                Assert.Equal(1.5f, p.Speed, 3);
            }
            // The three Emit calls give three particles in all.
            Assert.Equal(3, smoke.Active.Count + explosion.Active.Count);
        }

        [Fact]
        public void CometParticlesLiveTheirLifetimeWhateverTheSpeedRange()
        {
            TestGame.Run(() =>
            {
                // the default: no speed range
                xCometEmitter steady = new xCometEmitter(new Texture2D(xCore.GraphicsDevice, 1, 1), 4) { ParticleLifetime = 1f };
                // speeds from 3 to 4: the slower live longer, up to the lifetime range more
                xCometEmitter spread = new xCometEmitter(new Texture2D(xCore.GraphicsDevice, 1, 1), 4) { ParticleLifetime = 1f, ParticleLifetimeRange = 1f, ParticleSpeed = 3f, ParticleSpeedRange = 1f };
                steady.Emit();
                spread.Emit();

                // 0.5 s lies inside the 1 s lifetime. After 2 s more (2.5 s in all), even a
                // particle given the whole extra lifetime range, 2 s, has ended.
                xCore.ElapsedGameTime = 0.5f;
                steady.Update();
                spread.Update();
                Assert.True(steady.IsActive);
                Assert.True(spread.IsActive);

                xCore.ElapsedGameTime = 2f;
                steady.Update();
                spread.Update();
                Assert.False(steady.IsActive);
                Assert.False(spread.IsActive);
            });
        }

        [Fact]
        public void RibbonOfTwoNodesDrawsTheSegmentBetweenThem()
        {
            Color[] pixels = TestGame.Run(() =>
            {
                xRibbon ribbon = new xRibbon(4);
                // A horizontal segment from x 8 to 56 at y 32, 8 wide, so pixel (48, 32) lies on
                // it.
                ribbon.AddNode(new Vector2(8, 32), 8f, Color.White);
                ribbon.AddNode(new Vector2(56, 32), 8f, Color.White);
                ribbon.Update();
                return drawn((proj, view) => ribbon.Draw(ref proj, ref view));
            });

            Assert.Equal(Color.White, pixels[32 * 64 + 48]);
        }

        [Fact]
        public void TrailNodesFadeByTheirAgeOverSeveralFrames()
        {
            // The expected alpha of 125..128 brackets 255 × 0.5 = 127.5, leaving room for
            // rounding.
            Color[] pixels = TestGame.Run(() =>
            {
                xRibbonTrail trail = new xRibbonTrail(4) { Color = Color.White, Duration = 1f, Width = 8f };
                trail.Position = new Vector2(8, 32);
                trail.Emit();
                trail.Position = new Vector2(56, 32);
                trail.Emit();

                // five frames of a tenth of a second: half the duration
                xCore.ElapsedGameTime = 0.1f;
                for (int i = 0; i < 5; i++)
                    trail.Update();
                // The trail is drawn along with the other solid elements through
                // xGraphics.Instance, not by a Draw of its own.
                return drawn((proj, view) => xGraphics.Instance.DrawSolidElements(ref proj, ref view));
            });

            // half faded: the last frame's face drawn over the earlier ones
            Assert.InRange(pixels[32 * 64 + 48].A, 125, 128);
        }

        [Fact]
        public void SceneLayerKeepsTheZoomItWasCreatedWith()
        {
            xSceneLayer layer = new xSceneLayer(2f);

            layer.Update();

            // _camera is private, so it is read by reflection. Update must leave its zoom at the 2
            // given to the constructor.
            xCamera2D camera = (xCamera2D)typeof(xSceneLayer).GetField("_camera", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(layer);
            Assert.Equal(2f, camera.Zoom);
        }
    }
}
