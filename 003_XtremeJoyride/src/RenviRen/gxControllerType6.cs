/*
 * Drives a HUD variant built from fixed screen coordinates instead of a HUD description. The
 * constructor creates a speed needle and two mirrored gauge needles, positions the base HUD sprite
 * and the speed text, and sets the base class speed divisor to 30. Update lets the base class run
 * first, then moves the speed needle's draw point around a 24-pixel circle centred on
 * _hudBasePosition, following the needle's current rotation.
 */
using System;
using Dragonfly;
using Microsoft.Xna.Framework;

namespace RenviRen
{
    public class gxControllerType6 : gxController
    {
        /// <summary>
        /// Centre of the circle the speed needle's draw point travels on.
        /// </summary>
        private Vector2 _hudBasePosition = new Vector2(400, 380);
        
        /// <summary>
        /// Distance in pixels from that centre to the needle's draw point.
        /// </summary>
        private Single _speedNeedleRadius = 24;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="vehicle">The vehicle to monitor</param>
        /// <param name="screen">The screen that this controller is on</param>
        public gxControllerType6(gxVehicle vehicle, xScreen screen)
            : base(vehicle, screen)
        {
            //---------------------------------------------------
            // Create sprites
            //---------------------------------------------------

            this._needleSprites[0] = xSprite.CreateFromSpritesheet("ui_hud_cheetah_needle", "ss_huds", screen.LocalAssets);
            this._needleSprites[1] = xSprite.CreateFromSpritesheet("ui_hud_cheetah_gauge", "ss_huds", screen.LocalAssets);
            this._needleSprites[2] = xSprite.CreateFromSpritesheet("ui_hud_cheetah_gauge", "ss_huds", screen.LocalAssets);

            //---------------------------------------------------
            // Set up sprites.
            //---------------------------------------------------

            // Gauge path distance from origin
            Int32 gauge_path_x = 27;
            Int32 gauge_path_y = 4;

            for (Int32 i = 0; i < 3; ++i)
            {
                this._needleSprites[i].HorizontalAlignment = xHorizontalAlignment.Left;
                this._needleSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                this._needleSprites[i].Layer = 0.8f;
                this._needleSprites[i].Color = Color.Black;
            }

            this._needleSprites[0].Scale = 0.9f;
            this._needleSprites[1].Scale = 1.1f;
            this._needleSprites[2].Scale = 1.1f;

            this._needleSprites[0].Position = _hudBasePosition;
            // The two gauges sit 27 pixels left and right of X 400 and 4 pixels below Y 390,
            // mirroring each other.
            this._needleSprites[1].Position = new Vector2(400 - gauge_path_x, 390 + gauge_path_y);
            this._needleSprites[2].Position = new Vector2(400 + gauge_path_x, 390 + gauge_path_y);

            // Set up the speed text
            this._hudSprite.VerticalAlignment = xVerticalAlignment.Bottom;
            // Only Y is set, so the HUD sprite keeps whatever X it already had.
            this._hudSprite.Position.Y = 440;

            this._speedSprite.Color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            this._speedSprite.Position = new Vector2(400, 440);

            // Set up the nitro text
            this._nitroSpritePosition = new Vector2(300, 460);

            _vehicleSpeedDivisor = 30;
        }
        //---------------------------------------------------
        //
        // Update
        //
        //
        //---------------------------------------------------
        public override void Update()
        {
            // Runs first, so the rotation read below is whatever the base update left.
            base.Update();

            // Set the draw points of the sprites based on their rotation from sin, cos
            this._needleSprites[0].Position.X = _hudBasePosition.X + _speedNeedleRadius * (Single)Math.Cos(_needleSprites[0].Rotation);
            this._needleSprites[0].Position.Y = _hudBasePosition.Y + _speedNeedleRadius * (Single)Math.Sin(_needleSprites[0].Rotation);
        }
    }
}
