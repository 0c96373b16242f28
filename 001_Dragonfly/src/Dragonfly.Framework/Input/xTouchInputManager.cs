using System;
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

		public void Update()
		{
			// the scrolling screens need free drags, whatever gestures the game enables
			TouchPanel.EnabledGestures |= GestureType.FreeDrag;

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
