/*
 * Draws the backdrop behind every screen: a sun wheel centered on the bottom edge, a full-screen
 * color tint, and the shade that other screens fade through the Shade property. TriggerDamageTint
 * flashes the tint red. TriggerNitroTint makes it glow blue for the time it is given. Each effect
 * fades out as its timer runs. Load creates all three drawables, so it must run before Update or
 * Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dragonfly;

namespace RenviRen
{
    public class gxBackgroundScreen : xBackgroundScreen
    {
        private xBackShade _shade;
        private gxSunWheel _sunWheel;
        private xNullSprite _tintSprite;

        /// <summary>
        /// The damage flash is half a second long. _nitroTimer is restarted with whatever length
        /// TriggerNitroTint passes.
        /// </summary>
        private xTimer _damageTimer = new xTimer(0.5f);
        private xTimer _nitroTimer = new xTimer(1f);

        private Color _damageColor = new Color(255, 0, 0);
        private Color _nitroColor = new Color(0, 160, 255);
        /// <summary>
        /// Peak opacity factor for either tint.
        /// </summary>
        private const float _tintAmount = 0.5f;

        public xBackShade Shade
        {
            get { return _shade; }
        }

        public gxBackgroundScreen()
        {
            _assetManifest.Add("ss_background", "SSXML", xAssetType.Spritesheet);
        }

        public override void Load()
        {
            _assetManifest.Load(_sharedAssetManager);

            int width = xCore.Settings.BackBufferWidth;
            int height = xCore.Settings.BackBufferHeight;

            _sunWheel = new gxSunWheel(_sharedAssetManager);
            // The sun wheel's position is the middle of the bottom edge of the back buffer.
            _sunWheel.Position = new Vector2(width * 0.5f, height);

            _tintSprite = new xNullSprite();
            _tintSprite.HorizontalAlignment = xHorizontalAlignment.Left;
            _tintSprite.VerticalAlignment = xVerticalAlignment.Top;
            _tintSprite.Width = width;
            _tintSprite.Height = height;
            _tintSprite.Color = Color.Transparent;
            // Under BackToFront sorting, the shade at layer 0.5 draws over the tint at layer 0.6.
            _tintSprite.Layer = 0.6f;

            _shade = new xBackShade();
            _shade.Layer = 0.5f;
        }

        public override void Update()
        {
            _sunWheel.Update();
            _shade.Update();
            _damageTimer.Update();
            _nitroTimer.Update();

            // the damage flash wins over the nitro glow; both fade out over their time
            if (_damageTimer.IsActive)
            {
                // The color is scaled by the time left. At Progress 0.4 the red is multiplied by
                // 0.6 x 0.5 = 0.3, and its alpha is scaled too.
                _tintSprite.Color = _damageColor * ((1f - _damageTimer.Progress) * _tintAmount);
            }
            else if (_nitroTimer.IsActive)
            {
                _tintSprite.Color = _nitroColor * ((1f - _nitroTimer.Progress) * _tintAmount);
            }
            else
            {
                _tintSprite.Color = Color.Transparent;
            }
        }

        public override void Draw(SpriteBatch sb)
        {
            sb.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, xCore.Resolution.ScaleMatrix);

            _sunWheel.Draw(sb);
            _tintSprite.Draw(sb);
            _shade.Draw(sb);

            sb.End();
        }

        public override void HandleInput()
        {
        }

        /// <summary>
        /// Starting the damage flash over also hides any nitro glow while it runs.
        /// </summary>
        public void TriggerDamageTint()
        {
            _damageTimer.Restart();
        }

        public void TriggerNitroTint(float duration)
        {
            _nitroTimer.Restart(duration);
        }
    }
}
