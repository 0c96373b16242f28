using Microsoft.Xna.Framework;

namespace Dragonfly
{
	/// <summary>
	/// Device resolution (the back buffer) and virtual resolution (the one the game lays out in);
	/// ScaleMatrix maps the virtual resolution onto the device.
	/// </summary>
	public class xResolution
	{
		private GraphicsDeviceManager _device;
		private int _deviceWidth;
		private int _deviceHeight;
		private int _virtualWidth;
		private int _virtualHeight;

		public int VirtualWidth
		{
			get { return _virtualWidth; }
		}

		public int VirtualHeight
		{
			get { return _virtualHeight; }
		}

		public Matrix ScaleMatrix
		{
			// For example, device 1280x720 and virtual 800x480 give a scale of 1.6 by 1.5. Both
			// resolutions must be set first, or the result is not finite.
			get { return Matrix.CreateScale((float)_deviceWidth / _virtualWidth, (float)_deviceHeight / _virtualHeight, 1f); }
		}

		/// <summary>
		/// Only the reference is stored. The ref parameter is not assigned here.
		/// </summary>
		public xResolution(ref GraphicsDeviceManager device)
		{
			_device = device;
		}

		/// <summary>
		/// Sets the back buffer size; the device applies it when it is created.
		/// </summary>
		public void SetDeviceResolution(int width, int height, bool isFullscreen)
		{
			_deviceWidth = width;
			_deviceHeight = height;
			_device.PreferredBackBufferWidth = width;
			_device.PreferredBackBufferHeight = height;
			_device.IsFullScreen = isFullscreen;
		}

		public void SetVirtualResolution(int width, int height)
		{
			_virtualWidth = width;
			_virtualHeight = height;
		}

		/// <summary>
		/// Converts a point on the device (touch, mouse) to virtual coordinates.
		/// </summary>
		public Vector2 Translate(Vector2 screenPosition)
		{
			// The inverse of ScaleMatrix. With the sizes above, device x 640 maps to virtual x
			// 400.
			return new Vector2(screenPosition.X * _virtualWidth / _deviceWidth, screenPosition.Y * _virtualHeight / _deviceHeight);
		}
	}
}
