/*
 * Drives a HUD variant whose placements come straight from the HUD description instead of being
 * computed from the screen size. A rotating speed needle sits at the described point, while the
 * nitro and gas needles slide horizontally along tracks. The constructor derives the start and end
 * of each track from the described needle positions and aligns the speed readout under the speed
 * needle. Each Update rotates the speed needle, slides the fuel needles according to their fill
 * levels, switches the nitro button and writes the readout.
 */
using Dragonfly;
using System;
using Microsoft.Xna.Framework;
using RenviRenContentData;

namespace RenviRen
{
    public class gxControllerType4 : gxController
    {
        /// <summary>
        /// Index 0 is the nitro track and index 1 the gas track; Update reads only the X
        /// components.
        /// </summary>
        private Vector2[] _gaugeStarts = new Vector2[2];
        private Vector2[] _gaugePaths = new Vector2[2];
        //---------------------------------------------------
        //
        // gxControllerType4
        //
        //
        //---------------------------------------------------
        public gxControllerType4(gxHudDescription hudData, gxVehicle vehicle, xScreen screen)
            : base(vehicle, screen)
        {
            gxHudDescription data = hudData.Clone();

            String type;
            String sheetName = "ui_hud_4";
            String huds = GetHUDSpriteName();

            //---------------------------------------------------
            // Create the HUD sprite
            //---------------------------------------------------

            _hudSprite = xSprite.CreateFromSpritesheet(sheetName, huds, screen.LocalAssets);
            _hudSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _hudSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _hudSprite.Layer = 0.85f;
            // Centred on both axes at the described point instead of being bottom-aligned.
            _hudSprite.Position = data.HudSpritePosition;

            //---------------------------------------------------
            // Create the needle sprites
            //---------------------------------------------------

            for (Int32 i = 0; i < 3; i++)
            {
                type = (i == 0 ? "ui_needle_speed_4" : "ui_needle_aux_4");
                _needleSprites[i] = xSprite.CreateFromSpritesheet(type, huds, screen.LocalAssets);
                _needleSprites[i].HorizontalAlignment = (i == 0 ? xHorizontalAlignment.Left : xHorizontalAlignment.Center);
                _needleSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _needleSprites[i].Layer = 0.8f;
                _needleSprites[i].Color = Color.Black;
            }

            _needleSprites[0].Position = data.SpeedNeedlePosition;
            // The fuel needles sit one pixel below their described rows, and because Update only
            // changes X, this offset stays.
            _needleSprites[1].Position = data.NitroNeedlePosition + new Vector2(0, 1);
            _needleSprites[2].Position = data.GasNeedlePosition + new Vector2(0, 1);

            //---------------------------------------------------
            // Configure start positions and paths for the
            // gauge sprites
            //---------------------------------------------------

            _gaugeStarts[0] = _needleSprites[1].Position;
            _gaugeStarts[1] = _needleSprites[2].Position;

            Single adjusted_x_axis = 4;

            _gaugeStarts[0].X = _gaugeStarts[0].X + adjusted_x_axis;
            _gaugeStarts[1].X = _gaugeStarts[1].X + adjusted_x_axis;

            _gaugePaths[0].X = _gaugePaths[0].X - (adjusted_x_axis * 2.0f);
            _gaugePaths[1].X = _gaugePaths[1].X - (adjusted_x_axis * 2.0f);

            // Both tracks end 117 pixels right of the described nitro X, so the two gauges share
            // one full point on the X axis.
            Int32 path_length = 117;

            Single gauge_path_x = data.NitroNeedlePosition.X + path_length;
            Single nitro_path_y = data.NitroNeedlePosition.Y;
            Single gas_path_y = data.GasNeedlePosition.Y;

            // The nitro path X is 117 - 4 = 113 pixels; the gas path X also absorbs any X
            // difference between the two described needles.
            _gaugePaths[0] = (new Vector2(gauge_path_x, nitro_path_y) - _gaugeStarts[0]);
            _gaugePaths[1] = (new Vector2(gauge_path_x, gas_path_y) - _gaugeStarts[1]);

            //---------------------------------------------------
            // Set up the speed text
            //---------------------------------------------------

            // Aligning the entity on the horizontal axis,
            // using the speed needle as a base.

            _speedSprite.Position.X = _needleSprites[0].Position.X;
            _speedSprite.Position.Y = 464;

            // Opaque white text.
            _speedSprite.Color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

            //---------------------------------------------------
            // Set up the nitro text
            //---------------------------------------------------

            _nitroSpritePosition = xEntity.TransformForResolution(new Vector2(300, 460));

            setNitroPosition();
        }
        //---------------------------------------------------
        //
        // Update
        //
        //
        //---------------------------------------------------
        public override void Update()
        {
            // Rotates 1.5 pi radians past _needleStart per 20 units of speed, with no clamp.
            _needleSprites[0].Rotation = _needleStart + ((3.141592653f * 1.5f) * (_vehicle.Speed / 20.0f));

            updateCommon();

            if (_vehicle.NitroFuel >= 0)
            {
                // Empty fuel leaves the needle 4 pixels right of its described X, and full fuel
                // puts it at nitro X + 117; at 0.5 it is 56.5 pixels along the track.
                _needleSprites[1].Position.X = _gaugeStarts[0].X + (_gaugePaths[0].X * _vehicle.NitroFuel);
                if (_nitroButton.IsEnabled == false)
                {
                    _nitroButton.IsEnabled = true;
                }
            }
            else
            {
                if (gxLevelManager.Instance.IsGameOver == false && _nitroButton.IsEnabled == true)
                {
                    _nitroButton.IsEnabled = false;
                }
            }

            // The gas needle follows its own track on the same 0-to-1 scale.
            _needleSprites[2].Position.X = _gaugeStarts[1].X + (_gaugePaths[1].X * _vehicle.RegularFuel);

            _speedSprite.Text = ((Int32)(this._vehicle.Speed * 10f)).ToString(xCore.Culture);
        }
    }
}
