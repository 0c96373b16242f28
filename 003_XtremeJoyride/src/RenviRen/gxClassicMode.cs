/*
 * Runs an endless single-vehicle mode. The constructor builds the first terrain segment, places
 * the player 1200 units past its leading edge, wires the vehicle events and lays out the result
 * sprites. Each Update streams terrain through a two-slot array, with the current segment in slot
 * 0 and the next in slot 1. It then finds the vertex just ahead of the vehicle, which
 * VehicleHeight needs. Travelled distance drives the readout and the level-ups that raise
 * TerrainIntensity for later segments.
 */
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RenviRen
{
	public class gxClassicMode : gxGameMode
    {
        private gxLandscape _cityscape;
        /// <summary>
        /// Index of the first vertex of _terrain[0] lying beyond the vehicle; VehicleHeight uses
        /// the edge ending at this vertex.
        /// </summary>
        public int TerrIndex = 1;
        /// <summary>
        /// Starts at -1, so the first Update at distance zero (where _distanceToNextLevel is still
        /// 0) raises it to 0, showing level 1; it indexes both level arrays and shapes each new
        /// segment.
        /// </summary>
        public int TerrainIntensity = -1;

        private gxTerrainSegment[] _terrain = new gxTerrainSegment[2];
        private float _distanceToNextLevel;
        /// <summary>
        /// In position units, both before the trailing edge (build the next segment) and past it
        /// (destroy the old one).
        /// </summary>
        const float _bufferDistance = 1500;
        /// <summary>
        /// Entry n is the distance (deltaX) that ends level n+1, read once TerrainIntensity becomes
        /// n.
        /// </summary>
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

        public override float VehicleHeight
        {
            get
            {
                // Interpolates ground height at the vehicle's X (position / 100) along this edge
                // and subtracts the vehicle's scaled Y; e.g. vertices (10,2) and (12,4) with the
                // vehicle at (1100,250) give ratio 0.5, ground 3, result 0.5.
                _v1 = _terrain[0].Pts[TerrIndex] - _terrain[0].Pts[TerrIndex - 1];
                var ratio = ((_vehicle.Position.X / 100) - _terrain[0].Pts[TerrIndex - 1].X) / _v1.X;
                var ny = _terrain[0].Pts[TerrIndex-1].Y + (ratio * _v1.Y);
                var rVal = ny - (_vehicle.Position.Y/100);
                return rVal;
            }
        }

        public gxClassicMode(xCamera2D camera, xAssetManager assets) : base(camera, assets)
        {
            _terrainTex = assets.GetTex("pavement");
            // The segment must exist before the vehicle, whose start comes from its leading edge;
            // the stored X is the origin for distance.
            _terrain[0] = gxTerrainSegment.CreateClassicStyle(_world,TerrainIntensity,Vector2.Zero,Vector2.Zero,true);
            var start = _terrain[0].LeadingEdge;
            start.X = start.X + 1200;
            start.Y = start.Y;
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
                // Defaults for every sprite come first and are overridden below; indices up to 5
                // are used, so six sprites are needed.
                _miscSprites[i].Layer = (i == 1) ? 0.75f : 0.50f;
                _miscSprites[i].Scale = 1.2f;
                _miscSprites[i].Color = (i == 2) ? Color.LawnGreen : Color.Yellow;
            }

            _miscSprites[1].Color = Color.DarkGreen; //Coin Sprite
            _miscSprites[3].Color = Color.OrangeRed;

            _miscSprites[1].HorizontalAlignment = xHorizontalAlignment.Right;
            _miscSprites[0].Position = new Vector2(400, 200).TransformForResolution();
            // Not resolution-transformed: right-aligned 20 pixels in from the back buffer's right
            // edge.
            _miscSprites[1].Position = new Vector2(w - 20, 85);
            _miscSprites[2].Position = new Vector2(400, 300).TransformForResolution();
            _miscSprites[4].Position = new Vector2(400, 250).TransformForResolution();
            _miscSprites[5].Position = new Vector2(400, 350).TransformForResolution();
            _miscSprites[3].Position = new Vector2(400, 440).TransformForResolution();
            _miscSprites[0].Text = "You travelled";
            _miscSprites[3].Text = "Tap to retry";
            _miscSprites[4].Text = "and earned";
            _miscSprites[5].Text = "checking rank...";

            var height = xCore.Settings.BackBufferHeight;
            _cityscape = new gxLandscape(gxLandscapeType.Desert, height + 5,140,assets);
        }

        public override void Update()
        {
            base.Update();

            if (_vehicle.Position.X < _terrain[0].TrailingEdge.X)
            {
                // The null check keeps this from rebuilding every frame while the vehicle is
                // inside the buffer.
                if (System.Math.Abs(_vehicle.Position.X - _terrain[0].TrailingEdge.X) < _bufferDistance && _terrain[1] == null) //The vehicle is approaching the end of Terrain 1
                {
                    Vector2 start = _terrain[0].TrailingEdge / 100;
                    Vector2 end = _terrain[0].SeamlessEdge;

                    _terrain[1] = gxTerrainSegment.CreateClassicStyle(_world,TerrainIntensity,start,end,false);
                }
            }
            else //Vehicle is greater than terrain 1
            {
                // The old segment survives until the vehicle is over 1500 units past it; the
                // vertex index restarts on the promoted segment.
                if (_terrain[1] != null && System.Math.Abs(_vehicle.Position.X - _terrain[0].TrailingEdge.X) > _bufferDistance) //The vehicle has passed terrain 1
                {
                    _terrain[0].Destroy();
                    _terrain[0] = _terrain[1];
                    _terrain[1] = null;
                    TerrIndex = 0;
                }
            }

            //Calculate Terrain Index
            for (int i = TerrIndex; i < _terrain[0].Pts.Length; i++)
            {
                // The scan resumes at the current index and only moves forward; with no vertex
                // beyond the vehicle the index is kept.
                if (_terrain[0].Pts[i].X > _vehicle.Position.X / 100)
                {
                    TerrIndex = i;
                    break;
                }
            }
            
            //Update Distance
            var deltaX = ((_vehicle.Position.X) - _vehicleStartPoint) / 10;
            // Position units / 10 are shown as metres: 12345.6 becomes "12,346m" in a culture
            // grouping with commas, and 0 shows just "m".
            _distSprite.Text = deltaX.ToString("#,###m",xCore.Culture);

            //Update Level
            if (deltaX >= _distanceToNextLevel && TerrainIntensity < _thresholdDistances.Length)
            {
                // One level per frame at most: at intensity 0 and deltaX 1000 it becomes 1, shows
                // "Level 2" / "training wheels" and the goal moves to 2500; crossing 1000000 lifts
                // it to 12, which shows nothing and ends the checks.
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

            // The backdrop scrolls with the vehicle's X and is drawn by DrawBackground.
            _cityscape.Update(_vehicle.Position.X);
        }

        public override void DrawBackground(SpriteBatch sb)
        {
            _cityscape.Draw(sb);
        }
    }
}
