/*
 * Shows one selectable decal tile: a background, a preview of the vehicle wearing that decal in
 * the profile's colours, a selection frame, a lock overlay and a tap button over the tile.
 * Construction builds and tints the sprites, decides whether the decal is unlocked and preselects
 * the tile that matches the vehicle's current decal. Position must be set afterwards to place the
 * sprites and the hit area. A tap on an unlocked tile raises Selected and then marks the tile
 * selected.
 */
using System;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RenviRen
{
    public class gxDecalSelectWidget
    {
        #region Static Fields

        public const int NumDecals = 4;

        #endregion
        #region EventHandler: Selected

        /// <summary>
        /// Raised only for unlocked tiles and before the tile selects itself, so handlers still see
        /// the IsSelected value from before the tap.
        /// </summary>
        public event EventHandler<gxDecalSelectedEventArgs> Selected;

        #endregion
        #region Member Fields

        public int VehicleType, DecalType;
        public bool IsLockSpriteEnabled = true;

        /// <summary>
        /// Tap button whose hit rectangle follows the background sprite; it gets a hit rectangle
        /// only when Position is set.
        /// </summary>
        xTouchButton _button;

        protected xSprite _bgSprite, _frameSprite, _chassisSprite, _decalSprite, _lockedSprite;
        protected xSprite[] _wheelSprites = new xSprite[4];
        protected float _spriteScale;

        #endregion
        #region Properties

        public virtual Vector2 Position
        {
            get { return _bgSprite.Position; }
            // Every sprite is centred on value. Wheel offsets are read as left X, right X and
            // shared Y, scaled by _spriteScale, the same layout the purchase widget uses.
            set
            {
                _bgSprite.Position = value;
                _chassisSprite.Position = value;
                _decalSprite.Position = value;
                _lockedSprite.Position = value;
                _frameSprite.Position = value;

                float[] wheelOffsets = gxVehicleIconWidget.GetWheelIconOffsets(VehicleType);
                float s = _spriteScale;

                _wheelSprites[0].Position = value + new Vector2(-wheelOffsets[0] * s, wheelOffsets[2] * s);
                _wheelSprites[1].Position = value + new Vector2(wheelOffsets[1] * s, wheelOffsets[2] * s);
                _wheelSprites[2].Position = _wheelSprites[0].Position;
                _wheelSprites[3].Position = _wheelSprites[1].Position;

                // The background is centre-aligned, so the hit rectangle is its source size
                // centred on the position. A 100 by 80 tile at (200, 150) gets (150, 110, 100,
                // 80), and fractional corners are truncated toward zero.
                int width = _bgSprite.SourceRectangle.Width, height = _bgSprite.SourceRectangle.Height;
                _button.SetHitRect((int)(_bgSprite.Position.X - (width * 0.5f)), (int)(_bgSprite.Position.Y - (height * 0.5f)), width, height);
            }
        }

        public Color ChassisColor { get { return _chassisSprite.Color; } set { _chassisSprite.Color = value; } }
        /// <summary>
        /// Ignored while this tile's DecalType is negative, so a no-decal tile stays transparent.
        /// </summary>
        public Color DecalColor { get { return _decalSprite.Color; } set { if (DecalType > -1) _decalSprite.Color = value; } }
        public Color WheelBaseColor { get { return _wheelSprites[2].Color; } set { _wheelSprites[2].Color = value; _wheelSprites[3].Color = value; } }
        public Color WheelRimColor { get { return _wheelSprites[0].Color; } set { _wheelSprites[0].Color = value; _wheelSprites[1].Color = value; } }

        public xTouchButton Button { get { return _button; } }
        /// <summary>
        /// Slot number set by the owner and passed back in the event args; the constructor leaves
        /// it at 0.
        /// </summary>
        public int Index { get; set; }
        public bool IsSelected { get; set; }
        public bool IsUnlocked { get; set; }

        #endregion
        #region Initialization

        public gxDecalSelectWidget(int vehicleType, int decalType, xAssetManager assets, xScreen parent)
        {
            _bgSprite = xSprite.CreateFromSpritesheet("shop_decal_0", "ss_shop", assets);
            _bgSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _bgSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _bgSprite.Layer = 0.9f;

            _button = new xTouchButton(parent); _button.ConvertToTap(); _button.Released += onButtonReleased;

            gxVehicleData vehicleData = gxProfile.Instance.GetVehicleData(vehicleType); gxWheelRimData wheelRimData = vehicleData.WheelRimData;
            string vehicleSpriteName = gxVehicleIconWidget.GetVehicleSprite(vehicleType), decalSpriteName = gxVehicleIconWidget.GetDecalSprite(vehicleType, decalType), rimSpriteName = "rim_pack_" + wheelRimData.PackType + "_" + wheelRimData.RimType;

            _chassisSprite = xSprite.CreateFromSpritesheet(vehicleSpriteName, "ss_objects", assets);
            _chassisSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _chassisSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _chassisSprite.Layer = 0.8f;
            _chassisSprite.Color = vehicleData.ChassisColor;

            _decalSprite = xSprite.CreateFromSpritesheet(decalSpriteName, "ss_objects", assets);
            _decalSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _decalSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _decalSprite.Layer = 0.7f;
            _decalSprite.Color = decalType <= -1 ? Color.Transparent : vehicleData.RealDecalColor;

            _spriteScale = 130 / (float)_chassisSprite.SourceRectangle.Width;

            _chassisSprite.Scale = _spriteScale;
            _decalSprite.Scale = _spriteScale;

            xSpritesheet spritesheet = assets.GetSpritesheet("ss_objects");
            string wheelSpriteName = "obj_wheel_" + gxVehicleIconWidget.GetFileNameSuffix(vehicleType);
            Rectangle wheelRect = spritesheet.SourceRects[wheelSpriteName];
            float wheelScale = wheelRect.Width / 32f;

            for (int i = 0; i < 4; i++)
            {
                if (i < 2) _wheelSprites[i] = xSprite.CreateFromSpritesheet(rimSpriteName, "ss_objects", assets);
                else _wheelSprites[i] = xSprite.CreateFromSpritesheet("obj_wheel_base", "ss_objects", assets);

                _wheelSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _wheelSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _wheelSprites[i].Layer = i >= 2 ? 0.4f : 0.5f;
                _wheelSprites[i].Scale = wheelScale * _spriteScale;
                _wheelSprites[i].Color = i >= 2 ? vehicleData.WheelBaseColor : vehicleData.WheelRimColor;
            }

            _lockedSprite = xSprite.CreateFromSpritesheet("shop_decal_locked", "ss_shop", assets);
            _lockedSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _lockedSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _lockedSprite.Layer = 0.35f;

            _frameSprite = xSprite.CreateFromSpritesheet("shop_decal_1", "ss_shop", assets);
            _frameSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _frameSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _frameSprite.Layer = 0.5f;

            // The fields are stored only after the sprites are built from the parameters. Select
            // below, Position and Refresh read these fields.
            VehicleType = vehicleType; DecalType = decalType;

            // The -1 test comes first, so the short-circuit never indexes IsDecalUnlocked with -1,
            // and the no-decal tile counts as unlocked.
            IsUnlocked = decalType == -1 || vehicleData.IsDecalUnlocked[decalType];
            // Preselects the tile for the vehicle's current decal; Select does nothing if that
            // decal is locked.
            if (vehicleData.DecalType == DecalType) Select();
        }

        #endregion
        #region Drawing

        public void Draw(SpriteBatch sb)
        {
            _bgSprite.Draw(sb); _chassisSprite.Draw(sb); _decalSprite.Draw(sb);
            _wheelSprites[0].Draw(sb); _wheelSprites[1].Draw(sb); _wheelSprites[2].Draw(sb); _wheelSprites[3].Draw(sb);
            if (IsSelected) _frameSprite.Draw(sb);
            if (!IsUnlocked && IsLockSpriteEnabled) _lockedSprite.Draw(sb);
        }

        #endregion
        #region Implementation

        private void onButtonReleased(object sender, EventArgs e)
        {
            // Locked tiles swallow taps: no event is raised and the selection is unchanged.
            if (!IsUnlocked) return;

            if (Selected != null) Selected(this, new gxDecalSelectedEventArgs(Index, DecalType));
            Select();
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Re-reads tint and unlock state from the profile, for example after a colour edit or a
        /// purchase, and leaves IsSelected as it is.
        /// </summary>
        public void Refresh()
        {
            gxVehicleData vehicleData = gxProfile.Instance.GetVehicleData(VehicleType);

            _chassisSprite.Color = vehicleData.ChassisColor;
            _decalSprite.Color = DecalType <= -1 ? Color.Transparent : vehicleData.RealDecalColor;
            _wheelSprites[0].Color = vehicleData.WheelRimColor;
            _wheelSprites[1].Color = vehicleData.WheelRimColor;
            _wheelSprites[2].Color = vehicleData.WheelBaseColor;
            _wheelSprites[3].Color = vehicleData.WheelBaseColor;

            IsUnlocked = DecalType == -1 || vehicleData.IsDecalUnlocked[DecalType];
        }

        /// <summary>
        /// Only ever sets IsSelected to true; clearing it has to go through the IsSelected setter.
        /// </summary>
        public void Select() { if (IsUnlocked) IsSelected = true; }

        #endregion
    }

    /// <summary>
    /// Event args object for when a decal is selected.
    /// </summary>
    public class gxDecalSelectedEventArgs : EventArgs
    {
        /// <summary>
        /// Index is the tile's slot and Type its decal type, copied from the widget when it raises
        /// Selected.
        /// </summary>
        public int Index, Type;

        public gxDecalSelectedEventArgs(int index, int type)
        {
            Index = index; Type = type;
        }
    }
}
