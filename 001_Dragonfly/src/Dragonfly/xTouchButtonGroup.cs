using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Dragonfly
{
	/// <summary>
	/// A screen's touch buttons and tap buttons, updated once a frame by the screen.
	/// </summary>
	public class xTouchButtonGroup
	{
		private List<xTouchButton> _touchButtons = new List<xTouchButton>();
		private List<xTouchButton> _tapButtons = new List<xTouchButton>();

		public void AddTouchButton(xTouchButton button)
		{
			_touchButtons.Add(button);
		}

		public void AddTapButton(xTouchButton button)
		{
			_tapButtons.Add(button);
		}

		/// <summary>
		/// Removes from both lists, since the caller need not know which list holds the button.
		/// </summary>
		internal void Remove(xTouchButton button)
		{
			_touchButtons.Remove(button);
			_tapButtons.Remove(button);
		}

		public void Clear()
		{
			_touchButtons.Clear();
			_tapButtons.Clear();
		}

		/// <summary>
		/// Drops the buttons; the group takes new ones when the screen loads again.
		/// </summary>
		public void Dispose()
		{
			Clear();
		}

		/// <summary>
		/// Updates the touch buttons from the raw touch points (device pixels).
		/// </summary>
		public void UpdateTouchButtons(TouchCollection touches)
		{
			TouchLocation[] points = new TouchLocation[touches.Count];
			// Touches are translated to virtual coordinates once, for all buttons.
			for (int i = 0; i < points.Length; i++)
				points[i] = new TouchLocation(touches[i].Id, touches[i].State, xCore.Resolution.Translate(touches[i].Position));

			// a handler may change screens, which clears this group
			for (int i = 0; i < _touchButtons.Count; i++)
				_touchButtons[i].HandleTouch(points);
		}

		/// <summary>
		/// Ends a frame with a tap (virtual coordinates).
		/// </summary>
		public void UpdateTapButtons(Vector2 tapPosition)
		{
			for (int i = 0; i < _tapButtons.Count; i++)
				_tapButtons[i].HandleTap(tapPosition);
			// Each frame must end with exactly one of UpdateTapButtons or Update, after
			// UpdateTouchButtons. Otherwise PreviousState lags or skips a frame.
			updateButtons();
		}

		/// <summary>
		/// Ends a frame with no tap.
		/// </summary>
		public void Update()
		{
			for (int i = 0; i < _tapButtons.Count; i++)
				_tapButtons[i].CurrentState = xButtonState.Released;
			updateButtons();
		}

		private void updateButtons()
		{
			for (int i = 0; i < _touchButtons.Count; i++)
				_touchButtons[i].Update();
			for (int i = 0; i < _tapButtons.Count; i++)
				_tapButtons[i].Update();
		}
	}
}
