/*
 * Drives a HUD variant with a rotating speed needle and two fuel needles that slide vertically.
 * The constructor places a backdrop sprite at the bottom centre of the back buffer. It derives the
 * needle positions from the backdrop's vertical centre plus the displacements in a clone of the
 * HUD description, and it records one start row and a 99-pixel upward travel for the nitro and gas
 * needles. Each frame, Update turns the vehicle's speed and fuel values into a needle rotation and
 * offsets, switches the nitro button on or off, and writes the speed readout.
 */
using Dragonfly;
using System;
using Microsoft.Xna.Framework;
using RenviRenContentData;

namespace RenviRen
{
    public class gxControllerType2 : gxController
    {
        /// <summary>
        /// Index 0 belongs to the nitro needle and index 1 to the gas needle; Update reads only the
        /// Y components.
        /// </summary>
        private Vector2[] _gaugeStarts = new Vector2[2];
        private Vector2[] _gaugePaths = new Vector2[2];
        //---------------------------------------------------
        //
        // gxControllerType2
        //
        //
        //---------------------------------------------------
        public gxControllerType2(gxHudDescription hudData, gxVehicle vehicle, xScreen screen)
            : base(vehicle, screen)
        {
            // Needle positions are written into this clone below, not into hudData.
            gxHudDescription data = hudData.Clone();

            String type;
            String sheetName = "ui_hud_2";
            String huds = GetHUDSpriteName();

            Int32 screenWidth = xCore.Settings.BackBufferWidth;
            Int32 screenHeight = xCore.Settings.BackBufferHeight;

            Vector2 speedDisplacement = data.GetSpeedNeedleDisplacement();
            Vector2 gasDisplacement = data.GetGasNeedleDisplacement();
            Vector2 nosDisplacement = data.GetNitroNeedleDisplacement();

            // Bottom-centre anchor, five pixels above the lower edge; an 800x480 buffer gives
            // (400, 475).
            Vector2 base_position = new Vector2(screenWidth * 0.5f, screenHeight - 5);
            
            //---------------------------------------------------
            // Create the HUD sprite
            //---------------------------------------------------

            _hudSprite = xSprite.CreateFromSpritesheet(sheetName, huds, screen.LocalAssets);
            _hudSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _hudSprite.VerticalAlignment = xVerticalAlignment.Bottom;
            _hudSprite.Layer = 0.85f;
            _hudSprite.Position = base_position;

            //---------------------------------------------------
            // Calculate the new positions for the needle sprites,
            // based on the SOURCE hudBasePosition
            //---------------------------------------------------

            Vector2 source_position = base_position;
            // The backdrop is bottom-aligned at base_position, so moving up half its source height
            // gives its vertical centre, which is the origin the displacements are measured from.
            source_position.Y = base_position.Y - (_hudSprite.SourceRectangle.Height * 0.5f);

            data.SpeedNeedlePosition = source_position + speedDisplacement;
            data.GasNeedlePosition = source_position + gasDisplacement;
            data.NitroNeedlePosition = source_position + nosDisplacement;

            //---------------------------------------------------
            // Create the needle sprites
            //---------------------------------------------------

            for (Int32 i = 0; i < 3; i++)
            {
                // Slot 0 gets the speed needle art and is left-aligned; slots 1 and 2 share the
                // auxiliary needle art and are centred.
                type = (i == 0 ? "ui_needle_speed_2" : "ui_needle_aux_2");
                _needleSprites[i] = xSprite.CreateFromSpritesheet(type, huds, screen.LocalAssets);
                _needleSprites[i].HorizontalAlignment = (i == 0 ? xHorizontalAlignment.Left : xHorizontalAlignment.Center);
                _needleSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _needleSprites[i].Layer = 0.8f;
                _needleSprites[i].Color = Color.Black;
            }

            // Slot order is speed, nitro, gas, and Update depends on that order.
            _needleSprites[0].Position = data.SpeedNeedlePosition;
            _needleSprites[1].Position = data.NitroNeedlePosition;
            _needleSprites[2].Position = data.GasNeedlePosition;

            //---------------------------------------------------
            // Configure start positions and paths for the
            // gauge sprites
            //---------------------------------------------------

            Single path_start = data.NitroNeedlePosition.Y;
            // Both gauges use the nitro needle's row as their empty point, and full is 99 pixels
            // higher because screen Y grows downward.
            Single path_end = path_start - 99;

            _gaugeStarts[0] = new Vector2(0, path_start);
            _gaugeStarts[1] = new Vector2(0, path_start);

            // Each path works out to (0, -99), the offset from empty to full.
            _gaugePaths[0] = new Vector2(0, path_end) - _gaugeStarts[0];
            _gaugePaths[1] = new Vector2(0, path_end) - _gaugeStarts[1];

            //---------------------------------------------------
            // Set up the speed text
            //---------------------------------------------------

            _speedSprite.Position = xEntity.TransformForResolution(new Vector2(400, 440));

            //---------------------------------------------------
            // Set up the nitro text
            //---------------------------------------------------

            _nitroSpritePosition = xEntity.TransformForResolution(new Vector2(300, 460));

            // Called last, once the speed text and nitro text positions have been assigned.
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
            // Turns 1.5 pi radians past _needleStart for every 20 units of speed, so speed 10 puts
            // the needle 0.75 pi past the start; nothing clamps it at higher speeds.
            _needleSprites[0].Rotation = _needleStart + ((3.141592653f * 1.5f) * (_vehicle.Speed / 20.0f));

            updateCommon();

            // A non-negative NitroFuel moves the nitro needle and turns the button back on; a
            // negative value turns the button off unless the level is already over.
            if (_vehicle.NitroFuel >= 0)
            {
                // Y = start + (-99 * fuel), so fuel 0.5 puts the needle 49.5 pixels above its
                // start row.
                _needleSprites[1].Position.Y = _gaugeStarts[0].Y + (_gaugePaths[0].Y * (_vehicle.NitroFuel * 1.0f));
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

            // The gas needle uses the nitro row as its baseline, so from the first frame its Y is
            // measured from that row rather than from its own constructor position.
            _needleSprites[2].Position.Y = _gaugeStarts[1].Y + (_gaugePaths[1].Y * _vehicle.RegularFuel);
            // Shows speed times ten truncated toward zero (12.37 reads 123), formatted with the
            // game's culture.
            _speedSprite.Text = ((Int32)(this._vehicle.Speed * 10f)).ToString(xCore.Culture);
        }
    }
}
