/*
 * Shows one decal offer in the shop: four text lines (title, description, price, unlock hint) next
 * to a preview of the vehicle, built from chassis, decal and four wheel sprites tinted with the
 * profile's stored colours. The constructor builds and tints every sprite from the profile's
 * vehicle data, and starts the widget in the purchased state if that decal is already unlocked.
 * The Position setter must be assigned afterwards to lay out the sprites around the widget origin.
 * A button release charges the profile's cash and records the purchase, and Refresh re-reads the
 * colours when they change elsewhere.
 */
using System;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RenviRen
{
    /// <summary>
    /// A purchase widget for purchasing decals.
    /// </summary>
    public class gxDecalPurchaseWidget : gxPurchaseWidget
    {
        #region Static Fields

        /// <summary>
        /// The three static tables are indexed by decal type, so the constructor and the purchase
        /// handler need a decal type of 0, 1 or 2; any other value, including -1, throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static string[] _titles = { "Racing decal", "Flame decal", "Two-tone decal" };

        private static string[] _descriptions =
        {
            "Show off your ride with customizable decals",
            "Show off your ride with customizable decals",
            "Show off your ride with customizable decals"
        };

        /// <summary>
        /// Prices are compared with and subtracted from gxProfile.Instance.Cash; for example, decal
        /// type 0 costs 50000.
        /// </summary>
        private static int[] _prices = { 50000, 75000, 25000 };

        #endregion
        #region Member Fields

        public int VehicleType, DecalType;

        protected xSprite _iconSprite, _frameSprite, _chassisSprite, _decalSprite;
        protected xSprite[] _wheelSprites = new xSprite[4];

        protected gxVehicleData _vehicleData;
        protected float _spriteScale;

        private float _halfWidth;

        #endregion
        #region Properties

        public override Vector2 Position
        {
            get { return base.Position; }
            // Lays out every child relative to value and only then stores value in the base. It
            // reads VehicleType and _spriteScale, which the constructor has already set.
            set
            {
                // Position all the sprites.
                _iconSprite.Position.X = value.X + 100; _iconSprite.Position.Y = value.Y + 170;
                _frameSprite.Position = _iconSprite.Position;

                // Detail indices follow the constructor: 0 title, 1 description, 2 price
                // (right-aligned, so its X is the right edge), 3 unlock hint.
                _details[0].Position.X = value.X + 10; _details[0].Position.Y = value.Y + 70;
                _details[1].Position.X = value.X + 190; _details[1].Position.Y = value.Y + 100;
                _details[2].Position.X = value.X + 760; _details[2].Position.Y = value.Y + 70;
                _details[3].Position.X = value.X + 190; _details[3].Position.Y = value.Y + 185;

                _chassisSprite.Position = _iconSprite.Position;
                _decalSprite.Position = _chassisSprite.Position;

                // Offsets are read as left X, right X and shared Y, multiplied by the preview
                // scale; with offsets {40, 50, 20} and scale 0.5, the left wheel sits 20 left of
                // the centre and the right wheel 25 right, both 10 below.
                float[] wheelOffsets = gxVehicleIconWidget.GetWheelIconOffsets(VehicleType);
                float s = _spriteScale;

                _wheelSprites[0].Position = _iconSprite.Position + new Vector2(-wheelOffsets[0] * s, wheelOffsets[2] * s);
                _wheelSprites[1].Position = _iconSprite.Position + new Vector2(wheelOffsets[1] * s, wheelOffsets[2] * s);
                _wheelSprites[2].Position = _wheelSprites[0].Position;
                _wheelSprites[3].Position = _wheelSprites[1].Position;

                base.Position = value;
            }
        }

        public Color ChassisColor { get { return _chassisSprite.Color; } set { _chassisSprite.Color = value; } }
        /// <summary>
        /// Unlike the other colours, this setter checks the decal type on the vehicle data captured
        /// at construction, not this widget's DecalType, and ignores writes while that value is
        /// negative.
        /// </summary>
        public Color DecalColor { get { return _decalSprite.Color; } set { if (_vehicleData.DecalType > -1) _decalSprite.Color = value; } }
        /// <summary>
        /// Setters write both sprites of a pair (bases 2 and 3, rims 0 and 1) while getters read
        /// one, so a pair stays matched only if it is changed through these properties.
        /// </summary>
        public Color WheelBaseColor { get { return _wheelSprites[2].Color; } set { _wheelSprites[2].Color = value; _wheelSprites[3].Color = value; } }
        public Color WheelRimColor { get { return _wheelSprites[0].Color; } set { _wheelSprites[0].Color = value; _wheelSprites[1].Color = value; } }

        #endregion
        #region Initialization

        /// <summary>
        /// Instantiates a new decal purchase widget with the given vehicle and decal type.
        /// </summary>
        /// <param name="vehicleType">The left vehicle type.</param>
        /// <param name="decalType">The left decal type.</param>
        /// <param name="screen">The parent screen.</param>
        public gxDecalPurchaseWidget(int vehicleType, int decalType, xScreen screen)
            : base(screen, false)
        {
            VehicleType = vehicleType; DecalType = decalType;

            _details.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_24", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            _details.Add(new xTextSprite("mainfont_24", gxAssets.Common));

            for (int i = 0; i < _details.Count; i++)
            {
                _details[i].HorizontalAlignment = xHorizontalAlignment.Left;
                _details[i].VerticalAlignment = xVerticalAlignment.Bottom;
                _details[i].Color = Color.White;
                _details[i].Layer = 0.8f;
                _details[i].Scale = 0.8f;
                _details[i].MaxWidth = 450;
                _details[i].IsTextWrapEnabled = true;
            }

            _details[0].Text = _titles[decalType];
            _details[1].Text = _descriptions[decalType];
            // The custom format groups thousands using xCore.Culture, so 75000 shows as $75,000
            // under a culture with a comma separator.
            _details[2].Text = _prices[decalType].ToString("$#,###", xCore.Culture);
            _details[3].Text = "Buy to unlock this decal for the " + gxVehicleIconWidget.GetDisplayName(VehicleType);

            _details[0].VerticalAlignment = xVerticalAlignment.Top;
            _details[0].Color = new Color(50, 50, 50);
            _details[0].IsTextWrapEnabled = false;
            _details[2].HorizontalAlignment = xHorizontalAlignment.Right;
            _details[2].VerticalAlignment = xVerticalAlignment.Top;
            _details[2].Color = new Color(50, 50, 50);
            _details[3].Scale = 0.8f;

            _iconSprite = xSprite.CreateFromSpritesheet("icon_background", "ss_shop", screen.SharedAssets);
            _iconSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _iconSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _iconSprite.Layer = 0.85f;

            gxVehicleData vehicleData = gxProfile.Instance.GetVehicleData(vehicleType); gxWheelRimData wheelRimData = vehicleData.WheelRimData;
            _vehicleData = vehicleData;
            string vehicleSpriteName = gxVehicleIconWidget.GetVehicleSprite(vehicleType), decalSpriteName = gxVehicleIconWidget.GetDecalSprite(vehicleType, decalType), rimSpriteName = "rim_pack_" + wheelRimData.PackType + "_" + wheelRimData.RimType;

            _chassisSprite = xSprite.CreateFromSpritesheet(vehicleSpriteName, "ss_objects", screen.SharedAssets);
            _chassisSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _chassisSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _chassisSprite.Layer = 0.8f;
            _chassisSprite.Color = vehicleData.ChassisColor;

            _decalSprite = xSprite.CreateFromSpritesheet(decalSpriteName, "ss_objects", screen.SharedAssets);
            _decalSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _decalSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _decalSprite.Layer = 0.7f;
            // A negative decal type is hidden by a transparent tint rather than by skipping the
            // sprite, so Draw needs no special case.
            _decalSprite.Color = DecalType <= -1 ? Color.Transparent : vehicleData.RealDecalColor;

            // Fits the chassis to 130 pixels wide; for example, a 260-pixel source gives 0.5,
            // which the decal and wheels also use so the preview stays in proportion.
            _spriteScale = 130 / (float)_chassisSprite.SourceRectangle.Width;

            _chassisSprite.Scale = _spriteScale;
            _decalSprite.Scale = _spriteScale;

            xSpritesheet spritesheet = screen.SharedAssets.GetSpritesheet("ss_objects");
            string wheelSpriteName = "obj_wheel_" + gxVehicleIconWidget.GetFileNameSuffix(vehicleType);
            Rectangle wheelRect = spritesheet.SourceRects[wheelSpriteName];
            // Treats the rim and base art as 32 pixels wide and sizes it to the vehicle's own
            // wheel sprite; a 48-pixel wheel gives 1.5, and at a chassis scale of 0.5 the final
            // wheel scale is 0.75.
            float wheelScale = wheelRect.Width / 32f;

            for (int i = 0; i < 4; i++)
            {
                if (i < 2) _wheelSprites[i] = xSprite.CreateFromSpritesheet(rimSpriteName, "ss_objects", screen.SharedAssets);
                else _wheelSprites[i] = xSprite.CreateFromSpritesheet("obj_wheel_base", "ss_objects", screen.SharedAssets);

                _wheelSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _wheelSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _wheelSprites[i].Layer = i >= 2 ? 0.4f : 0.5f;
                _wheelSprites[i].Scale = wheelScale * _spriteScale;
                _wheelSprites[i].Color = i >= 2 ? vehicleData.WheelBaseColor : vehicleData.WheelRimColor;
            }

            _frameSprite = xSprite.CreateFromSpritesheet("icon_frame", "ss_shop", screen.SharedAssets);
            _frameSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _frameSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _frameSprite.Layer = 0.5f;

            _halfWidth = xCore.Settings.BackBufferWidth * 0.5f;

            // An already unlocked decal starts in the purchased state; the index is bounded here
            // as well.
            if (vehicleData.IsDecalUnlocked[DecalType]) SetToPurchased(screen.SharedAssets);
        }

        #endregion
        #region Drawing

        /// <summary>
        /// Performs the actual drawing for the decal purchase widget.
        /// </summary>
        /// <param name="sb">The sprite batch that will be used for rendering.</param>
        public override void Draw(SpriteBatch sb)
        {
            base.Draw(sb); _iconSprite.Draw(sb); _chassisSprite.Draw(sb); _decalSprite.Draw(sb); _frameSprite.Draw(sb);
            _wheelSprites[0].Draw(sb); _wheelSprites[1].Draw(sb); _wheelSprites[2].Draw(sb); _wheelSprites[3].Draw(sb);
        }

        #endregion
        #region Implementation

        /// <summary>
        /// Returns at once if already purchased. When cash covers the price, the price is
        /// subtracted first, then the decal is unlocked in the profile, the widget is switched to
        /// purchased and the sale is logged; otherwise nothing is charged and the insufficient-cash
        /// message appears. Example: with 60000 cash the 50000 racing decal leaves 10000, while the
        /// 75000 flame decal is refused.
        /// </summary>
        protected override void onButtonReleased(object sender, EventArgs e)
        {
            if (IsPurchased) return;
            if (gxProfile.Instance.Cash >= _prices[DecalType])
            {
                gxProfile.Instance.Cash -= _prices[DecalType]; gxProfile.Instance.PurchaseDecal(VehicleType, DecalType); SetToPurchased(_screen.SharedAssets);

                gxAnalyticsManager.Instance.LogDecalPurchase(DecalType, gxCustomizeScreen.VehicleType);
            }
            else showInsufficientCashMessage();
        }

        #endregion
        #region Public Methods

        public override void SetToPurchased(xAssetManager assets)
        {
            base.SetToPurchased(assets);
        }

        /// <summary>
        /// Re-reads the profile's vehicle data so the preview follows colour changes made after
        /// construction.
        /// </summary>
        public override void Refresh()
        {
            gxVehicleData vehicleData = gxProfile.Instance.GetVehicleData(VehicleType);

            _chassisSprite.Color = vehicleData.ChassisColor;
            _decalSprite.Color = vehicleData.RealDecalColor;
            _wheelSprites[0].Color = vehicleData.WheelRimColor;
            _wheelSprites[1].Color = vehicleData.WheelRimColor;
            _wheelSprites[2].Color = vehicleData.WheelBaseColor;
            _wheelSprites[3].Color = vehicleData.WheelBaseColor;
        }

        #endregion
    }
}
