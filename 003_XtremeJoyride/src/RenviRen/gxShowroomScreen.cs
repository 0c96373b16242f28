/*
 * Shows every vehicle type as a purchase widget in a vertically scrolling list sorted by price,
 * with a title and the player's cash above it. Load builds and stacks the widgets 300 units apart.
 * Each time the screen is shown, PreviewActivate refreshes each widget's owned state and the cash
 * label, then restores the last scroll offset. Free-drag gestures move the widgets and header text
 * together, and the first widget's Y is kept in _lastPosition so the list reopens where it was
 * left. Update polls the profile's cash so purchases made inside the widgets reach the header.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Dragonfly;
using Android.Content;
using Android.Net;

namespace RenviRen
{
    public class gxShowroomScreen : xScreen
    {
        private xCamera2D _camera;
        private List<xSpriteTouchButton> _buttons = new List<xSpriteTouchButton>();
        /// <summary>
        /// _data[0] is the title and _data[1] the cash label; both scroll with the widgets.
        /// </summary>
        private List<xTextSprite> _data = new List<xTextSprite>();

        /// <summary>
        /// Y of the first widget as last left by dragging; it starts at 120, the top margin Load
        /// uses, so the first activation scrolls by zero.
        /// </summary>
        private float _lastPosition = 120;
        /// <summary>
        /// Cash value currently rendered, compared each frame with the profile so the label is
        /// rebuilt only when cash changes.
        /// </summary>
        private int _shownCash;

        private List<gxVehiclePurchaseWidget> _vehicles = new List<gxVehiclePurchaseWidget>();

        public gxShowroomScreen() : base("showroom")
        {
            int width = xCore.Settings.BackBufferWidth;
            int height = xCore.Settings.BackBufferHeight;

            _camera = new xCamera2D();
            _camera.IsPositionRoundingEnabled = true;
            _camera.LinearSpeed = 0.5f;
            _camera.Viewport = new Vector2(width, height);
            _camera.Position = new Vector2(width*0.5f, height*0.5f);

            _assetManifest.Add("ss_common", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_objects", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_shop", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_other", "SSXML", xAssetType.Spritesheet);

            xCore.TouchInput.FreeDragGestureAvailable += new EventHandler<xGestureEventArgs>(onFreeDragGestureAvailable);
        }

        public override void Update()
        {
            _camera.Update();            

            // purchases happen inside the widgets
            if (_data.Count > 1 && _shownCash != gxProfile.Instance.Cash)
            {
                updateCashTextSprite();
            }
        }

        public override void Draw(SpriteBatch sb)
        {
            sb.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, xCore.Resolution.ScaleMatrix);

            for (int i = 0; i < _data.Count; ++i)
            {
                _data[i].Draw(sb);
            }

            // Widgets are drawn only when their top Y lies between -280 and 210 past the bottom of
            // the back buffer, skipping ones scrolled well off screen.
            int height = xCore.Settings.BackBufferHeight + 210;

            for (int i = 0, count = _vehicles.Count; i < count; ++i)
            {
                if (_vehicles[i].Position.Y > -280 && _vehicles[i].Position.Y < height)
                {
                    _vehicles[i].Draw(sb);
                }
            }

            for (int i = 0; i < _buttons.Count; ++i)
            {
                _buttons[i].Draw(sb);
            }

            sb.End();
        }

        public override void HandleInput()
        {
            if (xCore.Input.IsButtonTriggered(Buttons.Back))
            {
                xCore.Screens.Goto("main");

                if (!xCore.Settings.IsMuted)
                {
                    gxSoundManager.Instance.PlayButton();
                }
            }
        }

        protected override void onBackButtonReleased(Object sender, EventArgs e)
        {
            xCore.Screens.Goto("main");
        }

        private void onFreeDragGestureAvailable(object sender, xGestureEventArgs e)
        {
            if (this.State == xScreenState.Active)
            {
                // Drag distance is multiplied by 1.25, so the list moves a bit faster than the
                // finger.
                float dy = e.Gesture.Delta.Y*1.25f;
                // Upward drag stops once the last widget's top is above 320 from the bottom;
                // downward drag stops once the first widget's top is below 120. Both checks happen
                // before moving, so one step can overshoot.
                float lastBottom = xCore.Settings.BackBufferHeight - 320;

                if (dy < 0f)
                {
                    if (_vehicles[_vehicles.Count - 1].Position.Y < lastBottom)
                    {
                        return;
                    }
                }
                else if (dy > 0f)
                {
                    if (_vehicles[0].Position.Y > 120)
                    {
                        return;
                    }
                }

                for (int i = 0; i < _data.Count; ++i)
                {
                    _data[i].Position.Y += dy;
                }

                for (int i = 0; i < _vehicles.Count; ++i)
                {
                    _vehicles[i].Position = new Vector2(_vehicles[i].Position.X, _vehicles[i].Position.Y + dy);
                }

                // Saved so scrollToLast can restore this offset on the next activation.
                _lastPosition = _vehicles[0].Position.Y;
            }
        }

        public override void Load()
        {
            // load the shared assets/spritesheets
            _assetManifest.Load(_sharedAssetManager);

            #region UI
            _data.Add(new xTextSprite("mainfont_64", gxAssets.Common));
            _data[0].HorizontalAlignment = xHorizontalAlignment.Left;
            _data[0].VerticalAlignment = xVerticalAlignment.Bottom;
            _data[0].Color = Color.Black;
            _data[0].Layer = 0.5f;
            _data[0].Text = "Showroom";
            _data[0].Position = new Vector2(20, 20);

            // cash
            _data.Add(new xTextSprite("mainfont_48", gxAssets.Common));
            _data[1].HorizontalAlignment = xHorizontalAlignment.Right;
            _data[1].VerticalAlignment = xVerticalAlignment.Bottom;
            _data[1].Color = Color.DarkGreen;
            _data[1].Layer = 0.5f;
            _data[1].Scale = 0.7f;
            _data[1].Text = "$0";
            _data[1].Position = new Vector2(xCore.Settings.BackBufferWidth - 20, 20);
            #endregion

            // Only a trial flag is re-read, so a full version is never set back to trial here.
            if (xCore.IsTrialMode)
            {
                // check if the user has upgraded
                xCore.IsTrialMode = Guide.IsTrialMode;
            }

            #region Vehicle Data/Purchase Widgets
            // vehicle data
            for (int i = 0; i < gxVehicle.NumVehicleTypes; ++i)
            {
                // Vehicles not unlocked for trial start out locked in their widget.
                bool initiallyLocked = !gxVehicleIconWidget.GetIsUnlockedForTrial(i);
                _vehicles.Add(new gxVehiclePurchaseWidget(i, this, initiallyLocked));
            }

            // sort the widgets by price, ascending order
            _vehicles.Sort(gxVehicle.CompareByPrice);

            // stack widgets on top of each other
            float width = xCore.Settings.BackBufferWidth;
            // Centres a 760-wide column; on an 800-wide back buffer startLeft is 20.
            float startLeft = (width - 760) / 2;

            // After sorting, list order is price order, so the third-cheapest widget sits at 120 +
            // 2 * 300 = 720.
            for (int i = 0; i < gxVehicle.NumVehicleTypes; ++i)
            {
                // 120 = vertical margin between top of screen and top of widget
                // 300 = vertical spacing between each widget
                _vehicles[i].Position = new Vector2(startLeft, 120 + i * 300);
            }
            #endregion
        }

        public override void Unload()
        {
            base.Unload();

            // Load appends to these lists, so clearing them keeps a reload from duplicating
            // widgets.
            _data.Clear();
            _buttons.Clear();
            _vehicles.Clear();
        }

        public override void PreviewActivate()
        {
            var background = xCore.Screens.BackgroundScreen as gxBackgroundScreen;

            // The shade is faded out only when it is currently faded in.
            if (background.Shade.IsFadedIn == true)
            {
                background.Shade.FadeOut();
            }

            for (int i = 0; i < gxVehicle.NumVehicleTypes; ++i)
            {
                // Type comes from the widget because the list was reordered by price, so index i
                // isn't the vehicle type.
                int type = _vehicles[i].Type;

                _vehicles[i].Refresh();

                if (gxProfile.Instance.IsVehicleOwned(type))
                {
                    // Each widget is refreshed first, then owned vehicles switch to their
                    // purchased state.
                    _vehicles[i].SetToPurchased(_sharedAssetManager);
                }
            }

            // refresh the current cash value
            updateCashTextSprite();

            // keep the widgets shifted at a postion the user is familiar with
            scrollToLast();

            base.PreviewActivate();
        }

        private void updateCashTextSprite()
        {
            _shownCash = gxProfile.Instance.Cash;
            // Zero is special-cased because the custom format "$#,###" prints no digits for 0 and
            // would give just "$"; 12500 becomes "$12,500" with the group separator from
            // xCore.Culture.
            if (gxProfile.Instance.Cash == 0)
            {
                _data[1].Text = "$0";
            }
            else
            {
                _data[1].Text = gxProfile.Instance.Cash.ToString("$#,###", xCore.Culture);
            }
        }

        private void scrollToLast()
        {
            // Shift that puts the first widget back at _lastPosition; after a reload the widgets
            // sit at 120, so a saved -480 gives dy = -600, which is applied to the header text
            // too.
            float dy = _lastPosition - _vehicles[0].Position.Y;

            for (int i = 0; i < _data.Count; ++i)
            {
                _data[i].Position.Y += dy;
            }

            for (int i = 0; i < _vehicles.Count; ++i)
            {
                _vehicles[i].Position = new Vector2(_vehicles[i].Position.X, _vehicles[i].Position.Y + dy);
            }
        }
    }
}
