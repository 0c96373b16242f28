/*
 * Animates a banner of four horizontal bars built from sprites. On entry the bars widen along two
 * xBezier curves as a timer advances, and on exit the same curves are played backwards. While a
 * translation is pending, all four bars slide toward a target. The constructor builds the bars and
 * starts the entry at once, so callers only need to call Update every frame and Draw inside an
 * open SpriteBatch. The timer's Completed event goes through onTimerCompleted, which raises
 * EntryCompleted or ExitCompleted depending on which mode flag is set, while TranslationCompleted
 * is raised from Update when a slide ends.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Dragonfly
{
    /// <summary>
    /// x banner.
    /// </summary>
    public class xBanner
    {
        /// <summary>
        /// The entry completed.
        /// </summary>
        public event EventHandler EntryCompleted;
        /// <summary>
        /// The exit completed.
        /// </summary>
        public event EventHandler ExitCompleted;
        /// <summary>
        /// Raised from Update once the bars come within half a unit of the target set by Translate.
        /// </summary>
        public event EventHandler TranslationCompleted;
        /// <summary>
        /// The line sprites.
        /// </summary>
        protected xNullSprite[] _lineSprites = new xNullSprite[4];
        /// <summary>
        /// The timer.
        /// </summary>
        protected xTimer _timer;
        /// <summary>
        /// The inner curve.
        /// </summary>
        protected xBezier _innerCurve;
        /// <summary>
        /// The outer curve.
        /// </summary>
        protected xBezier _outerCurve;
        /// <summary>
        /// The is entering.
        /// </summary>
        protected bool _isEntering;
        /// <summary>
        /// The is exiting.
        /// </summary>
        protected bool _isExiting;
        /// <summary>
        /// The is moving.
        /// </summary>
        protected bool _isMoving;
        /// <summary>
        /// The target position.
        /// </summary>
        protected Vector2 _targetPosition;
        /// <summary>
        /// The step.
        /// </summary>
        protected Vector2 _step;
        /// <summary>
        /// Initializes a new instance of the <see cref="xBanner"/> class.
        /// </summary>
        /// <param name="innerHeight">Inner height.</param>
        /// <param name="outerHeight">Outer height.</param>
        /// <param name="spacing">Spacing.</param>
        /// <param name="position">Position.</param>
        /// <param name="duration">Duration.</param>
        public xBanner(int innerHeight, int outerHeight, int spacing, float position, float duration)
        {
            // Sprites 0 and 1 take outerHeight and full opacity, and sprites 2 and 3 take
            // innerHeight and alpha 200. Putting Origin.Y at half the height makes each Position
            // the vertical middle of its bar.
            for (int i = 0; i < 4; ++i)
            {
                _lineSprites[i] = new xNullSprite();
                _lineSprites[i].Height = (i < 2) ? outerHeight : innerHeight;
                _lineSprites[i].Origin.X = 0;
                _lineSprites[i].Origin.Y = _lineSprites[i].Height * 0.5f;
                _lineSprites[i].Color = Color.Black;
                _lineSprites[i].Color.A = (i < 2) ? (byte)255 : (byte)200;
            }

            // Sprites 0 and 2 start at x 1280 and sprites 1 and 3 at x 0. Sprites 2 and 3 lie on
            // the banner line, while 0 and 1 lie innerHeight/2 + spacing above and below it; for
            // example, position 360, innerHeight 40 and spacing 10 put them at y 330 and 390.
            _lineSprites[0].Position = new Vector2(1280, position - (innerHeight * 0.5f + spacing));
            _lineSprites[1].Position = new Vector2(0, position + (innerHeight * 0.5f + spacing));
            _lineSprites[2].Position = new Vector2(1280, position);
            _lineSprites[3].Position = new Vector2(0, position);

            // In Update, sprites 0 and 1 take their widths from _innerCurve and sprites 2 and 3
            // from _outerCurve, each evaluated at the timer's progress.
            _innerCurve = new xBezier(0, 700, 1150, 1280);
            _outerCurve = new xBezier(0, 1100, 1150, 1280);

            // The timer and its Completed handler must exist before BeginEntryAnimation below,
            // which resets and starts this timer.
            _timer = new xTimer(duration);
            _timer.Completed += onTimerCompleted;

            BeginEntryAnimation();
        }

        public void OnEntryCompleted()
        {
            if (this.EntryCompleted != null)
            {
                EntryCompleted(this, null);
            }
        }

        public void OnExitCompleted()
        {
            if (ExitCompleted != null)
            {
                ExitCompleted(this, null);
            }
        }

        public void OnTranslationCompleted()
        {
            if (TranslationCompleted != null)
            {
                TranslationCompleted(this, null);
            }
        }

        public virtual void Update()
        {
            // The timer advances first, so the widths below use this update's progress.
            _timer.Update();

            if (_isEntering)
            {
                // The casts to int truncate fractional curve values.
                int innerWidth = (int)_innerCurve.Eval(_timer.Progress);
                int outerWidth = (int)_outerCurve.Eval(_timer.Progress);

                for (int i = 0; i < 4; ++i)
                {
                    _lineSprites[i].Width = (i < 2) ? innerWidth : outerWidth;
                    if (i == 0 || i == 2)
                    {
                        // Sprites 0 and 2, which start at x 1280, have their origin reset to their
                        // full width on every update, so the anchor follows the growing width;
                        // sprites 1 and 3 keep origin 0.
                        _lineSprites[i].Origin.X = _lineSprites[i].Width;
                    }
                }
            }
            else if (_isExiting)
            {
                // Evaluating at 1 - progress plays the entry widths backwards; for example,
                // progress 0.25 uses the curve value at 0.75.
                int innerWidth = (int)_innerCurve.Eval(1.0f - _timer.Progress);
                int outerWidth = (int)_outerCurve.Eval(1.0f - _timer.Progress);

                for (int i = 0; i < 4; ++i)
                {
                    _lineSprites[i].Width = (i < 2) ? innerWidth : outerWidth;
                    if (i == 0 || i == 2)
                    {
                        _lineSprites[i].Origin.X = _lineSprites[i].Width;
                    }
                }
            }
            //
            if (_isMoving)
            {
                // Sprite 2 is the reference for all four bars because Translate measured the
                // target from it and every sprite moves by the same step.
                _step = _targetPosition - _lineSprites[2].Position;

                // Each update moves a fixed 0.25 units along the unit direction, regardless of
                // frame time, so a translation of (0, 100) takes about 400 updates. The slide
                // stops once the remaining gap is 0.5 or less, so it can end up to that far short
                // of the target.
                if (_step.Length() > 0.5f)
                {
                    _step.Normalize();
					_step.X *= 0.25f;
					_step.Y *= 0.25f;
                    for (int i = 0; i < 4; ++i)
                    {
                        _lineSprites[i].Position += _step;
                    }
                }
                else
                {
                    // The flag is cleared before the event is raised, so a handler that calls
                    // Translate again starts a fresh slide instead of having it cancelled.
                    _isMoving = false;
                    OnTranslationCompleted();
                }
            }
        }

        /// <param name="sb"></param>
        public virtual void Draw(SpriteBatch sb)
        {
            for (int i = 0; i < 4; ++i)
            {
                _lineSprites[i].Draw(sb);
            }
        }

        /// <summary>
        /// Ons the timer completed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void onTimerCompleted(object sender, EventArgs e)
        {
            // Each Begin method sets one flag and clears the other, so a timer completion raises
            // at most one of the two events.
            if (_isEntering)
            {
                this.OnEntryCompleted();
            }
            else if (_isExiting)
            {
                OnExitCompleted();
            }
        }

        /// <param name="translation"></param>
        public void Translate(Vector2 translation)
        {
            // The target is absolute and computed from sprite 2's current position. Calling
            // Translate during a slide therefore measures from where the bars are now, not from
            // the earlier target.
            _targetPosition = _lineSprites[2].Position + translation;
            _isMoving = true;
        }

        public void BeginEntryAnimation()
        {
            _isEntering = true;
            _isExiting = false;
            // Elapsed is zeroed before Start so a restart does not carry over time from an earlier
            // run.
            _timer.Elapsed = 0.0f;
            _timer.Start();
        }

        public void BeginExitAnimation()
        {
            // The exit also starts from a zeroed timer, and because Update evaluates the curves at
            // 1 - progress, it begins from the entry's final widths.
            _isExiting = true;
            _isEntering = false;
            _timer.Elapsed = 0.0f;
            _timer.Start();
        }
    }
}
