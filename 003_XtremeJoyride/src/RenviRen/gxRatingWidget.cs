/*
 * Draws a star rating as a row or column of slots using only two sprites: a fill sprite and a
 * border sprite. Each slot's position is computed and drawn in turn. Every slot gets a border.
 * Slots below NumStarsAchieved are filled with the star colour, and the NumStarsSupplementary
 * slots after them are filled OrangeRed. The span between the first and last star centres is kept
 * in _width. updateLayout uses it to shift the starting point for centre or right alignment along
 * the stacking axis.
 */
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dragonfly;

namespace RenviRen
{
    public class gxRatingWidget
    {
        #region properties

        /// <summary>
        /// Lateral stacks stars downward along Y. Any other value lays them out along X.
        /// </summary>
        private xOrientation _orientation;
        private xHorizontalAlignment _alignment;
        private Vector2 _starPosition;
        private Vector2 _position;
        /// <summary>
        /// Stars filled in the main colour.
        /// </summary>
        private int _numStarsAchieved;
        /// <summary>
        /// Extra stars drawn after the achieved ones in OrangeRed. Together the two counts give how
        /// many slots are filled.
        /// </summary>
        private int _numSupplementalStars;
        /// <summary>
        /// Index 0 is the fill and index 1 is the border. Draw repositions and redraws each of them
        /// once per slot.
        /// </summary>
        private xSprite[] _starSprites = new xSprite[2];
        private int _numStarsAvailable = 5;
        private Color _starColor = Color.Gold;
        private Color _borderColor = Color.White;
        private const float _starSpacing = 32;
        /// <summary>
        /// The distance from the first star centre to the last, for example 32 × (5 − 1) = 128 for
        /// five stars.
        /// </summary>
        private float _width;

        public xHorizontalAlignment Alignment 
        {
            get { return _alignment; }
            set 
            {
                _alignment = value;
                updateLayout();
            }
        }

        public xOrientation Orientation
        {
            get { return _orientation; }
            // This setter does not recompute the layout, so set Orientation before Position or
            // Alignment for centring to use the right axis.
            set { _orientation = value; }
        }

        public Vector2 Position
        {
            get { return _position; }
            set
            {
                _position = value;
                updateLayout();
            }
        }

        public byte Opacity
        {
            // Reads the fill sprite's alpha. Draw reuses this value on every slot when it rebuilds
            // the fill colour.
            get { return _starSprites[0].Color.A; }
            set 
            { 
                _starSprites[0].Color.A = value;
                _starSprites[1].Color.A = value;
            }
        }

        public float Layer
        {
            get { return _starSprites[0].Layer; }
            set
            {
                _starSprites[0].Layer = value;
                _starSprites[1].Layer = value;
            }
        }

        public Color StarColor
        {
            set
            {
                _starColor = value;
                // Assigning the whole colour also replaces the fill alpha with value's alpha,
                // which changes what Opacity returns.
                _starSprites[0].Color = value;
            }
        }

        public Color BorderColor
        {
            set 
            {
                _borderColor = value;
                _starSprites[1].Color = _borderColor;
            }
        }
        
        public int NumStarsAchieved 
        {
            get { return _numStarsAchieved; }
            set { _numStarsAchieved = value; }
        }

        public int NumStarsSupplementary
        {
            get { return _numSupplementalStars; }
            set { _numSupplementalStars = value; }
        }

        public float Width
        {
            get { return _width; }
        }
        
        #endregion
        #region creation

        public gxRatingWidget(xAssetManager assets)
        {
            _starSprites[0] = xSprite.CreateFromSpritesheet("ui_star_back", "ss_common", assets);
            _starSprites[0].HorizontalAlignment = xHorizontalAlignment.Center;
            _starSprites[0].VerticalAlignment = xVerticalAlignment.Middle;
            _starSprites[0].Color = Color.Gold;
            _starSprites[0].Scale = 0.95f;
            _starSprites[0].Layer = 0.5f;

            _starSprites[1] = xSprite.CreateFromSpritesheet("ui_star_border", "ss_common", assets);
            _starSprites[1].HorizontalAlignment = xHorizontalAlignment.Center;
            _starSprites[1].VerticalAlignment = xVerticalAlignment.Middle;
            _starSprites[1].Color = Color.White;
            _starSprites[1].Layer = 0.4f;

            // The width is computed for the default of five available stars.
            _width = _starSpacing * (_numStarsAvailable - 1);
        }

        public gxRatingWidget(int numStarsAchieved, xAssetManager assets)
            : this(assets)
        {
            _numStarsAchieved = numStarsAchieved;
        }

        public gxRatingWidget(int numStarsAchieved, int numStarsAvailable, xAssetManager assets)
            : this(assets)
        {
            _numStarsAchieved = numStarsAchieved;
            _numStarsAvailable = numStarsAvailable;
            // The width is recomputed for the custom star count. It only affects placement after
            // Position or Alignment is next set.
            _width = _starSpacing * (_numStarsAvailable - 1);
        }

        #endregion
        #region usage

        public void Draw(SpriteBatch sb)
        {
            for (int i = 0; i < _numStarsAvailable; ++i)
            {
                // Both sprites go back to the start point on each pass, so only the offset along
                // the stacking axis has to be added.
                _starSprites[0].Position = _starPosition;
                _starSprites[1].Position = _starPosition;
                // For example, with 2 achieved, 1 supplementary and 5 available: slots 0 and 1 use
                // the star colour, slot 2 is OrangeRed, and slots 3 and 4 show only a border.
                if (i < (_numStarsAchieved+_numSupplementalStars))
                {
                    if (_orientation == xOrientation.Lateral)
                    {
                        _starSprites[0].Position.Y = _starPosition.Y + i * _starSpacing;
                    }
                    else
                    {
                        _starSprites[0].Position.X = _starPosition.X + i * _starSpacing;
                    }
                    _starSprites[0].Color = new Color((i >= _numStarsAchieved) ?
                        Color.OrangeRed : _starColor, Opacity);
                    _starSprites[0].Draw(sb);
                }
                if (_orientation == xOrientation.Lateral)
                {
                    _starSprites[1].Position.Y = _starPosition.Y + i * _starSpacing;
                }
                else
                {
                    _starSprites[1].Position.X = _starPosition.X + i * _starSpacing;
                }
                // The border is drawn for every available slot, filled or not.
                _starSprites[1].Draw(sb);
            }
        }

        private void updateLayout()
        {
            if (_alignment == xHorizontalAlignment.Left)
            {
                // Left alignment starts the first star exactly at Position.
                _starPosition = _position;
            }
            else if (_alignment == xHorizontalAlignment.Center)
            {
                if (_orientation != xOrientation.Lateral)
                {
                    // Centre alignment shifts the start back by half the span, for example 100 −
                    // 128 / 2 = 36 with five stars.
                    _starPosition.X = _position.X - _width / 2;
                    _starPosition.Y = _position.Y;
                }
                else
                {
                    _starPosition.X = _position.X;
                    _starPosition.Y = _position.Y - _width / 2;
                }
            }
            else
            {
                if (_orientation != xOrientation.Lateral)
                {
                    // Any other alignment puts the last star at Position by shifting the start
                    // back by the full span.
                    _starPosition.X = _position.X - _width;
                    _starPosition.Y = _position.Y;
                }
                else
                {
                    _starPosition.X = _position.X;
                    _starPosition.Y = _position.Y - _width;
                }
            }
        }

        #endregion
    }
}
