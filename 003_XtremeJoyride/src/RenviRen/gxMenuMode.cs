/*
 * Runs a self-driving scene in which one AI-controlled vehicle drives over procedurally created
 * classic-style terrain. The base class's _vehicle is pointed at that AI car, so base features
 * follow it. Terrain is streamed through a two-slot array. Near the end of segment 0, a
 * continuation is built from its trailing edge; once the car is well past that edge, the old
 * segment is destroyed and the new one is promoted. TerrIndex tracks the first terrain point ahead
 * of the car, and the height properties interpolate from it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerPhysics.Dynamics.Contacts;
using Dragonfly;

namespace RenviRen
{
	public class gxMenuMode : gxGameMode
	{
		public int TerrainIntensity;

		private gxAiManager _aiManager;

		gxLandscape _cityscape;

		#region overrides

		public override float VehicleHeight
		{
			get
			{
				// interpolate terrain height below the vehicle
				_v1 = _terrain[0].Pts[TerrIndex] - _terrain[0].Pts[TerrIndex - 1];

				// Linear interpolation between Pts[TerrIndex-1] and Pts[TerrIndex], with the
				// vehicle's coordinates divided by 100 to match the terrain points. Points (2,1)
				// and (4,3) with the car at (300,50) give u 0.5 and height 2, so the result is
				// 1.5. Requires 1 <= TerrIndex < Pts.Length.
				float u = (_vehicle.Position.X/100f - _terrain[0].Pts[TerrIndex - 1].X)/_v1.X;
				float height = _terrain[0].Pts[TerrIndex - 1].Y + u*_v1.Y;

				return height - _vehicle.Position.Y/100f;
			}
		}

		public override float CameraHeight
		{
			get
			{
				// Converts the terrain point back to world units by multiplying by 100, then
				// measures it against the camera's Y.
				float pointHeight = _terrain[0].Pts[TerrIndex - 1].Y*100f;
				float camHeight = _camera.Position.Y;
				return pointHeight - camHeight;
			}
		}

		#endregion

		public int TerrIndex = 1;

		private gxTerrainSegment[] _terrain = new gxTerrainSegment[2];

		private float _distanceToNextLevel;
		const float _bufferDistance = 1500f;

		public gxMenuMode(xCamera2D camera, xAssetManager assets)
			: base(camera,assets)
		{
			_terrainTex = assets.GetTex("pavement");

			// --- setup game-mode terrain
            _terrain[0] = gxTerrainSegment.CreateClassicStyle(_world, TerrainIntensity, Vector2.Zero, Vector2.Zero, true);

			Vector2 spawn = _terrain[0].LeadingEdge;
			spawn.X += 1200f;
			spawn.Y -= 70f;
			_vehicleStartPoint = spawn.X;

            // --- setup the game vehicle
			_aiManager = new gxAiManager(1,_world);
			_aiManager.Deploy(spawn + new Vector2(200f, 0f), gxProfile.Instance.ActiveVehicle.ChassisType, true, assets);

			_vehicle = _aiManager.ActiveVehicles[0].Vehicle;

			// setup cityscape image
			int height = xCore.Settings.BackBufferHeight;
		_cityscape = new gxLandscape(gxLandscapeType.Desert, height + 5, 80, assets);
		}


        public override void Update()
        {
            // Steps the physics world here and does not call base.Update.
            _world.Step(xCore.ElapsedGameTime);
            _aiManager.Update();

            Vector2 start, end;

            if (_vehicle.Position.X < _terrain[0].TrailingEdge.X)
            {
                // The continuation is built only once, when the car is within 1500 units before
                // the trailing edge and slot 1 is empty; it starts at the trailing edge converted
                // to terrain units.
                if (Math.Abs(_vehicle.Position.X - _terrain[0].TrailingEdge.X) < _bufferDistance && _terrain[1] == null)
                {
                    start = _terrain[0].TrailingEdge/100f;
                    end = _terrain[0].SeamlessEdge;
                    _terrain[1] = gxTerrainSegment.CreateClassicStyle(_world, TerrainIntensity, start, end, false);
                }
            }
            else
            {
                // The swap happens only after the car is more than 1500 units past the old edge;
                // TerrIndex then restarts at 0 for the promoted segment.
                if (_terrain[1] != null &&
                    Math.Abs(_vehicle.Position.X - _terrain[0].TrailingEdge.X) > _bufferDistance)
                {
                    _terrain[0].Destroy();
                    _terrain[0] = _terrain[1];
                    _terrain[1] = null;
                    TerrIndex = 0;
                }
            }

            for (int i = TerrIndex; i < _terrain[0].Pts.Length; i++)
            {
                // The search starts at the current index, so TerrIndex only moves forward; if no
                // point lies ahead of the car, it keeps its value.
                if (_terrain[0].Pts[i].X > _vehicle.Position.X/100f)
                {
                    TerrIndex = i;
                    break;
                }
            }

			float dist = (_vehicle.Position.X - _vehicleStartPoint)/10f;
			if (dist >= _distanceToNextLevel)
			{
				// The threshold rises by 5000 at most once per frame.
				_distanceToNextLevel += 5000f;
			}

			// setup height indicator
			_heightSprite.Position = _vehicle.Position;
			// The indicator's X snaps to the terrain point just behind the car.
			_heightSprite.Position.X = _terrain[0].Pts[TerrIndex - 1].X*100f;
			_heightSprite.Height = (int)CameraHeight;

			_cityscape.Update(_vehicle.Position.X);
        }

		public override void DrawBackground(SpriteBatch sb)
		{
		    _cityscape.Draw(sb);
		}

    	public override void DrawVehicle(SpriteBatch sb)
    	{
    		base.DrawVehicle(sb);
			_aiManager.Draw(sb);
    	}
	}
}
