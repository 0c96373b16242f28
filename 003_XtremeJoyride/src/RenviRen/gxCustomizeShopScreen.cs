/*
 * A scrolling shop screen. Load builds a title and a cash text, then a column of purchase widgets
 * placed 300 units apart: three upgrades, three decals for gxCustomizeScreen.VehicleType and one
 * per rim pack. Free-drag gestures move all text and widgets by the same vertical delta within
 * limits. Draw skips widgets far off screen, and Update rewrites the cash text whenever the
 * profile's cash differs from the last value shown. Load has to run before Update or a drag, as
 * both index _data[1] and _items.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Dragonfly;

namespace RenviRen
{
    public class gxCustomizeShopScreen : xScreen
    {
        /// <summary>
        /// Index 0 is the title and index 1 the cash text, the only index updateCashTextSprite
        /// writes.
        /// </summary>
        private List<xTextSprite> _data = new List<xTextSprite>();
        private List<gxPurchaseWidget> _items = new List<gxPurchaseWidget>();

        /// <summary>
        /// Last cash value written into the text, so the string is rebuilt only when the cash
        /// changes.
        /// </summary>
        private int _shownCash;

        public gxCustomizeShopScreen() : base("customizeshop")
        {
            _assetManifest.Add("ss_common", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_objects", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_shop", "SSXML", xAssetType.Spritesheet);

            // Subscribed once for the screen's lifetime, not per Load; the handler ignores
            // gestures unless the screen is Active.
            xCore.TouchInput.FreeDragGestureAvailable += new EventHandler<xGestureEventArgs>(onFreeDragGestureAvailable);
        }

        public override void Update()
        {
            // purchases happen inside the widgets
            if (_shownCash != gxProfile.Instance.Cash)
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

            // A widget is drawn only while its top lies between -280 and BackBufferHeight + 210,
            // both exclusive; with a height of 800, a widget at Y 1000 is drawn and one at 1010 is
            // not.
            int height = xCore.Settings.BackBufferHeight + 210;

            for (int i = 0; i < _items.Count; ++i)
            {
                if (_items[i].Position.Y > -280 && _items[i].Position.Y < height)
                {
                    _items[i].Draw(sb);
                }
            }

            sb.End();
        }

        public override void HandleInput()
        {
            if (xCore.Input.IsButtonTriggered(Buttons.Back))
            {
                xCore.Screens.Goto("customize");

                if (!xCore.Settings.IsMuted)
                {
                    gxSoundManager.Instance.PlayButton();
                }
            }
        }

        private void onFreeDragGestureAvailable(object sender, xGestureEventArgs e)
        {
            if (State == xScreenState.Active)
            {
                float dy = e.Gesture.Delta.Y;
                // Scrolling up stops once the last widget's top is above lastBottom, and scrolling
                // down stops once the first widget is below 120, its starting Y. The test runs
                // before the move, so one drag step can pass either limit by up to its delta.
                float lastBottom = xCore.Settings.BackBufferHeight - 320;

                if (dy < 0f && _items[_items.Count - 1].Position.Y < lastBottom ||
                    dy > 0f && _items[0].Position.Y > 120)
                {
                    return;
                }

                for (int i = 0; i < _data.Count; ++i)
                {
                    // The text moves with the widgets, so the title and cash scroll away together.
                    _data[i].Position.Y += dy;
                }

                for (int i = 0; i < _items.Count; ++i)
                {
                    _items[i].Position = new Vector2(_items[i].Position.X, _items[i].Position.Y + dy);
                }
            }
        }

        public override void Load()
        {
            // load the shared assets/spritesheets
            _assetManifest.Load(_sharedAssetManager);

            #region UI
            _data.Add(new xTextSprite("mainfont_48", gxAssets.Common));
            _data[0].HorizontalAlignment = xHorizontalAlignment.Left;
            _data[0].VerticalAlignment = xVerticalAlignment.Top;
            _data[0].Color = Color.Black;
            _data[0].Layer = 0.5f;
            _data[0].Scale = 0.8f;
            _data[0].Text = "Customize Shop";
            _data[0].Position = new Vector2(20, 20);

            // cash
            _data.Add(new xTextSprite("mainfont_48", gxAssets.Common));
            _data[1].HorizontalAlignment = xHorizontalAlignment.Right;
            _data[1].VerticalAlignment = xVerticalAlignment.Top;
            _data[1].Color = Color.DarkGreen;
            _data[1].Layer = 0.5f;
            _data[1].Scale = 0.7f;
            _data[1].Position = new Vector2(xCore.Settings.BackBufferWidth - 20, 20);
            #endregion

            #region Purchase Widgets
            // 0 speed, 1 nitro, 2 strength
            for (int i = 0; i < 3; ++i)
            {
                _items.Add(new gxUpgradePurchaseWidget(i, this));
            }

            // decals of the vehicle being customized
            for (int i = 0; i < 3; ++i)
            {
                _items.Add(new gxDecalPurchaseWidget(gxCustomizeScreen.VehicleType, i, this));
            }

            // rim packs, for every vehicle
            for (int i = 0; i < gxRimSelectWidget.NumRimPacks; ++i)
            {
                _items.Add(new gxRimPurchaseWidget(i, this));
            }

            // Centres a 760-wide column: a width of 1280 gives (1280 - 760) / 2 = 260.
            float startLeft = (xCore.Settings.BackBufferWidth - 760) / 2;

            for (int i = 0; i < _items.Count; ++i)
            {
                // Widget i's top is at 120 + 300 i, so the fourth widget, the first decal, starts
                // at 1020.
                _items[i].Position = new Vector2(startLeft, 120 + i * 300);
            }
            #endregion

            // Sets _shownCash and the cash text before the first Update.
            updateCashTextSprite();
        }

        public override void Unload()
        {
            base.Unload();

            _data.Clear();
            _items.Clear();
        }

        public override void PreviewActivate()
        {
            var background = xCore.Screens.BackgroundScreen as gxBackgroundScreen;

            if (background.Shade.IsFadedIn == true)
            {
                background.Shade.FadeOut();
            }

            base.PreviewActivate();
        }

        private void updateCashTextSprite()
        {
            _shownCash = gxProfile.Instance.Cash;

            // The format "$#,###" prints zero as "$" alone, because # shows no digit for a zero
            // value, hence the separate case; 1234 gives "$1,234" with the culture's group
            // separator.
            if (_shownCash == 0)
            {
                _data[1].Text = "$0";
            }
            else
            {
                _data[1].Text = _shownCash.ToString("$#,###", xCore.Culture);
            }
        }
    }
}
