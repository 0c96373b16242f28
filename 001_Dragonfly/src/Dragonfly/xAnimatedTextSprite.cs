/*
 * Animates a text sprite's position, rotation, scale and color from start to end values, all
 * driven by one xCurveTimer whose curve points are swapped between EnteringCurve and ExitingCurve.
 * _animationState records the phase: 1 entering, 3 waiting out ReverseDelay, 2 exiting, 0
 * finished. The timer's Completed event moves from phase to phase in onTimerCompleted, so
 * BeginAnimation with IsAutoReverseEnabled runs enter, delay and exit unattended. Update must be
 * called every frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Dragonfly
{
	public class xAnimatedTextSprite : xTextSprite
	{
		public Vector2			StartPosition;
		public Vector2			EndPosition;
		public float			StartRotation;
		public float			EndRotation;
		public float			StartScale = 1f;
		public float			EndScale = 1f;

		public float			Duration;
		public float			ReverseDelay;

		public Vector2[]		EnteringCurve = xBezier2D.EaseIn;
		public Vector2[]		ExitingCurve = xBezier2D.EaseOut;

		public Color			StartColor;
		public Color			EndColor;

		public bool				IsAutoReverseEnabled;

		private xCurveTimer		_timer;
		private int				_animationState;

		public xCurveTimer		Timer { get { return _timer; } }
		public bool				IsActive { get { return _timer.IsActive; } }

		public event EventHandler	Entered;
		public event EventHandler	Exited;

		public xAnimatedTextSprite(SpriteFont font, Vector2[] curve, float duration) : base(font){
			_timer = new xCurveTimer(curve, duration);
			_timer.Completed += onTimerCompleted;
			Duration = duration;
		}

		public xAnimatedTextSprite(string fontName, xAssetManager assets, Vector2[] curve, float duration) : base(assets.GetFont(fontName)){
			_timer = new xCurveTimer(curve, duration);
			_timer.Completed += onTimerCompleted;
			Duration = duration;
		}

		public void Update() {
			_timer.Update();

			// During the delay phase (state 3) the timer keeps running but nothing is written, so
			// the sprite holds its entered values until the exit starts.
			if(!_timer.IsActive || _animationState == 3)
				return;

			float percent = _timer.Eval();

			// Only properties whose two endpoints differ are written, so a property with equal
			// start and end can be set directly without being overwritten each frame.
			if(StartPosition != EndPosition)
				Vector2.Lerp(ref StartPosition, ref EndPosition, percent, out Position);

			if(StartRotation != EndRotation)
				Rotation = StartRotation + (EndRotation - StartRotation) * percent;

			if(StartScale != EndScale)
				Scale = StartScale + (EndScale - StartScale) * percent;

			if(StartColor != EndColor)
				Color = Color.Lerp(StartColor, EndColor, percent);
		}

		private void onTimerCompleted(object sender, EventArgs e) {
			if(_animationState == 1) {
				if(IsAutoReverseEnabled) {
					_animationState = 3;
					_timer.Start(ReverseDelay);
				} else {
					_animationState = 0;
				}

				if(Entered != null)
					Entered(this, null);
			} else if(_animationState == 2) {
				_animationState = 0;

				if(Exited != null)
					Exited(this, null);
			} else if(_animationState == 3) {
				_animationState = 2;

				DoReverse();
			}
		}

		public void BeginAnimation() {
			if(EnteringCurve != null){
				_animationState = 1;

				_timer.Curve.P = EnteringCurve;

				_timer.Restart(Duration);
			}
		}

		public void BeginReverse() {
			_animationState = 3;

			_timer.Restart(ReverseDelay);
		}

		public void DoReverse() {
			if(ExitingCurve != null) {
				_animationState = 2;

				// Each differing pair is turned around: the new end is the old start and the new
				// start is the value shown now, so the exit runs from wherever the entry stopped
				// back to the original start; the pairs stay swapped afterwards.
				if(StartColor != EndColor) {
					EndColor = StartColor;
					StartColor = Color;
				}

				if(StartScale != EndScale) {
					EndScale = StartScale;
					StartScale = Scale;
				}

				if(StartPosition != EndPosition) {
					EndPosition = StartPosition;
					StartPosition = Position;
				}

				if(StartRotation != EndRotation) {
					EndRotation = StartRotation;
					StartRotation = Rotation;
				}

				_timer.Curve.P = ExitingCurve;

				_timer.Restart(Duration);
			}
		}

		public void SetDisplacement(Vector2 d) {
			// Relative to the current StartPosition, so set that first: start (100,50) with d
			// (0,-20) gives end (100,30).
			EndPosition = StartPosition + d;
		}
	}
}
