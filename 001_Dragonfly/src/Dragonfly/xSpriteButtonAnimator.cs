using System;
using Microsoft.Xna.Framework;

namespace Dragonfly
{
    /// <summary>
    /// Pulses a sprite button's scale once every period to draw the eye to it. It drives itself from
    /// the engine's background timers, so nothing has to update it.
    /// </summary>
    public class xSpriteButtonAnimator
    {
        private xSpriteTouchButton _button;
        private float _period;
        private float _elapsed;
        private xBackgroundTimer _frameTimer;

        public xSpriteButtonAnimator(xSpriteTouchButton button, float period)
        {
            _button = button;
            _period = period;

            // a zero-length timer completes on every engine update
            _frameTimer = new xBackgroundTimer(0f);
            _frameTimer.Completed += onFrame;
            _frameTimer.Start();
        }

        private void onFrame(object sender, EventArgs e)
        {
            _elapsed += xCore.ElapsedGameTime;
            // Scale swings between 1.0 and 1.05 and returns to 1.0 every period. With period 2,
            // the peak is at 1 s.
            _button.Sprite.Scale = 1f + 0.05f * (float)Math.Abs(Math.Sin(MathHelper.Pi * _elapsed / _period));
            // Restarting on each completion is what keeps the pulse updating frame after frame.
            _frameTimer.Start();
        }
    }
}
