/*
 * Vehicle icon with a 152-unit square tap area centered on it. It starts dimmed, and a tap on an
 * unlocked vehicle raises Selected with its index and type, then highlights the icon.
 */
using Dragonfly;
using Microsoft.Xna.Framework;
using System;

namespace RenviRen {
	public class gxVehicleButtonWidget : gxVehicleIconWidget {
		public int Index { get; set; }

		private xTouchButton _button;
		private const int _width = 152;
		public override Microsoft.Xna.Framework.Vector2 Position {
			get {
				return base.Position;
			}
			set {
				base.Position = value;
				// The hit rect is re-centered on every move: a position of (300,200) gives a rect
				// from (224,124) of size 152 by 152.
				_button.SetHitRect((int)(value.X - _width * 0.5f), (int)(value.Y - _width * 0.5f), _width, _width);
			}
		}

		public event EventHandler<gxVehicleSelectedEventArgs> Selected;

		public gxVehicleButtonWidget(int type, int color, int wheel, xScreen parent) : base(type, 1f, parent.SharedAssets) {
			_button = new xTouchButton(parent);
			_button.ConvertToTap();
			_button.Released += onButtonReleased;

			Dim();
		}

		/// <summary>
		/// Locked vehicles ignore taps. Listeners are notified before this button highlights
		/// itself.
		/// </summary>
		private void onButtonReleased(object sender, EventArgs e) {
			if (IsLocked)
				return;

			if (Selected != null)
				Selected(this, new gxVehicleSelectedEventArgs(Index, Type));
			Highlight();
		}
	}

	public class gxVehicleSelectedEventArgs : EventArgs {
		public int Index;
		public int Type;

		public gxVehicleSelectedEventArgs(int index, int type) {
			Index = index;
			Type = type;
		}
	}
}
