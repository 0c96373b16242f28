/*
 * Lets the player recolor one owned vehicle's body, decal, rims and tires, and pick its decal and
 * rim style; each change is written into the profile as it happens. Load builds every widget.
 * refreshLayout places the right-hand column using the scroll offset, which vertical free drags
 * move. refreshPart highlights the current part button and loads that part's color into the
 * slider. The slider's ColorChanged event and the decal and rim widgets' Selected events update
 * the preview, the other widgets and the vehicle data. VehicleType must be set before Load,
 * because the preview, the decal widgets and every color read use it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Dragonfly;

namespace RenviRen
{
    public class gxCustomizeScreen : xScreen
    {
        // the owned vehicle being customized, set by the showroom
        public static int VehicleType;

        /// <summary>
        /// Part numbers follow the order of _partNames, so a part button's index in _partButtons is
        /// its part.
        /// </summary>
        private const int _partChassis = 0;
        private const int _partDecal = 1;
        private const int _partRim = 2;
        private const int _partWheelBase = 3;

        private string[] _partNames = new string[] { "Body", "Decal", "Rims", "Tires" };

        private List<xTextSprite> _data = new List<xTextSprite>();
        private List<xTextTouchButton> _partButtons = new List<xTextTouchButton>();
        private xTextTouchButton _shopButton;

        private gxVehicleIconWidget _preview;
        private gxColorSliderWidget _colorSlider;
        private List<gxDecalSelectWidget> _decals = new List<gxDecalSelectWidget>();
        private List<gxRimSelectWidget> _rims = new List<gxRimSelectWidget>();

        /// <summary>
        /// The part the color slider edits; the switches treat any value past _partRim as tires.
        /// </summary>
        private int _part;
        /// <summary>
        /// _scrollY is the column's offset, from _minScrollY (scrolled fully up) to 0 (at the top);
        /// Load sets both.
        /// </summary>
        private float _scrollY;
        private float _minScrollY;

        public gxCustomizeScreen() : base("customize")
        {
            _assetManifest.Add("ss_common", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_objects", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_shop", "SSXML", xAssetType.Spritesheet);

            // The handler is added once for each screen object, not on each Load. It ignores drags
            // unless the screen is Active.
            xCore.TouchInput.FreeDragGestureAvailable += new EventHandler<xGestureEventArgs>(onFreeDragGestureAvailable);
        }

        public override void Update()
        {
        }

        public override void Draw(SpriteBatch sb)
        {
            // Layers are sorted back to front, and ScaleMatrix scales the whole screen from the
            // virtual resolution to the device.
            sb.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, xCore.Resolution.ScaleMatrix);

            for (int i = 0; i < _data.Count; ++i)
            {
                _data[i].Draw(sb);
            }

            for (int i = 0; i < _partButtons.Count; ++i)
            {
                _partButtons[i].Draw(sb);
            }

            _shopButton.Draw(sb);
            _preview.Draw(sb);
            _colorSlider.Draw(sb);

            for (int i = 0; i < _decals.Count; ++i)
            {
                _decals[i].Draw(sb);
            }

            for (int i = 0; i < _rims.Count; ++i)
            {
                _rims[i].Draw(sb);
            }

            sb.End();
        }

        public override void HandleInput()
        {
            // Back returns to the showroom and plays the button sound unless sound is muted.
            if (xCore.Input.IsButtonTriggered(Buttons.Back))
            {
                xCore.Screens.Goto("showroom");

                if (!xCore.Settings.IsMuted)
                {
                    gxSoundManager.Instance.PlayButton();
                }
            }
        }

        private void onFreeDragGestureAvailable(object sender, xGestureEventArgs e)
        {
            // Only drags that are mostly vertical scroll the column. Example: with _minScrollY at
            // -270, a delta of -50 from -240 clamps to -270, and a delta of +40 from -10 stops at
            // 0.
            if (State == xScreenState.Active && Math.Abs(e.Gesture.Delta.Y) > Math.Abs(e.Gesture.Delta.X))
            {
                _scrollY = MathHelper.Clamp(_scrollY + e.Gesture.Delta.Y, _minScrollY, 0f);
                refreshLayout();
            }
        }

        #region Button Event Handlers
        private void onPartButtonReleased(object sender, EventArgs e)
        {
            // The sender's index in _partButtons is the part number, because the buttons are made
            // in _partNames order.
            _part = _partButtons.IndexOf((xTextTouchButton)sender);
            refreshPart();
        }

        private void onShopButtonReleased(object sender, EventArgs e)
        {
            xCore.Screens.Goto("customizeshop");
        }

        private void onColorChanged(object sender, EventArgs e)
        {
            Color color = _colorSlider.Color;
            gxVehicleData data = gxProfile.Instance.GetVehicleData(VehicleType);

            // Each case sends the color to the preview and to every widget that draws that part.
            // The body goes through SetVehicleColor and returns early, before the SaveProfile
            // below. The other parts are written onto the vehicle data directly and saved after
            // the switch.
            switch (_part)
            {
                case _partChassis:
                    _preview.ChassisColor = color;
                    for (int i = 0; i < _decals.Count; ++i)
                    {
                        _decals[i].ChassisColor = color;
                    }
                    gxProfile.Instance.SetVehicleColor(VehicleType, color);
                    return;

                case _partDecal:
                    data.DecalColor = color;
                    // The preview only takes the decal color while a decal is fitted (type -1 is
                    // the bare car). The color is stored in the vehicle data either way.
                    if (data.DecalType > -1)
                    {
                        _preview.DecalColor = color;
                    }
                    for (int i = 0; i < _decals.Count; ++i)
                    {
                        _decals[i].DecalColor = color;
                    }
                    break;

                case _partRim:
                    data.WheelRimColor = color;
                    _preview.WheelRimColor = color;
                    for (int i = 0; i < _decals.Count; ++i)
                    {
                        _decals[i].WheelRimColor = color;
                    }
                    for (int i = 0; i < _rims.Count; ++i)
                    {
                        _rims[i].WheelRimColor = color;
                    }
                    break;

                // The default case is the tires part, _partWheelBase.
                default:
                    data.WheelBaseColor = color;
                    _preview.WheelBaseColor = color;
                    for (int i = 0; i < _decals.Count; ++i)
                    {
                        _decals[i].WheelBaseColor = color;
                    }
                    for (int i = 0; i < _rims.Count; ++i)
                    {
                        _rims[i].WheelBaseColor = color;
                    }
                    break;
            }

            gxProfile.Instance.SaveProfile();
        }

        private void onDecalSelected(object sender, gxDecalSelectedEventArgs e)
        {
            // the widget selects itself after this event
            for (int i = 0; i < _decals.Count; ++i)
            {
                _decals[i].IsSelected = false;
            }

            // Stores and saves the chosen decal type, then reloads the preview's decal from the
            // shared assets.
            gxProfile.Instance.GetVehicleData(VehicleType).DecalType = e.Type;
            gxProfile.Instance.SaveProfile();

            _preview.SetDecal(e.Type, _sharedAssetManager);
        }

        private void onRimSelected(object sender, gxRimSelectedEventArgs e)
        {
            // the widget selects itself after this event
            for (int i = 0; i < _rims.Count; ++i)
            {
                _rims[i].IsSelected = false;
            }

            // A rim is identified by its pack and its type. The preview gets the new rim in the
            // rim color already saved.
            gxVehicleData data = gxProfile.Instance.GetVehicleData(VehicleType);
            data.WheelRimData.PackType = e.PackType;
            data.WheelRimData.RimType = e.RimType;
            gxProfile.Instance.SaveProfile();

            _preview.SetWheelRimType(e.PackType, e.RimType, data.WheelRimColor, _sharedAssetManager);
        }
        #endregion

        public override void Load()
        {
            // load the shared assets/spritesheets
            _assetManifest.Load(_sharedAssetManager);

            // Layout uses back-buffer pixels; the height places the shop button and sets the
            // scroll range.
            int height = xCore.Settings.BackBufferHeight;

            #region UI
            _data.Add(new xTextSprite("mainfont_48", gxAssets.Common));
            _data[0].HorizontalAlignment = xHorizontalAlignment.Left;
            _data[0].VerticalAlignment = xVerticalAlignment.Top;
            _data[0].Color = Color.Black;
            _data[0].Layer = 0.5f;
            _data[0].Scale = 0.8f;
            _data[0].Text = "Customize";
            _data[0].Position = new Vector2(20, 20);

            // section titles of the scrolling column
            _data.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            _data.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            _data[1].Text = "Decals";
            _data[2].Text = "Rims";

            // Index 0 is the fixed title; entries from 1 on are the scrolling section titles.
            for (int i = 1; i < _data.Count; ++i)
            {
                _data[i].HorizontalAlignment = xHorizontalAlignment.Left;
                _data[i].VerticalAlignment = xVerticalAlignment.Top;
                _data[i].Color = Color.Black;
                _data[i].Layer = 0.5f;
            }

            for (int i = 0; i < _partNames.Length; ++i)
            {
                _partButtons.Add(new xTextTouchButton("mainfont_24", gxAssets.Common, this));
                _partButtons[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _partButtons[i].VerticalAlignment = xVerticalAlignment.Middle;
                _partButtons[i].Text = _partNames[i];
                _partButtons[i].Released += new EventHandler(onPartButtonReleased);
            }

            _shopButton = new xTextTouchButton("mainfont_48", gxAssets.Common, this);
            _shopButton.HorizontalAlignment = xHorizontalAlignment.Center;
            _shopButton.VerticalAlignment = xVerticalAlignment.Middle;
            _shopButton.Enable(Color.DarkGreen);
            _shopButton.Text = "Shop";
            _shopButton.Position = new Vector2(150, height - 80);
            _shopButton.Released += new EventHandler(onShopButtonReleased);
            #endregion

            #region Preview and Choices
            _preview = new gxVehicleIconWidget(VehicleType, _sharedAssetManager);
            _preview.Position = new Vector2(150, 200);

            _colorSlider = new gxColorSliderWidget(this);
            _colorSlider.ColorChanged += new EventHandler(onColorChanged);

            // decal -1 is the bare car
            for (int i = 0; i < gxDecalSelectWidget.NumDecals; ++i)
            {
                // Widget i shows decal type i - 1, and Index holds its place in _decals.
                _decals.Add(new gxDecalSelectWidget(VehicleType, i - 1, _sharedAssetManager, this));
                _decals[i].Index = i;
                _decals[i].Selected += new EventHandler<gxDecalSelectedEventArgs>(onDecalSelected);
            }

            // Each pack offers four rims, which gives NumRimPacks x 4 widgets; Index is the
            // running position in _rims.
            for (int pack = 0; pack < gxRimSelectWidget.NumRimPacks; ++pack)
            {
                for (int rim = 0; rim < 4; ++rim)
                {
                    gxRimSelectWidget widget = new gxRimSelectWidget(pack, rim, this);
                    widget.Index = _rims.Count;
                    widget.Selected += new EventHandler<gxRimSelectedEventArgs>(onRimSelected);
                    _rims.Add(widget);
                }
            }
            #endregion

            // Every Load starts on the body part with the column scrolled to the top.
            _part = _partChassis;
            _scrollY = 0f;
            // The column ends at 740 + 125 per rim pack, and the scroll floor lifts that end onto
            // the screen. Example: a 720-high buffer with two packs gives 720 - 990 = -270. A
            // column that already fits gives 0, so it cannot scroll.
            _minScrollY = Math.Min(0f, height - (740 + gxRimSelectWidget.NumRimPacks * 125));

            refreshLayout();
            refreshPart();
        }

        public override void Unload()
        {
            // The widget lists are emptied so the next Load does not add a second set on top of
            // them.
            base.Unload();

            _data.Clear();
            _partButtons.Clear();
            _decals.Clear();
            _rims.Clear();
        }

        public override void PreviewActivate()
        {
            // Before the base activation, the background's shade is faded out if it is faded in.
            var background = xCore.Screens.BackgroundScreen as gxBackgroundScreen;

            if (background.Shade.IsFadedIn == true)
            {
                background.Shade.FadeOut();
            }

            base.PreviewActivate();
        }

        private void refreshPart()
        {
            gxVehicleData data = gxProfile.Instance.GetVehicleData(VehicleType);

            for (int i = 0; i < _partButtons.Count; ++i)
            {
                // The current part's button is dark and opaque; the others are light grey with
                // alpha 150.
                _partButtons[i].Enable(i == _part ? new Color(50, 50, 50, 255) : new Color(150, 150, 150, 150));
            }

            // Loads the slider with the stored color of the current part. The decal uses
            // RealDecalColor rather than DecalColor.
            switch (_part)
            {
                case _partChassis: _colorSlider.Color = data.ChassisColor; break;
                case _partDecal: _colorSlider.Color = data.RealDecalColor; break;
                case _partRim: _colorSlider.Color = data.WheelRimColor; break;
                default: _colorSlider.Color = data.WheelBaseColor; break;
            }
        }

        // the right column (color, decals, rims) scrolls; the title, preview and shop button stay
        private void refreshLayout()
        {
            // The column starts 530 pixels left of the right edge, and every item adds the scroll
            // offset to its y.
            float left = xCore.Settings.BackBufferWidth - 530;
            float y = _scrollY;

            _colorSlider.Position = new Vector2(left, 150 + y);

            // the part the slider colors is chosen on the slider's panel
            for (int i = 0; i < _partButtons.Count; ++i)
            {
                // Part buttons sit 125 apart above the slider; for example, button 2 is at left +
                // 315.
                _partButtons[i].Position = new Vector2(left + 65 + i * 125, 110 + y);
            }

            _data[1].Position = new Vector2(left, 290 + y);

            for (int i = 0; i < _decals.Count; ++i)
            {
                // Decals fill two columns 260 apart and rows 150 apart. Widget 3 lands in column
                // 1, row 1, at (left + 390, 550 + y).
                _decals[i].Position = new Vector2(left + 130 + (i % 2) * 260, 400 + (i / 2) * 150 + y);
            }

            _data[2].Position = new Vector2(left, 640 + y);

            for (int i = 0; i < _rims.Count; ++i)
            {
                // Rims are placed by their own RimType and PackType, with one row per pack. Rim 2
                // of pack 1 sits at (left + 310, 865 + y).
                _rims[i].Position = new Vector2(left + 60 + _rims[i].RimType * 125, 740 + _rims[i].PackType * 125 + y);
            }
        }
    }
}
