/*
 * Runs a screen change as a screen of its own. It captures the entering and exiting screens into
 * sprites, animates them with a swipe or default transition, and on completion activates the
 * entering screen and suspends the exiting one. Activate starts each run; Update and Draw then
 * drive the transition until its Completed event reaches onTransitionCompleted. That handler
 * raises TransitionCompleted with the direction of the run.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dragonfly {
	public class xTransitionScreen : xScreen {
		private xTransitionManager _transition;

		/// <summary>
		/// Stands in for whichever screen is missing, so the transition always has two sprites; its
		/// color is fully transparent.
		/// </summary>
		private xNullSprite _transparentSprite;

		private xScreen _enteringScreen;
		private xScreen _exitingScreen;

		public event EventHandler<xScreenTransitionEventArgs> TransitionCompleted;
		public xTransitionScreen(xScreenTransitionType type) : base("_transition") {
			switch (type) {
				case xScreenTransitionType.Swipe:
					_transition = new xSwipeTransition();
					break;
				default:
					_transition = new xDefaultTransition();
					break;
			}
			// Hooked once for this screen's lifetime, so each finished transition calls
			// onTransitionCompleted.
			_transition.Completed += new EventHandler(onTransitionCompleted);

			_transparentSprite = new xNullSprite();
			_transparentSprite.HorizontalAlignment = xHorizontalAlignment.Left;
			_transparentSprite.VerticalAlignment = xVerticalAlignment.Top;
			_transparentSprite.Color = new Color(0,0,0,0);
		}

		public override void Update() {
			_transition.Update();
		}

		public override void Draw(SpriteBatch sb) {
			// Draws nothing once the timer stops.
			if (_transition.IsActive) {
				sb.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);
				_transparentSprite.Draw(sb);
				_transition.Draw(sb);
				sb.End();
			}
		}

		public override void HandleInput() {}

		private void onTransitionCompleted(object sender, EventArgs e) {
			// A run counts as Exiting only when there was no entering screen; with both screens
			// present it reports Entering.
			bool isExiting = true;
			if (_enteringScreen != null) {
				_enteringScreen.IsTransitioning = false;
				_enteringScreen.Activate();
				_enteringScreen.ConsumeInput();
				isExiting = false;
			}

			if (_exitingScreen != null) {
				_exitingScreen.IsTransitioning = false;
				_exitingScreen.Suspend();
			}

			if (TransitionCompleted != null) {
				if (isExiting) {
					TransitionCompleted(this, new xScreenTransitionEventArgs(xTransitionDirection.Exiting));
				} else {
					TransitionCompleted(this, new xScreenTransitionEventArgs(xTransitionDirection.Entering));
				}
			}
		}

		public override void Load() {
		}

		public void Activate(xScreen screen, bool isEntering) {
			if (isEntering) {
				Activate(screen,null);
			} else {
				Activate(null,screen);
			}
		}

		public void Activate(xScreen enteringScreen, xScreen exitingScreen) {
			_enteringScreen = enteringScreen;
			_exitingScreen = exitingScreen;

			if (_enteringScreen != null) {
				_enteringScreen.IsTransitioning = true;
				_enteringScreen.PreviewActivate();
				// Each screen renders itself once into its transition sprite before the animation
				// starts, with argument 0 for the entering screen and 1 for the exiting one.
				_enteringScreen.BeginTransitionDraw(0);
				_enteringScreen.DrawTransition(xCore.SpriteBatch);
				_enteringScreen.EndTransitionDraw(0);
			}

			if (_exitingScreen != null) {
				_exitingScreen.IsTransitioning = true;
				_exitingScreen.PreviewActivate();
				_exitingScreen.BeginTransitionDraw(1);
				_exitingScreen.DrawTransition(xCore.SpriteBatch);
				_exitingScreen.EndTransitionDraw(1);
				// The exiting screen is unloaded right after its capture, so only the captured
				// sprite is shown while it leaves.
				_exitingScreen.Unload();
			}

			xCore.GraphicsDevice.Clear(Color.Black);

			if (_transition is xSwipeTransition) {
				xSwipeTransition transition = _transition as xSwipeTransition;

				// The swipe direction comes from the screen's Data, which must hold an
				// xSwipeTransitionDirection or the cast throws. When there is no entering screen,
				// the exiting screen's Data is used instead.
				xSwipeTransitionDirection transitionDirection = _enteringScreen != null ? (xSwipeTransitionDirection)_enteringScreen.Data : (xSwipeTransitionDirection)_exitingScreen.Data;

				transition.BeginTransition(
					_enteringScreen != null ? _enteringScreen.TransitionSprite : _transparentSprite,
					_exitingScreen != null ? _exitingScreen.TransitionSprite : _transparentSprite,
					transitionDirection
				);

				if (_enteringScreen != null && _exitingScreen != null) {
					// Storing the opposite direction on the exiting screen means a later run that
					// brings it back as the entering screen swipes the opposite way.
					_exitingScreen.Data = xSwipeTransition.GetOpposite((xSwipeTransitionDirection)_enteringScreen.Data);
				}
			} else {
				_transition.BeginTransition(
					_enteringScreen != null ? _enteringScreen.TransitionSprite : _transparentSprite,
					_exitingScreen != null ? _exitingScreen.TransitionSprite : _transparentSprite
				);
			}
		}
	}

	public class xScreenTransitionEventArgs : EventArgs {
		public xTransitionDirection Direction;

		public xScreenTransitionEventArgs(xTransitionDirection direction) {
			Direction = direction;
		}
	}
}
