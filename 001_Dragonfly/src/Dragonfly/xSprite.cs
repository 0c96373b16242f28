/*
 * Draws a rectangle of a texture through SpriteBatch, using the sprite's position, rotation,
 * scale, color, effects and layer. Origin is the point the sprite is placed and rotated around,
 * and RefreshOrigin derives it from the source rectangle size and the two alignments. The
 * alignment setters call RefreshOrigin, but direct writes to SourceRectangle do not, so call it
 * after resizing. Constructors and factories fill the texture and rectangle from a whole texture,
 * an asset name or a spritesheet entry.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dragonfly
{
    public class xSprite : xEntity
    {
        #region Fields

        public Texture2D       Texture;
        public float           Scale = 1f;
        public float           Rotation;
        public float           Layer = 1f;
        public Vector2         Origin;
        public Color           Color = Color.White;
        public SpriteEffects   Effects;
        public Rectangle       SourceRectangle;

        protected xHorizontalAlignment _horizontalAlignment;
        /// <summary>
        /// Horizontal alignment keeps the enum's default value, while vertical starts at Top. A
        /// sprite from the parameterless constructor uses these until they are set.
        /// </summary>
        protected xVerticalAlignment _verticalAlignment = xVerticalAlignment.Top;

        #region Properties

        public virtual xHorizontalAlignment HorizontalAlignment 
        { 
            get { return _horizontalAlignment; }
            set
            {
                _horizontalAlignment = value;
                RefreshOrigin();
            }
        }

        public virtual xVerticalAlignment VerticalAlignment 
        {
            get { return _verticalAlignment; }
            set
            {
                _verticalAlignment = value;
                RefreshOrigin();
            }
        }

        #endregion

        #endregion

        #region Constructors

        public xSprite() {}

        /// <summary>
        /// InitializeFromTexture runs first with the default alignments; each alignment setter then
        /// refreshes the origin again. The final origin is the rectangle's centre.
        /// </summary>
        public xSprite(Texture2D texture)
        {
            Texture = texture;
            InitializeFromTexture();

            HorizontalAlignment = xHorizontalAlignment.Center;
            VerticalAlignment = xVerticalAlignment.Middle;
        }

        public xSprite(string textureName, xAssetManager assets)
        {
            Texture = assets.GetTex(textureName);
            Name = textureName;
            InitializeFromTexture();
            HorizontalAlignment = xHorizontalAlignment.Center;
            VerticalAlignment = xVerticalAlignment.Middle;
        }

        public xSprite(Texture2D texture, float scale) : 
            this(texture)
        {
             Scale = scale;
        }

        /// <summary>
        /// The chained constructor first sizes to the full texture. These lines then replace the
        /// rectangle and refresh the origin for it.
        /// </summary>
        public xSprite(Texture2D texture, 
                      int left, 
                      int top, 
                      int width, 
                      int height) : 
            this(texture)
        {
            SourceRectangle.X = left;
            SourceRectangle.Y = top;
            SourceRectangle.Width = width;
            SourceRectangle.Height = height;
            RefreshOrigin();
        }

        public xSprite(Texture2D texture, 
                      Rectangle sourceRectangle) : 
            this(texture)
        {
            SourceRectangle = sourceRectangle;
            RefreshOrigin();
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Requires Texture to be set. After Dispose, Texture is null and this throws
        /// NullReferenceException.
        /// </summary>
        public void InitializeFromTexture()
        {
            SourceRectangle.Width = Texture.Width;
            SourceRectangle.Height = Texture.Height;
            RefreshOrigin();
        }

        public virtual void Draw(SpriteBatch sb)
        {
            sb.Draw(Texture,
                    Position,
                    SourceRectangle,
                    Color,
                    Rotation,
                    Origin,
                    Scale,
                    Effects,
                    Layer);
        }

        /// <summary>
        /// Example with a 64x48 rectangle: Center and Middle give Origin (32,24), and Right and
        /// Bottom give (64,48). Values outside the listed cases leave that Origin axis unchanged.
        /// </summary>
        public void RefreshOrigin()
        {
            switch (_horizontalAlignment)
            {
                case xHorizontalAlignment.Left: 
                    Origin.X = 0; break;

                case xHorizontalAlignment.Center:
                    Origin.X = SourceRectangle.Width * (.5f); break;

                case xHorizontalAlignment.Right: 
                    Origin.X = SourceRectangle.Width; break;

                default: break;
            }

            switch (_verticalAlignment)
            {
                case xVerticalAlignment.Top:
                    Origin.Y = 0; break;

                case xVerticalAlignment.Middle: 
                    Origin.Y = SourceRectangle.Height * (.5f); break;

                case xVerticalAlignment.Bottom: 
                    Origin.Y = SourceRectangle.Height; break;
                   
                default: break;
            }
        }

        /// <summary>
        /// Just to add something that resembles RAII. <br></br>On disbanding a xSprite you need to release the texture.
        /// The texture itself stays alive: the content, its spritesheet or clones may share it.
        /// </summary>
        public void Dispose()
        {
            Texture = null;
        }

        /// <summary>
        /// A function that will pad this sprites SourceRectangle by the x and y components of vector padding
        /// </summary>
        /// <param name="padding">Vector2 where the x and y components corresponds to the horizontal and vertical padding</param>
        public void Pad(Vector2 padding)
        {
            // Grows the rectangle around its centre: padding (10,6) moves X by -5 and Y by -3 and
            // adds 10 and 6 to the size. Odd values truncate, so (5,0) shifts X by 2 but widens by
            // 5. Origin is not refreshed.
            SourceRectangle.X -= (int)(padding.X * 0.5f);
            SourceRectangle.Y -= (int)(padding.Y * 0.5f);
            SourceRectangle.Width  += (int)padding.X;
            SourceRectangle.Height += (int)padding.Y;
        }

        /// <summary>
        /// Safe clone operation
        /// </summary>
        public xSprite Clone()
        {
            // Copies the field values into a plain xSprite that shares the same Texture reference.
            // Name and the alignment fields are not copied, but Origin is, so the clone draws the
            // same until RefreshOrigin runs on it.
            return new xSprite()
            {
                Texture        = this.Texture,
                SourceRectangle= this.SourceRectangle,
                Position      = this.Position,
                Rotation      = this.Rotation,
                Scale         = this.Scale,
                Layer         = this.Layer,
                Color         = this.Color,
                Origin        = this.Origin,
                Effects       = this.Effects,
                ID           = this.ID
            };
        }

        // Transform this sprite to be scaled relative to the back buffer.
        public void TransformScale(float referenceWidth)
        {
            // Example: a back buffer width of 1920 with reference 1280 gives Scale 1.5.
            Scale = xCore.Settings.BackBufferWidth / referenceWidth;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Unlike the overload below, this sets no alignment, so the origin follows the default
        /// alignments. The sprite name must exist in SourceRects.
        /// </summary>
        public static xSprite CreateFromSpritesheet(string spriteName, 
                                                   string spritesheetName, 
                                                   xAssetManager assets)
        {
            xSpritesheet sheet = assets.GetSpritesheet(spritesheetName);

            xSprite sprite = new xSprite()
            {
                Name = spriteName,
                Texture = sheet.Texture,
                SourceRectangle = sheet.SourceRects[spriteName]
            };
            sprite.RefreshOrigin();

            return sprite;
        }

        public static xSprite CreateFromSpritesheet(string spriteName, xSpritesheet spritesheet)
        {
            // Initializers run in order, so the alignment setters already refresh the origin after
            // SourceRectangle is assigned.
            xSprite sprite = new xSprite()
            {
                Name = spriteName,
                Texture = spritesheet.Texture,
                SourceRectangle = spritesheet.SourceRects[spriteName],
                HorizontalAlignment = xHorizontalAlignment.Center,
                VerticalAlignment = xVerticalAlignment.Middle
            };
            sprite.RefreshOrigin();

            return sprite;
        }
        #endregion

    }
}
