/*
 * A sprite whose texture is loaded from xCore.CoreContent as "Graphics/x_null" and whose drawn
 * size is set through Width and Height.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dragonfly
{
    public class xNullSprite : xSprite
    {
        #region Fields

        Texture2D _sharedTexture;
        Vector2 _nullScale;

        #endregion
        
        #region Properties

        /// <summary>
        /// Setting Width or Height changes only the source rectangle's size and re-centres the
        /// origin for the current alignment; Scale is untouched.
        /// </summary>
        public int Width
        {
            get { return SourceRectangle.Width; }
            set 
            {
                SourceRectangle.Width = value;
                RefreshOrigin();
            }
        }
        public int Height
        {
            get { return SourceRectangle.Height; }
            set
            {
                SourceRectangle.Height = value;
                RefreshOrigin();
            }
        }

        #endregion

        #region Constructors

        public xNullSprite()
        {
            if (_sharedTexture == null)
                _sharedTexture = xCore.CoreContent.Load<Texture2D>("Graphics/x_null");
            Texture = _sharedTexture;
        }

        #endregion
    }
}
