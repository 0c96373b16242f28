/*
 * Extends the bar banner with an image that fades in during entry, fades out during exit, and
 * slides by the same step as the bars during a translation. The image is drawn before the bars.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Dragonfly
{
    public class xImageBanner  :  xBanner
    {
        /// <summary>
        /// The image sprite.
        /// </summary>
        private xSprite _imageSprite;
        /// <summary>
        /// Initializes a new instance of the <see cref="xImageBanner"/> class.
        /// </summary>
        /// <param name="texture">Texture.</param>
        /// <param name="innerHeight">Inner height.</param>
        /// <param name="outerHeight">Outer height.</param>
        /// <param name="spacing">Spacing.</param>
        /// <param name="position">Position.</param>
        /// <param name="duration">Duration.</param>
        public xImageBanner(Texture2D texture, int innerHeight, int outerHeight, int spacing, Vector2 position, float duration)
            :
            base(innerHeight, outerHeight, spacing, position.Y, duration)
        {
            _imageSprite = new xSprite(texture);
            _imageSprite.InitializeFromTexture();
            _imageSprite.Position = position;
            _imageSprite.Layer = 0.1f;
        }
         
        public override void Update()
        {
            if (_isEntering)
            {
                // This runs before base.Update advances the timer, so the alpha uses the previous
                // update's progress; progress 0.5 gives alpha 127.
                _imageSprite.Color.A = (byte)(255 * _timer.Progress);
            }
            else if (_isExiting)
            {
                _imageSprite.Color.A = (byte)(255 * (1.0f - _timer.Progress));
            }

            if (_isMoving)
            {
                // The step is computed from sprite 2 before base.Update moves the bars, so the
                // image moves by the same 0.25 step as the bars in this update.
                _step = _targetPosition - _lineSprites[2].Position;

                if (_step.Length() > 0.5f)
                {
                    _step.Normalize();
					_step.X *= 0.25f;
					_step.Y *= 0.25f;
                    _imageSprite.Position += _step;
                }
            }

            base.Update();
        }

        /// <param name="sb"></param>
        public override void Draw(SpriteBatch sb)
        {
            // The image is drawn before the bars. Its Layer of 0.1 matters only if the batch sorts
            // by depth.
            _imageSprite.Draw(sb);
            base.Draw(sb);
        }
    }
}
