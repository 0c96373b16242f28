/*
 * Drives a HUD variant that shows speed as a stack of up to eighteen coloured bars and shows fuel
 * as two mirrored needles moving diagonally. The constructor builds the backdrop at the bottom
 * centre and stacks the bars upward from the described speed point, coloured along a
 * green-yellow-red ramp. It also derives left and right fuel tracks that mirror each other about
 * the screen's centre line. Update converts speed into a bar count and fuel levels into track
 * positions, and Draw replaces the base drawing so that only that many bars appear and no separate
 * speed needle is drawn.
 */
using Dragonfly;
using System;
using Microsoft.Xna.Framework;
using RenviRenContentData;

namespace RenviRen
{
    public class gxControllerType5 : gxController
    {
        /// <summary>
        /// Number of bars Draw shows this frame; Update keeps it between 0 and
        /// _maxNumSpeedoSprites.
        /// </summary>
        private Int32 _numSpeedoSprites;

        private const Int32 _maxNumSpeedoSprites = 18;

        /// <summary>
        /// Index 0 is the lowest bar, and each higher index sits 6 pixels above the one before.
        /// </summary>
        private xSprite[] _speedoSprites = new xSprite[_maxNumSpeedoSprites];

        /// <summary>
        /// Index 0 is the left (nitro) track and index 1 the mirrored right (gas) track.
        /// </summary>
        private Vector2[] _gaugeStarts = new Vector2[2];
        private Vector2[] _gaugePaths = new Vector2[2];
        //---------------------------------------------------
        //
        // gxControllerType5
        //
        //
        //---------------------------------------------------
        public gxControllerType5(gxHudDescription hudData, gxVehicle vehicle, xScreen screen)
            : base(vehicle, screen)
        {
            gxHudDescription data = hudData.Clone();

            String sheetName = "ui_hud_5";
            String huds = GetHUDSpriteName();

            Int32 screenWidth = xCore.Settings.BackBufferWidth;
            Int32 screenHeight = xCore.Settings.BackBufferHeight;

            Vector2 speedDisplacement = data.GetSpeedNeedleDisplacement();
            Vector2 gasDisplacement = data.GetGasNeedleDisplacement();
            Vector2 nosDisplacement = data.GetNitroNeedleDisplacement();

            // This backdrop is anchored on the very bottom edge, with no 5-pixel margin.
            Vector2 base_position = new Vector2(screenWidth * 0.5f, screenHeight);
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
            source_position.Y = base_position.Y - (_hudSprite.SourceRectangle.Height * 0.5f);

            data.SpeedNeedlePosition = source_position + speedDisplacement;
            data.GasNeedlePosition = source_position + gasDisplacement;
            data.NitroNeedlePosition = source_position + nosDisplacement;

            //---------------------------------------------------
            // Create the speedo sprites
            //---------------------------------------------------

            for (Int32 i = 0; i < _maxNumSpeedoSprites ; ++i)
            {
                // Bar art is looked up by name as ui_needle_0 through ui_needle_17.
                _speedoSprites[i] = xSprite.CreateFromSpritesheet("ui_needle_" + i, huds, screen.LocalAssets);
                _speedoSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _speedoSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _speedoSprites[i].Layer = 0.8f;
                _speedoSprites[i].Position.X = data.SpeedNeedlePosition.X;
                _speedoSprites[i].Position.Y = data.SpeedNeedlePosition.Y - (i * 6);

                // Bars 0 to 10 blend from green to yellow by i/10, reaching pure yellow at 10;
                // bars 11 to 17 blend from yellow toward red by (i-10)/10, so the top bar is 70
                // percent of the way to red.
                _speedoSprites[i].Color = (i > 10) ? Color.Lerp(Color.Yellow, Color.Red, (i - 10) / 10.0f) :
                                                 Color.Lerp(Color.Green, Color.Yellow, (i) / 10.0f);
            }
            
            //---------------------------------------------------
            // Create the needle sprites
            //---------------------------------------------------

            for (Int32 i = 1; i < 3; i++)
            {
                // The loop starts at slot 1, leaving slot 0 alone because the bars show speed.
                _needleSprites[i] = xSprite.CreateFromSpritesheet("ui_needle_aux_5", huds, screen.LocalAssets);
                _needleSprites[i].HorizontalAlignment = xHorizontalAlignment.Left;
                _needleSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _needleSprites[i].Layer = 0.8f;
                _needleSprites[i].Color = Color.Black;
            }

            // The gas needle is right-aligned and flipped so it mirrors the nitro needle across
            // the centre line.
            _needleSprites[2].HorizontalAlignment = xHorizontalAlignment.Right;
            _needleSprites[2].Effects = Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipHorizontally;

            //---------------------------------------------------
            // Configure start positions and paths for the
            // gauge sprites
            //---------------------------------------------------

            Single adjusted_x_axis = source_position.X;
            // Distance from the centre line to the nitro needle plus 42, so the top of each track
            // lies 42 pixels further out than its bottom.
            Single x_axis_offsets = (adjusted_x_axis - data.NitroNeedlePosition.X) + 42; // gauge nudge amount
            Single x_axis_right = adjusted_x_axis + x_axis_offsets;
            Single x_axis_left = adjusted_x_axis - x_axis_offsets;

            // Tracks rise 100 pixels from the nitro row.
            Single y_axis_top = data.NitroNeedlePosition.Y - 100.0f;

            
            Single x_pos_dist = adjusted_x_axis - data.NitroNeedlePosition.X;
            Single gauge_path_y = data.NitroNeedlePosition.Y;

            // The left top is (nitroX - 42, nitroY - 100), and the right top mirrors it about the
            // centre line.
            _gaugeStarts[0] = new Vector2(x_axis_left, y_axis_top);
            _gaugeStarts[1] = new Vector2(x_axis_right, y_axis_top);

            // The end points are the nitro needle's point and its mirror image, which gives paths
            // of (42, 100) on the left and (-42, 100) on the right.
            _gaugePaths[0] = (new Vector2(adjusted_x_axis - x_pos_dist, gauge_path_y) - _gaugeStarts[0]);
            _gaugePaths[1] = (new Vector2(adjusted_x_axis + x_pos_dist, gauge_path_y) - _gaugeStarts[1]);
            
            // The needles start at the bottom of their tracks.
            _needleSprites[1].Position = _gaugeStarts[0] + _gaugePaths[0];
            _needleSprites[2].Position = _gaugeStarts[1] + _gaugePaths[1];

            //---------------------------------------------------
            // Set up the speed text
            //---------------------------------------------------
            _speedSprite.Position = new Vector2(adjusted_x_axis, 335);

            //---------------------------------------------------
            // Set up the nitro text
            //---------------------------------------------------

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
            // The bar count grows with the square root of speed/20: speed 5 gives 18 * 0.5 = 9
            // bars, speed 20 gives all 18, and speed 45 would give 27 before the clamp.
            _numSpeedoSprites = (int) (_maxNumSpeedoSprites * Math.Pow(_vehicle.Speed / 20.0f, 0.5f));
            // Keeps the count within the array so the loop in Draw cannot index past the last bar.
            _numSpeedoSprites = MathHelper.Clamp(_numSpeedoSprites, 0, _maxNumSpeedoSprites);
            updateCommon();

            if (_vehicle.NitroFuel >= 0)
            {
                // Full fuel (1) puts the needle at the top of its track and empty fuel (0) at the
                // bottom; at 0.5 it sits 21 pixels inward and 50 pixels down from the top.
                _needleSprites[1].Position = _gaugeStarts[0] + _gaugePaths[0] * (1 - _vehicle.NitroFuel * 1.0f);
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

            // The gas needle uses the mirrored track with the same mapping, full at the top.
            _needleSprites[2].Position = _gaugeStarts[1] + _gaugePaths[1] * (1 - _vehicle.RegularFuel);

            _speedSprite.Text = ((Int32)(this._vehicle.Speed * 10f)).ToString(xCore.Culture);
        }
        //---------------------------------------------------
        //
        // Draw
        //
        // Overridden to draw the speedo sprites
        //
        //---------------------------------------------------
        public override void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch sb)
        {
            // Draws only the first _numSpeedoSprites bars so the column fills from the bottom, and
            // never draws needle slot 0; the rotate buttons appear only under touch control, and
            // the health sprites are drawn last.
            _menuButton.Draw(sb);
            _hudSprite.Draw(sb);
            _hudBaseSprite.Draw(sb);

            _needleSprites[1].Draw(sb);
            _needleSprites[2].Draw(sb);
            for (Int32 i = 0; i < _numSpeedoSprites; ++i)
            {
                _speedoSprites[i].Draw(sb);
            }

            _speedSprite.Draw(sb);

            if (gxLevelManager.Control == gxControlType.Touch)
            {
                _rotateButtons[0].Draw(sb);
                _rotateButtons[1].Draw(sb);
            }

            drawHealthSprites(sb);
        }

    }
}
