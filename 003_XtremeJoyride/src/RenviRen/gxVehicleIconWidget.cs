/*
 * Builds and draws a layered vehicle icon for one of 19 vehicle types: a background, chassis,
 * decal, frame, optional lock sprite and four wheel sprites, two rims over two bases. Every
 * per-type fact comes from the static tables at the bottom, which are parallel arrays indexed by
 * Type, while colours, decal choice and unlock state come from the gxProfile vehicle data. The
 * constructor and SetVehicle derive a shared _spriteScale from the chassis sprite width, and
 * Position, SetVehicle and SetWheelRimType all place the wheels from _iconOffsets using that
 * scale. Dim and Highlight swap tints, with Highlight calling Refresh to restore the profile
 * colours. The static getters read the same tables without needing an instance.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dragonfly;

namespace RenviRen
{
    public class gxVehicleIconWidget
    {
        #region Member Data

        /// <summary>
        /// Index into every static table below, so it must stay between 0 and 18; assigning it
        /// directly does not rebuild any sprite, which only SetVehicle does.
        /// </summary>
        public int Type;

        /// <summary>
        /// The getter reads the background sprite; the setter centres all five body sprites on the
        /// value and then offsets the wheels from it.
        /// </summary>
        public virtual Vector2 Position
        {
            get
            {
                return _bgSprite.Position;
            }

            set
            {
                _bgSprite.Position = value;
                _chassisSprite.Position = value;
                _decalSprite.Position = value;
                _lockedSprite.Position = value;
                _frameSprite.Position = value;

                // Set wheel positions.
                float[] iconOffsets = _iconOffsets[Type];
                float scale = _spriteScale;
                _wheelSprites[0].Position = value + new Vector2(-iconOffsets[0] * scale, iconOffsets[2] * scale);
                _wheelSprites[1].Position = value + new Vector2(iconOffsets[1] * scale, iconOffsets[2] * scale);
                // Each wheel is drawn as a base sprite under a rim sprite, so the base copies of
                // the rear and front wheels share the rim positions.
                _wheelSprites[2].Position = _wheelSprites[0].Position;
                _wheelSprites[3].Position = _wheelSprites[1].Position;
            }
        }

        /// <summary>
        /// Returns the display name from _names, which may differ from the sprite name; e.g. type 1
        /// gives "hatchback" while its chassis sprite is "obj_car_rally".
        /// </summary>
        public string Name
        {
            get
            {
                return _names[Type];
            }
        }

        public gxVehicleBaseSpecs Specs
        {
            get
            {
                return _specs[Type];
            }
        }

        public Color ChassisColor
        {
            get
            {
                return _chassisSprite.Color;
            }

            set
            {
                _chassisSprite.Color = value;
            }
        }

        public Color DecalColor
        {
            get
            {
                return _decalSprite.Color;
            }

            set
            {
                // A decal type of -1 means no decal; the decal sprite is then kept transparent, so
                // colour changes are ignored rather than tinting it.
                if (_decalType > -1)
                    _decalSprite.Color = value;
            }
        }

        public Color WheelBaseColor
        {
            get
            {
                // Both base sprites are always set together, so reading index 2 alone stands for
                // both.
                return _wheelSprites[2].Color;
            }

            set
            {
                _wheelSprites[2].Color = value;
                _wheelSprites[3].Color = value;
            }
        }

        public Color WheelRimColor
        {
            get
            {
                // Rim sprites 0 and 1 are always set together, so reading index 0 alone stands for
                // both.
                return _wheelSprites[0].Color;
            }

            set
            {
                _wheelSprites[0].Color = value;
                _wheelSprites[1].Color = value;
            }
        }

        /// <summary>
        /// Set by Refresh from the profile's unlock flag; Draw only shows the lock sprite when this
        /// and IsLockSpriteEnabled are both true.
        /// </summary>
        public bool IsLocked { get; set; }

        public bool IsLockSpriteEnabled = true;

        // Widget sprites.
        protected xSprite _bgSprite;
        protected xSprite _frameSprite;
        protected xSprite _chassisSprite;
        protected xSprite _decalSprite;
        protected xSprite _lockedSprite;

        /// <summary>
        /// Indices 0 and 1 are the rear and front rims, 2 and 3 the rear and front bases; the
        /// position and colour code throughout depends on this order.
        /// </summary>
        protected xSprite[] _wheelSprites = new xSprite[4];

        protected gxVehicleData _vehicleData;

        /// <summary>
        /// Current decal index, or -1 for none; read by the DecalColor setter.
        /// </summary>
        protected int _decalType;

        /// <summary>
        /// Scale that makes the chassis render 130 pixels wide times the widget scale; wheel sizes
        /// and wheel offsets are both multiplied by it.
        /// </summary>
        protected float _spriteScale;

        #endregion

        #region Initialization

        /// <summary>
        /// Builds every sprite for the given type; Position should be set afterwards, since only
        /// the Position setter places the wheels relative to the body.
        /// </summary>
        public gxVehicleIconWidget(int type, float scale, xAssetManager assets)
        {
            Type = type;

            // Background sprite.
            _bgSprite = xSprite.CreateFromSpritesheet("icon_background", "ss_shop", assets);
            _bgSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _bgSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _bgSprite.Layer = 0.9f;
            // The widget scale is stored on the background sprite, and SetVehicle later reads it
            // back from here to recompute _spriteScale.
            _bgSprite.Scale = scale;

            // Get the data.
            gxVehicleData data = gxProfile.Instance.GetVehicleData(type);
            gxWheelRimData rimData = data.WheelRimData;
            _vehicleData = data;
            _decalType = data.DecalType;

            // Get the necessary sprite names.
            string vehicleSpriteName = GetVehicleSprite(type);
            string decalSpriteName = GetDecalSprite(type, data.DecalType);
            // Rim sprite names follow "rim_pack_<pack>_<rim>", e.g. pack 1, rim 3 gives
            // "rim_pack_1_3".
            string rimSpriteName = "rim_pack_" + rimData.PackType + "_" + rimData.RimType;

            // Chassis sprite.
            _chassisSprite = xSprite.CreateFromSpritesheet(vehicleSpriteName, "ss_objects", assets);
            _chassisSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _chassisSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _chassisSprite.Layer = 0.8f;
            _chassisSprite.Color = data.ChassisColor;

            // Decal sprite.
            _decalSprite = xSprite.CreateFromSpritesheet(decalSpriteName, "ss_objects", assets);
            _decalSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _decalSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _decalSprite.Layer = 0.7f;
            // With no decal, GetDecalSprite returns the chassis sprite name, so this sprite is a
            // copy of the chassis made invisible by the transparent colour.
            _decalSprite.Color = data.DecalType > -1 ? data.RealDecalColor : Color.Transparent;
            // Calculate sprite scale.
            // Default car width in header card is 130 pixels.
            _spriteScale = 130.0f / _chassisSprite.SourceRectangle.Width * scale;
            _chassisSprite.Scale = _spriteScale;
            _decalSprite.Scale = _spriteScale;

            // Create wheel sprites.
            xSpritesheet sheet = assets.GetSpritesheet("ss_objects");
            // The wheel sprite is looked up only for its width, so the suffix must match a key in
            // the spritesheet or the dictionary lookup throws.
            string wheelSpriteName = "obj_wheel_" + GetFileNameSuffix(Type);
            Rectangle sourceRect = sheet.SourceRects[wheelSpriteName];
            // Rim and base art is sized for a 32-pixel wheel; e.g. a 48-pixel wheel gives 1.5, so
            // rims and bases stretch to that vehicle's wheel size.
            float wheelWidthMultiplier = sourceRect.Width / 32.0f;
            for (int i = 0; i < 4; i++)
            {
                if (i < 2)
                    _wheelSprites[i] = xSprite.CreateFromSpritesheet(rimSpriteName, "ss_objects", assets);
                else
                    _wheelSprites[i] = xSprite.CreateFromSpritesheet("obj_wheel_base", "ss_objects", assets);

                _wheelSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _wheelSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                // Bases sit on layer 0.4 and rims on 0.5, keeping the two parts of each wheel in a
                // fixed order against each other and the body layers.
                _wheelSprites[i].Layer = i >= 2 ? 0.4f : 0.5f;
                _wheelSprites[i].Scale = wheelWidthMultiplier * _spriteScale;
                _wheelSprites[i].Color = i >= 2 ? data.WheelBaseColor : data.WheelRimColor;
            }

            // Initialize locked state.
            _lockedSprite = xSprite.CreateFromSpritesheet("icon_locked", "ss_shop", assets);
            _lockedSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _lockedSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _lockedSprite.Layer = 0.35f;
            _lockedSprite.Scale = scale;

            // Initialize frame state.
            _frameSprite = xSprite.CreateFromSpritesheet("icon_frame", "ss_shop", assets);
            _frameSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _frameSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _frameSprite.Layer = 0.5f;
            _frameSprite.Scale = scale;
        }

        /// <summary>
        /// Same as the main constructor at widget scale 1.
        /// </summary>
        public gxVehicleIconWidget(int type, xAssetManager assets) : this(type, 1.0f, assets)
        {
        }
        #endregion

        #region Methods

        /// <summary>
        /// Order of calls is fixed here, but which sprite appears on top depends on each sprite's
        /// Layer and the batch's sort mode.
        /// </summary>
        public void Draw(SpriteBatch sb)
        {
            _bgSprite.Draw(sb);
            _chassisSprite.Draw(sb);
            _decalSprite.Draw(sb);
            _frameSprite.Draw(sb);
            _wheelSprites[0].Draw(sb);
            _wheelSprites[1].Draw(sb);
            _wheelSprites[2].Draw(sb);
            _wheelSprites[3].Draw(sb);
            
            if (IsLocked && IsLockSpriteEnabled)
                _lockedSprite.Draw(sb);
        }

        /// <summary>
        /// Swaps only the decal sprite; chassis, wheels and _spriteScale stay, so this must follow
        /// construction or SetVehicle for the same Type.
        /// </summary>
        public void SetDecal(int decalType, xAssetManager assets)
        {
            // Get the data.
            gxVehicleData data = gxProfile.Instance.GetVehicleData(Type);
            
            // Get the new decal sprite name.
            string decalSpriteName = GetDecalSprite(Type, decalType);

            // Update member data.
            _vehicleData = data;
            _decalType = decalType;

            // Decal sprite.
            _decalSprite = xSprite.CreateFromSpritesheet(decalSpriteName, "ss_objects", assets);
            _decalSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _decalSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _decalSprite.Layer = 0.7f;
            _decalSprite.Color = decalType > -1 ? data.RealDecalColor : Color.Transparent;
            _decalSprite.Scale = _spriteScale;
            // Copied from the chassis because a freshly created sprite has no position and the
            // Position setter is not called here.
            _decalSprite.Position = _chassisSprite.Position;
        }

        /// <summary>
        /// Rebuilds chassis, decal and wheels for a new type at the current position; background,
        /// frame and lock sprites are kept as they are.
        /// </summary>
        public void SetVehicle(int type, xAssetManager assets)
        {
            Type = type;

            // Get the data.
            gxVehicleData data = gxProfile.Instance.GetVehicleData(type);
            gxWheelRimData rimData = data.WheelRimData;

            // Update member data.
            _vehicleData = data;
            // The old chassis position is captured before the chassis is replaced, since the new
            // sprites would otherwise start unpositioned.
            _decalType = data.DecalType;

            // Save some values.
            Vector2 oldPosition = _chassisSprite.Position;

            // Get the necessary sprite names.
            string vehicleSpriteName = GetVehicleSprite(type);
            string decalSpriteName = GetDecalSprite(type, data.DecalType);
            string rimSpriteName = "rim_pack_" + rimData.PackType + "_" + rimData.RimType;

            // Chassis sprite.
            _chassisSprite = xSprite.CreateFromSpritesheet(vehicleSpriteName, "ss_objects", assets);
            _chassisSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _chassisSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _chassisSprite.Layer = 0.8f;
            _chassisSprite.Color = data.ChassisColor;
            _chassisSprite.Position = oldPosition;

            // Decal sprite.
            _decalSprite = xSprite.CreateFromSpritesheet(decalSpriteName, "ss_objects", assets);
            _decalSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _decalSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _decalSprite.Layer = 0.7f;
            _decalSprite.Color = data.DecalType > -1 ? data.RealDecalColor : Color.Transparent;
            _decalSprite.Position = oldPosition;

            // Calculate sprite scale.
            // Default car width in header card is 130 pixels.
            _spriteScale = 130.0f / _chassisSprite.SourceRectangle.Width * _bgSprite.Scale;
            _chassisSprite.Scale = _spriteScale;
            _decalSprite.Scale = _spriteScale;

            // Create wheel sprites.
            xSpritesheet sheet = assets.GetSpritesheet("ss_objects");
            string wheelSpriteName = "obj_wheel_" + GetFileNameSuffix(Type);
            Rectangle sourceRect = sheet.SourceRects[wheelSpriteName];
            float wheelWidthMultiplier = sourceRect.Width / 32.0f;
            for (int i = 0; i < 4; i++)
            {
                // Rim sprite.
                if (i < 2)
                    _wheelSprites[i] = xSprite.CreateFromSpritesheet(rimSpriteName, "ss_objects", assets);
                else
                    _wheelSprites[i] = xSprite.CreateFromSpritesheet("obj_wheel_base", "ss_objects", assets);

                _wheelSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _wheelSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _wheelSprites[i].Layer = i >= 2 ? 0.4f : 0.5f;
                _wheelSprites[i].Scale = wheelWidthMultiplier * _spriteScale;
                _wheelSprites[i].Color = i >= 2 ? data.WheelBaseColor : data.WheelRimColor;
            }

            // Set the wheel offsets.
            float[] iconOffsets = _iconOffsets[Type];
            float scale = _spriteScale;
            _wheelSprites[0].Position = oldPosition + new Vector2(-iconOffsets[0] * scale, iconOffsets[2] * scale);
            _wheelSprites[1].Position = oldPosition + new Vector2(iconOffsets[1] * scale, iconOffsets[2] * scale);
            _wheelSprites[2].Position = _wheelSprites[0].Position;
            _wheelSprites[3].Position = _wheelSprites[1].Position;
        }

        /// <summary>
        /// Re-reads the profile for chassis and wheel tints and the lock state; the decal colour
        /// and background tint are left unchanged.
        /// </summary>
        public void Refresh()
        {
            // Get the data.
            gxVehicleData data = gxProfile.Instance.GetVehicleData(Type);

            // Update sprites.
            _chassisSprite.Color = data.ChassisColor;
            _wheelSprites[0].Color = data.WheelRimColor;
            _wheelSprites[1].Color = data.WheelRimColor;
            _wheelSprites[2].Color = data.WheelBaseColor;
            _wheelSprites[3].Color = data.WheelBaseColor;
            IsLocked = !data.IsUnlocked;
        }

        /// <summary>
        /// Greys the background, chassis and rims only; base sprites and the decal keep their
        /// colours until Highlight restores the rest.
        /// </summary>
        public void Dim()
        {
            _bgSprite.Color = new Color(100, 100, 100);
            _chassisSprite.Color = _bgSprite.Color;
            _wheelSprites[0].Color = _bgSprite.Color;
            _wheelSprites[1].Color = _bgSprite.Color;
        }

        /// <summary>
        /// Background goes back to white here, while Refresh restores the chassis and rim tints
        /// that Dim overwrote.
        /// </summary>
        public void Highlight()
        {
            _bgSprite.Color = Color.White;
            Refresh();
        }

        /// <summary>
        /// Replaces only the two rim sprites; their scale is copied from base sprite 2, which
        /// already carries this vehicle's wheel multiplier times _spriteScale.
        /// </summary>
        public void SetWheelRimType(int packType, int rimType, Color color, xAssetManager assets)
        {
            string rimSpriteName = "rim_pack_" + packType + "_" + rimType;
            for (int i = 0; i < 2; i++)
            {
                _wheelSprites[i] = xSprite.CreateFromSpritesheet(rimSpriteName, "ss_objects", assets);
                _wheelSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _wheelSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _wheelSprites[i].Layer = 0.5f;
                _wheelSprites[i].Color = color;
                _wheelSprites[i].Scale = _wheelSprites[2].Scale;
            }

            // Set the wheel offsets.
            float[] iconOffsets = _iconOffsets[Type];
            float scale = _spriteScale;
            // Positioned from the chassis rather than the background; both hold the same point
            // after Position or SetVehicle.
            _wheelSprites[0].Position = _chassisSprite.Position + new Vector2(-iconOffsets[0] * scale, iconOffsets[2] * scale);
            _wheelSprites[1].Position = _chassisSprite.Position + new Vector2(iconOffsets[1] * scale, iconOffsets[2] * scale);
        }

        public static gxVehicleBaseSpecs GetSpecs(int i)
        {
            return _specs[i];
        }

        public static string GetVehicleSprite(int i)
        {
            return _vehicleNames[i];
        }

        /// <summary>
        /// E.g. vehicle 0 with decal 2 gives "decal_truck_2"; a type of -1 returns the chassis name
        /// "obj_car_truck" itself.
        /// </summary>
        public static string GetDecalSprite(int vehicle, int type)
        {
            if (type > -1)
                return _vehicleNames[vehicle].Replace("obj_car", "decal") + "_" + type;
            else
                return _vehicleNames[vehicle];
        }

        public static string GetDisplayName(int i)
        {
            return _names[i];
        }

        public static bool GetIsUnlockedForTrial(int i)
        {
            return _isUnlockedForTrial[i];
        }

        public static bool GetIsUnlockedForFree(int i)
        {
            return true;
        }

        /// <summary>
        /// Maps display names to the spritesheet suffix when the two differ; e.g. "hippie" gives
        /// "sunflower", and "truck" falls through unchanged, giving "obj_wheel_truck" in the
        /// constructor.
        /// </summary>
        public static string GetFileNameSuffix(int i)
        {
            switch (_names[i])
            {
                case "hatchback":
                    return "rally";
                case "zippo":
                    return "micro";
                case "tinker":
                    return "nano";
                case "shadow":
                    return "veteran";
                case "hippie":
                    return "sunflower";
                case "crusher":
                    return "rugged";
                case "bullhorn":
                    return "charger";
                case "deluxe":
                    return "elegant";
                default:
                    return _names[i];
            }
        }

        public static float GetWheelHeight(int i)
        {
            return _wheelHeights[i];
        }

        public static float[] GetWheelIconOffsets(int i)
        {
            return _iconOffsets[i];
        }

        public static float[] GetWheelOffsets(int i)
        {
            return _wheelOffsets[i];
        }

        /// <summary>
        /// Splits one _wheelOffsets row into its rear and front values.
        /// </summary>
        public static void GetWheelOffsets(int i, out float rear, out float front)
        {
            rear = _wheelOffsets[i][0];
            front = _wheelOffsets[i][1];
        }

        #endregion

        #region Data

        /// <summary>
        /// Every table from here on holds one entry per vehicle type in the same order, 19 in all,
        /// so adding or moving a vehicle means editing all of them together.
        /// </summary>
        protected static string[] _iconNames = 
        {
            "icon_truck",
            "icon_rally",
            "icon_buggy",
            "icon_stinger",
            "icon_sunflower",
            "icon_rugged",
            "icon_elegant",
            "icon_cheetah",
            "icon_bullet",
            "icon_charger",
            "icon_cruiser",
            "icon_meadow",
            "icon_micro",
            "icon_minibus",
            "icon_nano",
            "icon_regal",
            "icon_storm",
            "icon_veteran",
            "icon_lightning"
        };

        protected static string[] _vehicleNames =
        {
            "obj_car_truck",
            "obj_car_rally", //Hatchback
            "obj_car_buggy",
            "obj_car_stinger",
            "obj_car_sunflower",
            "obj_car_rugged",
            "obj_car_elegant", //Deluxe
            "obj_car_cheetah",
            "obj_car_bullet",
            "obj_car_charger",
            "obj_car_cruiser",
            "obj_car_meadow",
            "obj_car_micro", //Zippo
            "obj_car_minibus",
            "obj_car_nano", //Tinker
            "obj_car_regal",
            "obj_car_storm",
            "obj_car_veteran", //Shadow
            "obj_car_lightning"
        };

        protected static string[] _names =
        {
            "truck",
            "hatchback",
            "buggy",
            "stinger",
            "hippie",
            "crusher",
            "deluxe",
            "cheetah",
            "bullet",
            "bullhorn",
            "cruiser",
            "meadow",
            "zippo",
            "minibus",
            "tinker",
            "regal",
            "storm",
            "shadow",
            "lightning"
        };

        protected static gxVehicleBaseSpecs[] _specs =
        {
            // SpeedRating, ControlRating, StrengthRating, NitroRating, JumpRating, Price
            new gxVehicleBaseSpecs(1, 1, 2, 1, 1, 0),
            new gxVehicleBaseSpecs(1, 2, 1, 1, 2, 50000),
            new gxVehicleBaseSpecs(2, 2, 1, 1, 2, 120000),
            new gxVehicleBaseSpecs(3, 3, 2, 2, 2, 400000),
            new gxVehicleBaseSpecs(1, 2, 3, 1, 1, 40000),
            new gxVehicleBaseSpecs(2, 1, 4, 2, 2, 100000),
            new gxVehicleBaseSpecs(2, 4, 3, 2, 1, 150000),
            new gxVehicleBaseSpecs(4, 3, 2, 2, 2, 350000),
            new gxVehicleBaseSpecs(5, 4, 3, 4, 3, 2000000),
            new gxVehicleBaseSpecs(3, 2, 3, 2, 2, 125000),
            new gxVehicleBaseSpecs(2, 3, 3, 2, 2, 150000),
            new gxVehicleBaseSpecs(1, 2, 3, 1, 2, 50000),
            new gxVehicleBaseSpecs(2, 1, 1, 1, 2, 35000),
            new gxVehicleBaseSpecs(1, 2, 4, 3, 2, 70000),
            new gxVehicleBaseSpecs(1, 2, 1, 1, 2, 30000),
            new gxVehicleBaseSpecs(2, 4, 3, 3, 3, 250000),
            new gxVehicleBaseSpecs(4, 3, 2, 3, 2, 475000),
            new gxVehicleBaseSpecs(4, 3, 3, 3, 2, 650000),
            new gxVehicleBaseSpecs(5, 5, 3, 4, 4, 2500000)
        };

        /// <summary>
        /// Each row is rear distance, front distance and vertical drop, in unscaled pixels, used to
        /// place the wheels on the icon.
        /// </summary>
        protected static float[][] _iconOffsets =
        {
            new float[] {36.0f, 36.0f, 25.0f},      // Truck
            new float[] {40.0f, 33.5f, 16.0f},      // Hatchback
            new float[] {34.0f, 38.0f, 23.0f},      // Buggy
            new float[] {36.0f, 40.5f, 18.0f},      // Stinger
            new float[] {44.0f, 38.5f, 26.0f},      // Sunflower
            new float[] {41.0f, 44.0f, 22.0f},      // Rugged
            new float[] {40.0f, 43.7f, 19.0f},      // Deluxe
            new float[] {32.75f, 32.0f, 16.0f},      // Cheetah
            new float[] {43.0f, 40.5f, 15.0f},      // Bullet
            new float[] {43.75f, 43.0f, 20.0f},     // Bullhorn
            new float[] {43.0f, 39.5f, 20.0f},      // Cruiser
            new float[] {49.5f, 45.5f, 23.0f},      // Meadow
            new float[] {34.0f, 31.5f, 18.0f},      // Zippo
            new float[] {48.5f, 66.0f, 32.0f},      // Minibus
            new float[] {30.5f, 28.5f, 18.0f},      // Tinker
            new float[] {44.5f, 53.0f, 19.0f},      // Regal
            new float[] {40.5f, 40.0f, 16.0f},      // Storm
            new float[] {44.75f, 44.5f, 15.0f},     // Shadow
            new float[] {50.0f, 44.5f, 13.0f},     // Lightning
        };

        protected static float[] _wheelHeights =
        {
            30.0f,
            19.0f,
            21.0f,
            22.0f,
            33.0f,
            25.0f,
            21.0f,
            17.0f,
            15.0f,
            27.0f,
            23.0f,
            29.0f,
            21.0f,
            35.0f,
            23.0f,
            20.0f,
            18.0f,
            16.0f,
            14.0f
        };

        protected static float[][] _wheelOffsets =
        {
            // Rear, Front
            new float[] {36.0f, 36.0f},
            new float[] {32.0f, 42.0f},
            new float[] {31.0f, 43.0f},
            new float[] {35.0f, 40.5f},
            new float[] {44.0f, 38.5f},
            new float[] {40.0f, 45.0f},
            new float[] {39.5f, 44.0f},
            new float[] {32.75f, 32.0f},
            new float[] {43.0f, 40.0f},
            new float[] {43.0f, 43.0f},
            new float[] {42.5f, 40.0f},
            new float[] {49.0f, 45.5f},
            new float[] {34.5f, 31.5f},
            new float[] {49.0f, 66.0f},
            new float[] {30.5f, 28.5f},
            new float[] {44.0f, 53.0f},
            new float[] {40.5f, 40.0f},
            new float[] {46.0f, 44.0f},
            new float[] {50.0f, 44.5f}
        };

        protected static bool[] _isUnlockedForTrial = 
        {
            true,
            true,
            true,
            true,   // Stinger
            false,   // Sunflower, 
            false,   // Rugged, 
            false,   // Elegant, 
            false,   // Cheetah  
            false,   // Bullet
            false,   // Bullhorn  
            false,   // Cruiser
            false,   // Meadow   
            false,   // Zippo 
            false,   // Minibus, 
            false,   // Tinker  
            false,   // Regal   
            false,   // Storm  
            false,   // Shadow 
            false   // Lightning
        };

        protected static bool[] _isUnlockedForFree =
        {
            true,
            true,
            true,
            true,  // Stinger
            true,  // Sunflower, 
            true,   // Rugged, 
            true,   // Elegant, 
            true,   // Cheetah  
            false,   // Bullet
            true,   // Bullhorn  
            true,   // Cruiser
            true,   // Meadow   
            true,   // Zippo 
            true,   // Minibus, 
            true,   // Tinker  
            true,   // Regal   
            false,   // Storm  
            false,   // Shadow 
            false   // Lightning

        };

        #endregion
    }
}
