/*
 * Runs a traffic variant of the endless mode in which the player shares the road with AI vehicles
 * from a gxAiManager. Each Update first finds the rearmost and foremost X among the player and all
 * active AI vehicles. A valley-style segment is generated when the foremost vehicle nears the end
 * of slot 0, and slot 0 is destroyed only after the rearmost vehicle is far past it. An AI vehicle
 * is deployed when a new segment is built and none is active. Because either segment may hold the
 * player, ActiveTerr tells VehicleHeight and the vertex search which one to read.
 */
using System;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RenviRen
{
	public class gxCruiseMode : gxGameMode
	{
        /// <summary>
        /// 0 or 1: the _terrain slot the player is over, as chosen each Update.
        /// </summary>
        public int ActiveTerr = 0;
        public int TerrIndex = 1;
        public int TerrainIntensity = -1;

        private gxTerrainSegment[] _terrain = new gxTerrainSegment[2];
        private float[] _thresholdDistances =
        {
            1000,
            2500,
            5000,
            10000,
            15000,
            20000,
            25000,
            50000,
            100000,
            200000,
            500000,
            1000000
        };

        private string[] _levelTitles =
        {
            "baby steps",
            "training wheels",
            "soccer mom",
            "stunt driver",
            "daredevil",
            "turbo expert",
            "cliff jumper",
            "4wd legend",
            "unstoppable",
            "superstar",
            "ridiculous",
            "omg.wtf.bbq"
        };

        private gxAiManager _aiManager;
        private float _distanceToNextLevel;
        /// <summary>
        /// Measured from the foremost vehicle when building and from the rearmost when destroying,
        /// not from the player alone.
        /// </summary>
        const float _bufferDistance = 5000;

        public override float VehicleHeight
        {
            get 
            {
                var activeTerr = _terrain[ActiveTerr];
                // Same interpolation as the classic mode but on the active segment: vertices
                // (10,2) and (12,4) with the vehicle at (1100,250) give ratio 0.5, ground 3 and
                // result 0.5.
                _v1 = activeTerr.Pts[TerrIndex] - activeTerr.Pts[TerrIndex - 1];
                _v2 = activeTerr.Pts[TerrIndex-1];
                var ratio = ((_vehicle.Position.X / 100) - _v2.X) / _v1.X;
                var ny = _v2.Y + (ratio * _v1.Y);
                var rVal = ny - (_vehicle.Position.Y/100);
                return rVal; 
            }
        }

        public gxCruiseMode(xCamera2D camera, xAssetManager assets) : base(camera, assets)
        {
            _terrainTex = assets.GetTex("pavement");
            _terrain[0] = gxTerrainSegment.CreateClassicStyle(_world,TerrainIntensity,Vector2.Zero,Vector2.Zero,true);
            var start = _terrain[0].LeadingEdge;
            start.X = start.X + 1200;
            // Places the player 20 units lower in Y than the classic mode does.
            start.Y = start.Y-20;
            _vehicleStartPoint = start.X;

            var activeVehicle = gxProfile.Instance.Data.ActiveVehicle;
            _vehicle = gxVehicle.Create(_world, start, activeVehicle, assets);
            _vehicle.Immobilized += onVehicleImmobilized;
            _vehicle.JumpStarted += onVehicleJumpStarted;
            _vehicle.JumpSuccess += onVehicleJumpSuccess;
            _vehicle.JumpFail += onVehicleJumpFailed;

            _controller = gxController.Create(_vehicle, xCore.Screens["game"]);

            var res = xCore.Settings;
            var w = (float)res.BackBufferWidth;

            for (int i = 0; i < _miscSprites.Count; i++)
            {
                _miscSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _miscSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _miscSprites[i].Layer = (i == 1) ? 0.75f : 0.50f;
                _miscSprites[i].Scale = 1.2f;
                _miscSprites[i].Color = (i == 2) ? Color.LawnGreen : Color.Yellow;
            }

            _miscSprites[1].Color = Color.OrangeRed; //Coin Sprite
            _miscSprites[3].Color = Color.OrangeRed;

            _miscSprites[1].HorizontalAlignment = xHorizontalAlignment.Right;
            _miscSprites[0].Position = new Vector2(400, 200).TransformForResolution();
            _miscSprites[1].Position = new Vector2(w - 30, 100);
            _miscSprites[2].Position = new Vector2(400, 300).TransformForResolution();
            _miscSprites[4].Position = new Vector2(400, 250).TransformForResolution();
            _miscSprites[5].Position = new Vector2(400, 350).TransformForResolution();
            _miscSprites[3].Position = new Vector2(400, 440).TransformForResolution();
            _miscSprites[0].Text = "You travelled";
            _miscSprites[1].Text = string.Empty;
            _miscSprites[3].Text = "Tap to retry";
            _miscSprites[4].Text = "and earned";
            _miscSprites[5].Text = "checking rank...";

            int max = 4;
            // Deployment below happens at most once per new segment and only while no AI vehicle
            // is active.
            _aiManager = new gxAiManager(max, _world);
            _aiManager.VehicleDisposed += onAiVehicleDisposed;
            _isReadyToDeployVehicle = true;
            _assets = assets;
        }

        /// <summary>
        /// Shared by all instances; chooses the AI vehicle type at each deployment.
        /// </summary>
        private static Random _rand = new Random();
        private float _backVehicleX;
        private float _frontVehicleX;
        private bool _isReadyToDeployVehicle;
        private Vector2 _deployReference;
        private xAssetManager _assets;
        public override void Update()
        {
            base.Update();
            _aiManager.Update();

            #region Deploy/Destroy AI Vehicles
                // Both bounds start at the player, so with no AI vehicles the terrain logic
                // follows the player alone.
                _backVehicleX = _vehicle.Position.X;
                _frontVehicleX = _vehicle.Position.X;
                int count = _aiManager.ActiveVehicles.Count;
                gxVehicle aiVehicle = null;
                for (int i = 0; i < count; i++)
                {
                    aiVehicle = _aiManager.ActiveVehicles[i].Vehicle;
                    // A vehicle behind the back bound cannot also be ahead of the front bound,
                    // which never drops below the player, so the else-if misses nothing.
                    if (aiVehicle.Position.X < _backVehicleX)
                    {
                        _backVehicleX = aiVehicle.Position.X;
                    }
                    else if (aiVehicle.Position.X > _frontVehicleX)
                    {
                        _frontVehicleX = aiVehicle.Position.X;
                    }
                }
                // Recomputed every frame from the count, so a new AI vehicle waits until none
                // remain; onAiVehicleDisposed sets the same flag.
                _isReadyToDeployVehicle = count == 0;
            #endregion

            #region Update Terrain & Deploy AI Vehicle
                if (_frontVehicleX < _terrain[0].TrailingEdge.X)
                {
                    // Keyed on the foremost vehicle, so an AI car ahead of the player still has
                    // road; the null check builds only one look-ahead segment.
                    if (System.Math.Abs(_frontVehicleX - _terrain[0].TrailingEdge.X) < _bufferDistance && _terrain[1] == null) //The vehicle is approaching the end of Terrain 1
                    {
                        Vector2 start = _terrain[0].TrailingEdge / 100;
                        Vector2 end = _terrain[0].SeamlessEdge;
                        _terrain[1] = gxTerrainSegment.CreateValleyStyle(_world, TerrainIntensity, start, end, false);

                        #region Prepare AI Deployment
                            if (_isReadyToDeployVehicle)
                            {
                                // Spawns at the slot-0 vertex nearest 25 terrain units ahead of
                                // the player, shifted 0.5 in Y and scaled by 100 back into
                                // position units; Next(9) gives a type index from 0 to 8.
                                _v1 = _terrain[0].GetNearestVertex(_vehicle.Position.X / 100 + 25);
                                _v1.Y = _v1.Y - 0.5f;
                                _aiManager.Deploy(_v1 * 100,_rand.Next(9),_assets);
                                _isReadyToDeployVehicle = false;
                            }
                        #endregion
                    }
                }
                else //Vehicle is greater than terrain 1
                {
                    // Keyed on the rearmost vehicle, so slot 0 stays while any vehicle is still
                    // more or less on it.
                    if (_terrain[1] != null && _backVehicleX - _terrain[0].TrailingEdge.X > _bufferDistance) //The vehicle has passed terrain 1
                    {
                        #region Cleanup old Terrain
                        _terrain[0].Destroy();
                        _terrain[0] = _terrain[1];
                        _terrain[1] = null;
                        TerrIndex = 1;
                        ActiveTerr = 0;
                        #endregion
                    }
                }
            #endregion

            #region Determine which Terrain the player vehicle is on (using active terrain array index)
                if (_terrain[1] != null)
                {
                    // The player counts as on slot 1 from its leading edge onward.
                    ActiveTerr = (_vehicle.Position.X < _terrain[1].LeadingEdge.X) ? 0 : 1;
                }
                else
                {
                    ActiveTerr = 0;
                }
                // The search restarts from vertex 1 every frame because the active slot can change
                // between frames; if no vertex lies beyond the player, 1 remains.
                TerrIndex = 1;

                //Calculate Terrain Index
                for (int i = TerrIndex; i < _terrain[ActiveTerr].Pts.Length; i++)
                {
                    if (_terrain[ActiveTerr].Pts[i].X > _vehicle.Position.X / 100)
                    {
                        TerrIndex = i;
                        break;
                    }
                }
            #endregion

            #region Update Distance Sprite & Check for Level Increment
            var deltaX = ((_vehicle.Position.X) - _vehicleStartPoint) / 10;
            // Position units / 10 are shown as metres: 12345.6 becomes "12,346m" where the culture
            // groups with commas.
            _distSprite.Text = deltaX.ToString("#,###m", xCore.Culture);

            //Update Level
            if (deltaX >= _distanceToNextLevel && TerrainIntensity < _thresholdDistances.Length)
            {
                // Level-ups work as in the classic mode: intensity goes from -1 to 0 on the first
                // frame at or past the start, rises one per threshold crossed, and after 1000000
                // reaches 12 and stops; segments generated later use the raised value.
                TerrainIntensity++;

                if (TerrainIntensity < _levelTitles.Length)
                {
                    _levelSprites[0].Text = "Level " + (TerrainIntensity + 1);
                    _levelSprites[1].Text = _levelTitles[TerrainIntensity];

                    startLevelSpriteEnterAnimation();
                }

                if (TerrainIntensity < _thresholdDistances.Length)
                {
                    _distanceToNextLevel = _thresholdDistances[TerrainIntensity];
                }
            }
            #endregion
        }

        public override void DrawVehicle(SpriteBatch sb)
        {
            base.DrawVehicle(sb);
            // AI vehicles are drawn after the player in the same SpriteBatch.
            _aiManager.Draw(sb);
        }

        public override void DrawBroken()
        {
            base.DrawBroken();
            // Also draws the wreckage of AI vehicles.
            _aiManager.DrawBrokenParts();
        }

        private void onAiVehicleDisposed(object sender, EventArgs e)
        {
            // Readies the next deployment; Update also derives this flag from the active count.
            _isReadyToDeployVehicle = true;
        }

        public void SendScore()
        {
            // The readout's metre distance truncated toward zero: 12345 units past the start gives
            // 1234.
            var distance = (int)((_vehicle.Position.X - _vehicleStartPoint) / 10);
        }
	}
}
