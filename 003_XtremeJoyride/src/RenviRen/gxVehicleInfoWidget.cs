/*
 * Shows one vehicle's garage panel: a title, the vehicle name, a gxVehicleIconWidget and three
 * labelled star ratings for speed, control and strength. Base star counts come from the icon's
 * static specs and supplementary stars from the profile's upgrade levels. Position lays the icon,
 * labels and ratings out vertically around one Y value, and SetVehicle swaps the icon and updates
 * name and ratings in place.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dragonfly;

namespace RenviRen
{
    /// <summary>
    /// Holds four integer ratings, set in constructor order speed, control, strength, price.
    /// </summary>
    public struct gxVehicleRating
    {
        public int Speed;
        public int Control;
        public int Strength;
        public int Price;

        public gxVehicleRating(int speed, int control, int strength, int price)
        {
            Speed = speed;
            Control = control;
            Strength = strength;
            Price = price;
        }
    }

    public class gxVehicleInfoWidget
    {
        #region Member Data

        public int Type;

        /// <summary>
        /// Vertical anchor only; the getter reads the icon's Y, and the setter places everything
        /// except the title and name, which keep their own fixed positions.
        /// </summary>
        public float Position
        {
            get
            {
                return _icon.Position.Y;
            }

            set
            {
                _bgSprite.Position = new Vector2(20.0f, value - 40.0f);
                _icon.Position = new Vector2(115.0f, value);

                _details[2].Position = new Vector2(40.0f, value);
                // E.g. value 100 with RatingSpacing 50 puts the labels at Y 100, 150 and 200 and
                // the stars 5 pixels higher at 95, 145 and 195.
                _details[3].Position = new Vector2(40.0f, value + RatingSpacing);
                _details[4].Position = new Vector2(40.0f, value + RatingSpacing * 2);
                _ratings[0].Position = new Vector2(230.0f, value - 5.0f);
                _ratings[1].Position = new Vector2(230.0f, value + RatingSpacing - 5.0f);
                _ratings[2].Position = new Vector2(230.0f, value + RatingSpacing * 2 - 5.0f);
            }
        }

        public string Title
        {
            set
            {
                _details[0].Text = value;
            }
        }

        /// <summary>
        /// Only read by the Position setter, so a change takes effect the next time Position is
        /// assigned.
        /// </summary>
        public float RatingSpacing = 50.0f;

        public event EventHandler Used;

        #endregion

        #region Data

        private xSprite _bgSprite;
        private gxVehicleIconWidget _icon;
        private List<xTextSprite> _details = new List<xTextSprite>();
        private List<gxRatingWidget> _ratings = new List<gxRatingWidget>();

        #endregion

        #region Initialization

        public gxVehicleInfoWidget(int type, xAssetManager assets)
        {
            Type = type;

            _icon = new gxVehicleIconWidget(type, assets);
            // Temporary placement until Position is set; the setter later moves the icon to X 115.
            _icon.Position = new Vector2(40.0f, 0.0f);

            // Create the background.
            _bgSprite = xSprite.CreateFromSpritesheet("ui_garage_bg", "ss_shop", assets);
            _bgSprite.HorizontalAlignment = xHorizontalAlignment.Left;
            _bgSprite.VerticalAlignment = xVerticalAlignment.Bottom;
            _bgSprite.Layer = 0.95f;

            // Create the details.
            _details.Add(new xTextSprite("mainfont_48", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_48", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            // Index 0 is the title, 1 the vehicle name and 2 to 4 the rating labels; the title is
            // top-aligned and dark grey, the labels white.
            for (int i = 0; i < _details.Count; i++)
            {
                _details[i].HorizontalAlignment = xHorizontalAlignment.Left;
                _details[i].VerticalAlignment = i == 0 ? xVerticalAlignment.Top : xVerticalAlignment.Middle;
                _details[i].Color = i >= 2 ? Color.White : new Color(50, 50, 50);
                _details[i].Scale = 0.8f;
                _details[i].Layer = 0.8f;
                _details[i].MaxWidth = 600;
            }
            _details[0].Text = "select a vehicle";
            _details[1].Text = "vehicle name";
            _details[2].Text = "top speed";
            _details[3].Text = "control";
            _details[4].Text = "Strength";
            _details[0].Position = new Vector2(10.0f, 0.0f);
            // The name line is realigned after the loop to sit bottom-left at a fixed point,
            // independent of Position.
            _details[1].HorizontalAlignment = xHorizontalAlignment.Left;
            _details[1].VerticalAlignment = xVerticalAlignment.Bottom;
            _details[1].Position = new Vector2(20.0f, 130);
            _details[1].Text = _icon.Name;

            // Get the vehicle rating data.
            gxVehicleData data = gxProfile.Instance.GetVehicleData(type);

            // Create the ratings.
            _ratings.Add(new gxRatingWidget(_icon.Specs.Speed, assets));
            _ratings.Add(new gxRatingWidget(_icon.Specs.Control, assets));
            _ratings.Add(new gxRatingWidget(_icon.Specs.Strength, assets));
            _ratings[0].Alignment = xHorizontalAlignment.Left;
            _ratings[1].Alignment = xHorizontalAlignment.Left;
            _ratings[2].Alignment = xHorizontalAlignment.Left;
            _ratings[0].NumStarsSupplementary = data.SpeedUpgrade;
            _ratings[1].NumStarsSupplementary = data.ControlUpgrade;
            _ratings[2].NumStarsSupplementary = data.StrengthUpgrade;
        }

        #endregion

        #region Methods

        public void Draw(SpriteBatch sb)
        {
            // Draw details.
            for (int i = 0; i < _details.Count; i++)
                _details[i].Draw(sb);

            // Draw ratings.
            for (int i = 0; i < _ratings.Count; i++)
                _ratings[i].Draw(sb);

            // Drawn last in call order; its layer 0.95 decides how it stacks against the text and
            // ratings.
            _bgSprite.Draw(sb);
        }

        public void SetVehicle(int type, xAssetManager assets)
        {
            Type = type;

            Vector2 oldPosition = _icon.Position;
            // A new icon is built with the two-argument constructor, so it is always at widget
            // scale 1, and the old position is reapplied to place its wheels.
            _icon = new gxVehicleIconWidget(type, assets);
            _icon.Position = oldPosition;

            _details[1].Text = _icon.Name;

            // Get the vehicle rating data.
            gxVehicleData data = gxProfile.Instance.GetVehicleData(_icon.Type);

            // Update the ratings.
            _ratings[0].NumStarsAchieved = _icon.Specs.Speed;
            _ratings[1].NumStarsAchieved = _icon.Specs.Control;
            _ratings[2].NumStarsAchieved = _icon.Specs.Strength;
            _ratings[0].NumStarsSupplementary = data.SpeedUpgrade;
            _ratings[1].NumStarsSupplementary = data.ControlUpgrade;
            _ratings[2].NumStarsSupplementary = data.StrengthUpgrade;
        }

        #endregion
    }
}
