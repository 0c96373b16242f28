/*
 * Keeps a fixed pool of computer-driven vehicles that are built once in the constructor and then
 * reused. Deploy moves a vehicle from the pool into the active list and initialises it. Update
 * moves it back when it drifts too far from the player. Vehicles are reinitialised through Init on
 * each deploy, never recreated.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dragonfly;
using Dragonfly.NetComm;
using FarseerPhysics.Dynamics;

namespace RenviRen {
	public class gxAiManager {
		
		private Queue<gxAiVehicle> _vehiclePool;
		private List<gxAiVehicle> _activeVehicles = new List<gxAiVehicle>();
		private Random _rand = new Random();
		/// <summary>
		/// Horizontal distance from the player's vehicle, in the same units as Vehicle.Position,
		/// beyond which an active vehicle is recycled.
		/// </summary>
		private const float _disposeThreshold = 3000;
		/// <summary>
		/// Raised once per recycled vehicle, with null event args.
		/// </summary>
		public event EventHandler VehicleDisposed;
		public List<gxAiVehicle> ActiveVehicles { get { return _activeVehicles; } }
		
		public gxAiManager(int poolSize, World world) {
			_vehiclePool = new Queue<gxAiVehicle>(poolSize);
			for (int i = 0; i < poolSize; i++) {
				_vehiclePool.Enqueue(new gxAiVehicle(world));
			}
		}

		public void Update() {
			var playerVehicle = gxLevelManager.Instance.Vehicle;
			gxAiVehicle v = null;
			// Walks backwards so that removing the current vehicle cannot shift any vehicle still
			// waiting to be visited.
			for (int i = _activeVehicles.Count - 1; i > -1; i--) {
				v = _activeVehicles[i];
				v.Update();
				if (Math.Abs(v.Vehicle.Position.X - playerVehicle.Position.X) > _disposeThreshold) {
					v.Dispose();
					_activeVehicles.Remove(v);
					_vehiclePool.Enqueue(v);
					if (VehicleDisposed != null) VehicleDisposed(this, null);
				}
			}
		}

		public void Draw(SpriteBatch sb) {
			for (int i = 0; i < _activeVehicles.Count; i++) {
				_activeVehicles[i].Draw(sb);
			}
		}

		public void DrawBrokenParts() {
			for (int i = 0; i < _activeVehicles.Count; i++) {
				_activeVehicles[i].DrawBrokenParts();
			}
		}

		public gxAiVehicle Deploy(Vector2 position, int vehicleType, xAssetManager assets) {
			return Deploy(position, vehicleType, false, assets);
		}
		public gxAiVehicle Deploy(Vector2 position, int vehicleType, bool usePlayerData, xAssetManager assets) {
			// Returns null when every pooled vehicle is already active; callers must check for it.
			if (_vehiclePool.Count < 1) return null;
			var v = _vehiclePool.Dequeue();
			// Vehicles are OrangeRed unless usePlayerData asks for the profile's chassis colour
			// for this vehicle type.
			var color = Color.OrangeRed;
			if (usePlayerData) {
				color = gxProfile.Instance.GetVehicleData(vehicleType).ChassisColor;
			}
			v.Init(position, vehicleType, color, assets);
			_activeVehicles.Add(v);
			return v;
		}
	}
}
