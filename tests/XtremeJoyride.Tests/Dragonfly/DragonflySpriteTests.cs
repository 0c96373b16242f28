/*
 * Checks sprite origins, shared textures, shaded-text placement and text wrapping with the running
 * game's graphics device and fonts. Each test builds and disposes its textures and render targets
 * inside a TestGame.Run lambda and asserts on the values that lambda returns.
 */
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RenviRen;
using Xunit;

namespace XtremeJoyride.Tests.Dragonfly
{
    // Sprites and text sprites made with the running game's graphics device and fonts.
    [Collection("xCore")]
    public class DragonflySpriteTests
    {
        [Fact]
        public void SpritesCutFromATextureAreCentredOnTheirPart()
        {
            Vector2[] origins = TestGame.Run(() =>
            {
                Texture2D texture = new Texture2D(xCore.GraphicsDevice, 64, 32);
                // A 20x10 part at (16, 0) of the texture, whose origin is half its size, (10, 5).
                xSprite part = new xSprite(texture, 16, 0, 20, 10);
                // Frames of 16x8 give the animated sprite an origin of (8, 4).
                xAnimatedSprite frames = new xAnimatedSprite(texture, 4, 4, new Vector2(16, 8), 0.1f);
                texture.Dispose();
                return new[] { part.Origin, frames.Origin };
            });

            Assert.Equal(new Vector2(10, 5), origins[0]);
            Assert.Equal(new Vector2(8, 4), origins[1]);
        }

        [Fact]
        public void ADisposedSpriteLeavesItsTextureToTheSpritesSharingIt()
        {
            bool disposed = TestGame.Run(() =>
            {
                Texture2D texture = new Texture2D(xCore.GraphicsDevice, 8, 8);
                xSprite sprite = new xSprite(texture);
                // The clone shares the texture, so disposing the first sprite must leave the
                // texture alive; the test disposes the texture itself afterwards.
                xSprite clone = sprite.Clone();
                sprite.Dispose();
                bool result = clone.Texture.IsDisposed;
                texture.Dispose();
                return result;
            });

            Assert.False(disposed);
        }

        [Fact]
        public void TheShadeIsDrawnBehindTheTextWhereItIsPlaced()
        {
            Vector2 below = Vector2.Zero;
            Color[] pixels = TestGame.Run(() =>
            {
                GraphicsDevice device = xCore.GraphicsDevice;
                xShadedTextSprite sprite = new xShadedTextSprite(gxAssets.Common.GetFont("mainfont_24"));
                sprite.Text = "shade";
                sprite.Position = new Vector2(400, 240);
                // Two pixels in from the bottom-right corner of the text's box, so still inside
                // it.
                below = sprite.Position + sprite.Dimensions - Vector2.One * 2;

                RenderTarget2D target = new RenderTarget2D(device, 800, 480);
                SpriteBatch sb = new SpriteBatch(device);
                device.SetRenderTarget(target);
                // Cleared to transparent, so pixels the sprite leaves untouched read Transparent.
                device.Clear(Color.Transparent);
                sb.Begin();
                sprite.Draw(sb);
                sb.End();
                device.SetRenderTarget(null);
                Color[] data = new Color[800 * 480];
                // The data is row-major, so pixel (x, y) sits at index y * 800 + x.
                target.GetData(data);
                sb.Dispose();
                target.Dispose();
                return data;
            });

            // left and top aligned: the shade fills the text's box from its position on, not the screen's corner
            Assert.Equal(Color.White, pixels[241 * 800 + 401]);
            Assert.Equal(Color.White, pixels[(int)below.Y * 800 + (int)below.X]);
            // (1, 1) lies far from the text placed at (400, 240), so it stays clear.
            Assert.Equal(Color.Transparent, pixels[1 * 800 + 1]);
        }

        [Fact]
        public void TextIsWrappedOnceWhenWrappingIsTurnedOn()
        {
            const string text = "Buy to unlock this upgrade for the truck";
            string[] texts = TestGame.Run(() =>
            {
                xTextSprite wrappedAfter = new xTextSprite("mainfont_24", gxAssets.Common);
                // Both sprites get the same width and text, and only the order of setting Text and
                // turning wrapping on differs.
                wrappedAfter.MaxWidth = 150f;
                wrappedAfter.Text = text;
                wrappedAfter.IsTextWrapEnabled = true;

                xTextSprite wrappedBefore = new xTextSprite("mainfont_24", gxAssets.Common);
                wrappedBefore.MaxWidth = 150f;
                wrappedBefore.IsTextWrapEnabled = true;
                wrappedBefore.Text = text;
                return new[] { wrappedAfter.Text, wrappedBefore.Text };
            });

            // Turning wrapping on after the text is set must give the same lines as turning it on
            // first.
            Assert.Equal(texts[1], texts[0]);
        }
    }
}
