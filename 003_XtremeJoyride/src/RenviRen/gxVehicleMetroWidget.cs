/*
 * Builds a small vehicle preview from saved highscore vehicle data: a background panel, the tinted
 * chassis, an optional decal and four wheel sprites, all taken from spritesheets and scaled so the
 * chassis is 80 units wide. The constructor creates and styles every sprite, the Position setter
 * moves them together and places the wheels by per-type offsets, and Draw renders them when
 * visible. Position may only be set after construction, because the setter uses the sprites and
 * scale the constructor fills in.
 */
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace RenviRen
{
    public class gxVehicleMetroWidget
    {
        /// <summary>
        /// Chassis type; selects the wheel offsets used by the Position setter.
        /// </summary>
        public int VehicleType;

        private xSprite _bgSprite;

        private xSprite _chassisSprite;
        private xSprite _decalSprite;

        private xSprite[] _wheelSprites = new xSprite[4];

        private float _spriteScale;
        private const int _width = 60;

        private Vector2 _position;
        public Vector2 Position
        {
            get { return _position; }
            set
            {
                _position = value;
                _bgSprite.Position = _position;
                _chassisSprite.Position = _position;
                _decalSprite.Position = _position;

                // offsets[0] and offsets[1] are the left and right wheel distances from the center
                // and offsets[2] the vertical drop; they are multiplied by the chassis scale so
                // they shrink with the chassis.
                float[] offsets = gxVehicleIconWidget.GetWheelIconOffsets(VehicleType);
                float scale = _spriteScale;
                _wheelSprites[0].Position = value + new Vector2(-offsets[0] * scale, offsets[2] * scale);
                _wheelSprites[1].Position = value + new Vector2(offsets[1] * scale, offsets[2] * scale);
                // Each base wheel sits exactly under its rim sprite; the two differ only in layer
                // and color.
                _wheelSprites[2].Position = _wheelSprites[0].Position;
                _wheelSprites[3].Position = _wheelSprites[1].Position;
            }
        }

        public bool IsVisible = true;

        public gxVehicleMetroWidget(gxHighscoreVehicleData data, xAssetManager assets)
        {
            VehicleType = data.ChassisType;
            string vehicleSpriteName = gxVehicleIconWidget.GetVehicleSprite(data.ChassisType);
            string decalSpriteName = gxVehicleIconWidget.GetDecalSprite(data.ChassisType, data.DecalType);
            // The rim sprite name combines pack and rim type, e.g. pack 2 rim 5 gives
            // "rim_pack_2_5".
            string rimSpriteName = "rim_pack_" + data.WheelRimData.PackType + "_" + data.WheelRimData.RimType;

            // chassis
            _chassisSprite = xSprite.CreateFromSpritesheet(vehicleSpriteName, "ss_objects", assets);
            _chassisSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _chassisSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _chassisSprite.Layer = 0.8f;
            _chassisSprite.Color = data.ChassisColor;

            // decal
            _decalSprite = xSprite.CreateFromSpritesheet(decalSpriteName, "ss_objects", assets);
            _decalSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _decalSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _decalSprite.Layer = 0.7f;
            // A DecalType of -1 or lower means no decal; the sprite is still created but drawn
            // transparent.
            _decalSprite.Color = (data.DecalType > -1) ? data.DecalColor : Color.Transparent;

            // Scale that makes the chassis 80 wide: a 160-pixel-wide source gives 0.5. The decal
            // shares this scale so it stays aligned with the chassis.
            _spriteScale = 80f / _chassisSprite.SourceRectangle.Width;
            _chassisSprite.Scale = _spriteScale;
            _decalSprite.Scale = _spriteScale;

            // wheels
            xSpritesheet spritesheet = assets.GetSpritesheet("ss_objects");

            string wheelSpriteName = "obj_wheel_" + gxVehicleIconWidget.GetFileNameSuffix(VehicleType);
            Rectangle wheelRect = spritesheet.SourceRects[wheelSpriteName];
            // Wheel size relative to 32 pixels, taken from the type-specific wheel image even
            // though rim and base sprites are what gets drawn. A 48-pixel wheel gives 1.5, and
            // with a chassis scale of 0.5 the wheels are drawn at 0.75.
            float wheelScale = wheelRect.Width / 32f;
            for (int i = 0; i < 4; ++i)
            {
                // Indices 0 and 1 are rims and 2 and 3 the base wheels beneath them; the Position
                // setter relies on this split.
                if (i < 2)
                    _wheelSprites[i] = xSprite.CreateFromSpritesheet(rimSpriteName, "ss_objects", assets);
                else
                    _wheelSprites[i] = xSprite.CreateFromSpritesheet("obj_wheel_base", "ss_objects", assets);

                _wheelSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _wheelSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _wheelSprites[i].Layer = (i >= 2) ? 0.4f : 0.5f;
                _wheelSprites[i].Scale = wheelScale * _spriteScale;
                _wheelSprites[i].Color = (i >= 2) ? data.WheelBaseColor : data.WheelRimColor;
            }

            // bg
            _bgSprite = xSprite.CreateFromSpritesheet("misc_metro_widget", "ss_other", assets);
            _bgSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _bgSprite.VerticalAlignment = xVerticalAlignment.Middle;
            // Layers run background 0.89, chassis 0.8, decal 0.7, rims 0.5, bases 0.4; which one
            // appears in front depends on the caller's SpriteBatch sort mode.
            _bgSprite.Layer = 0.89f;
            _bgSprite.Color = Color.White;
        }

        public void Draw(SpriteBatch sb)
        {
            // When hidden nothing is drawn, but the Position setter still moves every sprite.
            if (IsVisible)
            {
                _bgSprite.Draw(sb);
                _chassisSprite.Draw(sb);

                _decalSprite.Draw(sb);

                _wheelSprites[0].Draw(sb);
                _wheelSprites[1].Draw(sb);
                _wheelSprites[2].Draw(sb);
                _wheelSprites[3].Draw(sb);
            }
        }
    }
}
