using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Dragonfly
{
	/// <summary>
	/// Touch area, base of the sprite and text touch buttons. It registers itself with its screen's
	/// button group: a touch button is pressed while a finger is on it, a tap button reacts to taps.
	/// </summary>
	public class xTouchButton
	{
		public static bool IsGlobalPressScaleEnabled;
		public static bool IsGlobalPressColorEnabled;
		public static bool IsGlobalSoundEnabled;
		public static Action PlaySound;

		public bool IsEnabled = true;
		public bool IsSoundEnabled = true;
		public bool IsPressScaleEnabled;
		public bool IsPressColorEnabled;

		public xButtonState CurrentState;
		public xButtonState PreviousState;

		/// <summary>
		/// Last point that pressed or tapped the button, in virtual coordinates.
		/// </summary>
		public Vector2 TouchPosition;

		protected Rectangle _hitRect;
		protected Vector2 _hitPosition;
		protected Vector2 _padding;
		// where the last finger came down: one lifted further from it than the touch panel's tap jitter is a drag
		private Vector2 _pressPosition;
		private const float _dragTolerance = 35.0f;

		private xScreen _parent;

		/// <summary>
		/// Raised every frame the button is held.
		/// </summary>
		public event EventHandler Pressed;

		/// <summary>
		/// Raised when the button is pressed or tapped.
		/// </summary>
		public event EventHandler Triggered;

		/// <summary>
		/// Raised when the finger is lifted on the button, or it is tapped.
		/// </summary>
		public event EventHandler Released;

		public xTouchButton(xScreen parent)
			: this(parent, false)
		{
		}

		public xTouchButton(xScreen parent, bool isTouch)
		{
			_parent = parent;
			// The global flags are copied once here. Later changes to them do not affect existing
			// buttons.
			IsPressScaleEnabled = IsGlobalPressScaleEnabled;
			IsPressColorEnabled = IsGlobalPressColorEnabled;

			if (isTouch)
				parent.AddTouchButton(this);
			else
				parent.AddTapButton(this);
		}

		public virtual void Update()
		{
			PreviousState = CurrentState;
		}

		public void SetHitRect(int x, int y, int width, int height)
		{
			_hitRect = new Rectangle(x, y, width, height);
			// Centre of the rect. (100, 50, 40, 20) gives (120, 60).
			_hitPosition.X = _hitRect.X + _hitRect.Width * 0.5f;
			_hitPosition.Y = _hitRect.Y + _hitRect.Height * 0.5f;
		}

		/// <summary>
		/// Grows the hit rect by the padding on each side; kept to pad the rect again when it is rebuilt.
		/// </summary>
		public void Pad(Vector2 padding)
		{
			_padding = padding;
			// Grows each side by the padding. (5, 5) turns 40×20 at (100, 50) into 50×30 at (95,
			// 45).
			_hitRect.Inflate(padding.X, padding.Y);
		}

		public void ConvertToTap()
		{
			// The button is removed from both lists first so it sits in only one.
			_parent.ButtonGroup.Remove(this);
			_parent.AddTapButton(this);
		}

		public void ConvertToTouch()
		{
			_parent.ButtonGroup.Remove(this);
			_parent.AddTouchButton(this);
		}

		public void Dispose()
		{
			_parent.ButtonGroup.Remove(this);
		}

		/// <summary>
		/// Updates a touch button from the touch points (virtual coordinates).
		/// </summary>
		internal void HandleTouch(TouchLocation[] touches)
		{
			bool isLiftedInside = false;

			// Reset every call. The button is pressed only if a touch still down is inside it this
			// frame. A disabled button skips the loop and stays Released.
			CurrentState = xButtonState.Released;
			for (int i = 0; IsEnabled && i < touches.Length; i++)
			{
				// Recorded for any finger, inside or not. The latest press wins.
				if (touches[i].State == TouchLocationState.Pressed)
					_pressPosition = touches[i].Position;
				if (_hitRect.Contains(touches[i].Position))
				{
					if (touches[i].State == TouchLocationState.Released)
					{
						isLiftedInside |= Vector2.Distance(touches[i].Position, _pressPosition) <= _dragTolerance;
					}
					else
					{
						CurrentState = xButtonState.Pressed;
						TouchPosition = touches[i].Position;
					}
				}
			}

			if (CurrentState == xButtonState.Pressed)
			{
				// Triggered fires only on the first held frame, while Pressed fires every held
				// frame.
				if (PreviousState != xButtonState.Pressed)
					onTriggered();
				if (Pressed != null)
					Pressed(this, null);
			}
			else if (isLiftedInside && PreviousState == xButtonState.Pressed && Released != null)
			{
				Released(this, null);
			}
		}

		/// <summary>
		/// Updates a tap button from a tap (virtual coordinates).
		/// </summary>
		internal void HandleTap(Vector2 tapPosition)
		{
			CurrentState = xButtonState.Released;
			if (IsEnabled && _hitRect.Contains(tapPosition))
			{
				// Selected lasts one frame. The group's Update sets it back to Released on the
				// next frame without a tap.
				CurrentState = xButtonState.Selected;
				TouchPosition = tapPosition;
				onTriggered();
				if (Released != null)
					Released(this, null);
			}
		}

		private void onTriggered()
		{
			// The sound plays before the Triggered handlers run.
			if (IsGlobalSoundEnabled && IsSoundEnabled && PlaySound != null)
				PlaySound();
			if (Triggered != null)
				Triggered(this, null);
		}
	}
}
