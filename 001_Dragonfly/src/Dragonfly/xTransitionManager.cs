/*
 * Base for transitions that animate an entering and an exiting sprite together. BeginTransition
 * stores both sprites and starts a shared curve timer for the enter duration, and subclasses move
 * the sprites in Update. When the timer completes, Completed is raised through onTimerCompleted
 * and onCompleted.
 */
using System;
using Microsoft.Xna.Framework.Graphics;

namespace Dragonfly {
    public abstract class xTransitionManager {
        protected float _enterDuration = 0.35f;
        protected float _exitDuration = 0.25f;

        public bool IsActive { get { return _timer.IsActive; } }

        protected xCurveTimer _timer;
        protected xSprite _enteringSprite;
        protected xSprite _exitingSprite;

        public xTransitionManager() {
            _timer = new xCurveTimer(xBezier2D.EaseInOut, 0f);
            // Subscribed once in the constructor, so every finished run of the timer raises
            // Completed.
            _timer.Completed += new EventHandler(onTimerCompleted);
        }

        /// <summary>
        /// Must follow BeginTransition, because until then both sprites are null.
        /// </summary>
        public void Draw(SpriteBatch sb) {
            _enteringSprite.Draw(sb);
            _exitingSprite.Draw(sb);
        }

        public abstract void Update();

        protected virtual void onTimerCompleted(object sender, EventArgs e) {
            onCompleted();
        }

        protected virtual void onCompleted() {
            if (Completed != null) {
                Completed(this, null);
            }
        }

        public event EventHandler Completed;

        public virtual void BeginTransition(xSprite enteringSprite, xSprite exitingSprite) {
            _enteringSprite = enteringSprite;
            _exitingSprite = exitingSprite;
            // The enter duration is read at this moment, so changing EnterDuration affects only
            // the next transition.
            _timer.Start(_enterDuration);
		}

		public float EnterDuration {
			get { return _enterDuration; }
			set { _enterDuration = value; }
		}

		public float ExitDuration {
			get { return _exitDuration; }
			set { _exitDuration = value; }
		}
    }
}
