using System;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Dragonfly
{
	/// <summary>
	/// Reads the touch panel's gestures each update and hands them to the screens.
	/// </summary>
	public class xTouchInputManager
	{
		public event EventHandler<xGestureEventArgs> TapGestureAvailable;

		public event EventHandler<xGestureEventArgs> FreeDragGestureAvailable;

		// MonoGame DesktopGL never turns the mouse into touches, whatever EnableMouseTouchPoint says: the left
		// button is handed to the touch panel here, through its own (internal) entry for mouse touches.
		private static readonly MethodInfo _addTouchEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic,
			null, new Type[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) }, null);
		private ButtonState _previousMouseButton = ButtonState.Released;

		/// <summary>
		/// While the button stays up nothing is sent. Down after up is sent as Pressed, held as
		/// Moved, and up after down as Released (sent once).
		/// </summary>
		private void feedMouse()
		{
			MouseState mouse = Mouse.GetState();
			if (mouse.LeftButton == ButtonState.Released && _previousMouseButton == ButtonState.Released)
				return;

			TouchLocationState state = mouse.LeftButton == ButtonState.Released ? TouchLocationState.Released :
				(_previousMouseButton == ButtonState.Released ? TouchLocationState.Pressed : TouchLocationState.Moved);
			_previousMouseButton = mouse.LeftButton;
			// The method is static, so the target is null. Every mouse touch uses id 0, and the
			// last argument marks it as a mouse touch.
			_addTouchEvent.Invoke(null, new object[] { 0, state, new Vector2(mouse.X, mouse.Y), true });
		}

		public void Update()
		{
			// Only when the game has opted into mouse touches or mouse gestures.
			if (TouchPanel.EnableMouseTouchPoint || TouchPanel.EnableMouseGestures)
				feedMouse();

			// the scrolling screens need free drags, whatever gestures the game enables
			TouchPanel.EnabledGestures |= GestureType.FreeDrag;

			// Drains every queued gesture so none carries into the next update.
			while (TouchPanel.IsGestureAvailable)
			{
				GestureSample gesture = TouchPanel.ReadGesture();

				if (gesture.GestureType == GestureType.Tap)
				{
					if (TapGestureAvailable != null)
						TapGestureAvailable(this, new xGestureEventArgs() { Gesture = gesture });
				}
				// a drag that starts horizontally is classed HorizontalDrag when the game enables it
				else if (gesture.GestureType == GestureType.FreeDrag || gesture.GestureType == GestureType.HorizontalDrag)
				{
					if (FreeDragGestureAvailable != null)
						FreeDragGestureAvailable(this, new xGestureEventArgs() { Gesture = gesture });
				}
			}
		}
	}

	public class xGestureEventArgs : EventArgs
	{
		public GestureSample Gesture;
	}
}
