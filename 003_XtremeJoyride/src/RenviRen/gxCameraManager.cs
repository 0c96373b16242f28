/*
 * Points the main 2D camera at the level's vehicle each frame by setting its target position and
 * zoom, then lets the camera update itself. Init must follow gxLevelManager.Init, since
 * construction reads that manager's vehicle and max speed.
 */
using Microsoft.Xna.Framework;

using Dragonfly;

namespace RenviRen
{
	public class gxCameraManager
	{
		private static gxCameraManager _singleton;
		
		private xCamera2D _mainCamera;
		
		private gxVehicle _vehicle;
		
		private float _vehicleHeightPad;

		private float _maxSpeed;
		
		private Vector2 _v1;

		public static gxCameraManager Instance
		{
			get { return _singleton; }
		}
		
		private gxCameraManager(xCamera2D mainCamera)
		{
			_mainCamera = mainCamera;

			_vehicle = gxLevelManager.Instance.Vehicle;
			_maxSpeed = _vehicle.MaxSpeed;
			Reset(_vehicle.ChassisSprite.Position);

			int screenResY = xCore.Settings.BackBufferHeight;

			_vehicleHeightPad = 70;
		}
		
		public static void Init(xCamera2D mainCamera)
		{
			_singleton = new gxCameraManager(mainCamera);
		}
		
		public void Update()
		{
			if(gxLevelManager.Mode == gxGameModes.Menu)
			{
				_mainCamera.TargetPosition.X = _vehicle.Position.X - 50;
				_mainCamera.TargetPosition.Y = _vehicle.Position.Y - _vehicleHeightPad;
			}
			else
			{
				// Turns the vehicle height reported by the level into a vertical offset; a height
				// of 2 gives 2 * 0.15 * 100 = 30.
				float jumpHeightPad = gxLevelManager.Instance.VehicleHeight * 0.15f * 100f;

				_mainCamera.TargetPosition.X = _vehicle.Position.X - 50;

				// In Traffic mode the target Y is left as it was, so the camera follows the
				// vehicle horizontally only.
				if(gxLevelManager.Mode != gxGameModes.Traffic)
				{
					_mainCamera.TargetPosition.Y = _vehicle.Position.Y + jumpHeightPad;
				}

				// Zoom shrinks as speed rises: speed 0 gives 1.25, and a speed of one eighth of
				// max speed gives 1.25 - 0.45 = 0.8.
				_mainCamera.TargetZoom = 1.25f - 0.45f * _vehicle.Speed * 8 / _maxSpeed;
			}
			
			_mainCamera.Update();
		}
		
		public void Reset(Vector2 p)
		{
			_mainCamera.TargetPosition = p;
		}
	}
}
