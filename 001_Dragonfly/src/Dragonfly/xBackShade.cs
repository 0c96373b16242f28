/*
 * Fades a black, back-buffer-sized xNullSprite between transparent and a tint level, driven by an
 * xTimer. FadeIn and FadeOut start the timer and put the shade into the transition state. Update,
 * called each frame, recomputes the sprite's color from the timer's Progress and then advances the
 * timer. The timer's Completed callback raises the matching event and records the end state. Draw
 * only renders, so Update must run for the fade to move.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Dragonfly
{
    public class xBackShade
    {
        #region Fields

        const int FadedIn = 0;
        const int FadedOut = 1;
        const int Transition = 2;
        const int FadeInDirection = 1;
        const int FadeOutDirection = -1;
        const int BlendAdd = 0;

        xNullSprite _backgroundSprite;
        xTimer      _animationTimer;
        /// <summary>
        /// Holds FadedIn, FadedOut or Transition. It starts faded out, so the first call that has
        /// any effect is FadeIn.
        /// </summary>
        int         _state = FadedOut;
        int         _fadeDirection;
        float       _tintAmount = .8f;
        /// <summary>
        /// BlendAdd (0) scales all four color channels; any other value changes only alpha.
        /// </summary>
        int         _blendMode;

        #endregion

        #region Properties

        public bool IsFadedIn
        {
            get { return _state == FadedIn; }
        }

        public bool IsFadedOut
        {
            get { return _state == FadedOut; }
        }


        public bool IsTransitioning
        {
            get { return _state == Transition; }
        }

        public int BlendMode
        {
            get { return _blendMode; }
            set { _blendMode = value; }
        }

        public float TintAmount
        {
            get { return _tintAmount; }
            set { _tintAmount = value; }
        }

        public float Layer
        {
            get { return _backgroundSprite.Layer; }
            set { _backgroundSprite.Layer = value; }
        }

        #endregion

        #region Events

        public event EventHandler FadeInCompleted;
        public event EventHandler FadeOutCompleted;

        #endregion

        #region Constructors

        public xBackShade()
        {
            _backgroundSprite = new xNullSprite();
            _backgroundSprite.Width  = xCore.Settings.BackBufferWidth;
            _backgroundSprite.Height = xCore.Settings.BackBufferHeight;
            // Fully transparent black, matching the starting faded-out state.
            _backgroundSprite.Color = new Color(0, 0, 0, 0);

            _animationTimer = new xTimer(1f/4f);
            _animationTimer.ClearOnStop = false;
            _animationTimer.Completed += onAnimationCompleted;
        }

        #endregion

        #region Updating Loop

        public void Update()
        {
            if (_animationTimer.IsActive)
            {
                if (_fadeDirection == FadeInDirection)
                {
                    // The color uses Progress from before the timer advances, so it lags one
                    // Update behind. Example with tint .8 at Progress .5: BlendAdd gives
                    // Color.Black * .4, i.e. (0,0,0,102); otherwise only A becomes 255*.5*.8 =
                    // 102.
                    if (_blendMode == BlendAdd)
                        _backgroundSprite.Color = (Color.Black * _animationTimer.Progress) * _tintAmount;
                    else
                        _backgroundSprite.Color.A = (byte)(255 * _animationTimer.Progress * _tintAmount);
                }
                else
                {
                    if (_blendMode == BlendAdd)
                        _backgroundSprite.Color = (Color.Black * (1-_animationTimer.Progress)) * _tintAmount;
                    else
                        _backgroundSprite.Color.A = (byte)(255 * (1 - _animationTimer.Progress) * _tintAmount);
                }

                _animationTimer.Update();
            }
        }

        public void Draw(SpriteBatch sb)
        {
            _backgroundSprite.Draw(sb);
        }

        void onAnimationCompleted(object sender, System.EventArgs e)
        {
            // The event is raised before _state changes, so handlers still see IsTransitioning as
            // true.
            if (_fadeDirection == FadeInDirection)
            {
                if (FadeInCompleted != null)
                 FadeInCompleted(this, null);

                _state = FadedIn;
            }
            else
            {
                if (FadeOutCompleted != null)
                 FadeOutCompleted(this, null);

                _state = FadedOut;
            }
        }

        #endregion

        #region Instance Methods

        public void FadeIn()
        {
            // Calls made while transitioning or already faded in are ignored; FadeOut likewise
            // needs the faded-in state.
            if (IsFadedOut)
            {
                _state = Transition;
                _fadeDirection = FadeInDirection;
                _animationTimer.Start();
            }
        }

        public void FadeOut()
        {
            if (IsFadedIn)
            {
                _state = Transition;
                _fadeDirection = FadeOutDirection;
                _animationTimer.Start();
            }
        }

        /// <summary>
        /// Jumps straight to transparent and faded out without running the timer or raising
        /// FadeOutCompleted.
        /// </summary>
        public void Reset()
        {
            if (_blendMode == BlendAdd)
                _backgroundSprite.Color = (Color.Black * 0) * _tintAmount;
            else
                _backgroundSprite.Color.A = 0;

            _state = FadedOut;

        }

        #endregion
    }
}
