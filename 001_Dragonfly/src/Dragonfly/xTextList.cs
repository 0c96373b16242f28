/*
 * Keeps a fixed array of text sprites laid out in a line: item i sits at Position + Spacing * i.
 * The Position and Spacing setters and SetX/SetY recompute the sprites' positions. The other
 * setters copy one value to every sprite.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Dragonfly
{
	public class xTextList
	{
		private xTextSprite[]	_sprites;
		private Vector2			_position;
		private Vector2			_spacing;

		public xTextSprite this[int index] {
			get {
				return _sprites[index];
			}
		}

		public Vector2 Position
        {
            get
            {
				return _position;
			}
			set {
				_position = value;
				for(int i = 0; i < _sprites.Length; i++) {
					// With position (10,20) and spacing (0,30), item 2 lands at (10,80).
					_sprites[i].Position = _position + _spacing * i;
				}
			}
		}

		public Vector2 Spacing {
            get
            {
				return _spacing;
			}
			set {
				_spacing = value;
				for(int i = 0; i < _sprites.Length; i++) {
					_sprites[i].Position = _position + _spacing * i;
				}
			}
		}

		public xHorizontalAlignment HorizontalAlignment {
			set {
				for(int i = 0; i < _sprites.Length; i++) {
					_sprites[i].HorizontalAlignment = value;
				}
			}
		}

		public xVerticalAlignment VerticalAlignment {
			set {
				for(int i = 0; i < _sprites.Length; i++) {
					_sprites[i].VerticalAlignment = value;
				}
			}
		}

		public float Rotation {
			set {
				for(int i = 0; i < _sprites.Length; i++) {
					_sprites[i].Rotation = value;
				}
			}
		}

        public Color Color
        {
            get
            {
                // Reads only the first sprite, so a list with no items throws here.
                return _sprites[0].Color;
            }
            set
            {
                for (int i = 0; i < _sprites.Length; i++)
                {
                    _sprites[i].Color = value;
                }
            }
        }

		public float Layer {
			set {
				for(int i = 0; i < _sprites.Length; i++) {
					_sprites[i].Layer = value;
				}
			}
		}

		public float Scale {
			set {
				for(int i = 0; i < _sprites.Length; i++) {
					_sprites[i].Scale = value;
				}
			}
		}

		public SpriteEffects Effects {
			set {
				for(int i = 0; i < _sprites.Length; i++) {
					_sprites[i].Effects = value;
				}
			}
		}

		public Vector2 Dimensions {
            get
            {
				// Adds up both the widths and the heights of all items, whatever direction the
				// list runs.
				Vector2 d = Vector2.Zero;

				for(int i = 0; i < _sprites.Length; i++) {
					d.X += _sprites[i].Dimensions.X;
					d.Y += _sprites[i].Dimensions.Y;
                }

				return d;
            }
        }

        public xTextList(SpriteFont font, int numItems)
        {
            // Sprites start at the default position until Position or Spacing is set.
            _sprites = new xTextSprite[numItems];
            for (int i = 0; i < _sprites.Length; i++)
            {
                _sprites[i] = new xTextSprite(font);
            }
		}

        public xTextList(string fontName, xAssetManager assets, int numItems)
        {
            _sprites = new xTextSprite[numItems];
            for (int i = 0; i < _sprites.Length; i++)
            {
                _sprites[i] = new xTextSprite(fontName, assets);
            }
		}

        public void Draw(SpriteBatch sb)
        {
            for (int i = 0; i < _sprites.Length; i++)
            {
                _sprites[i].Draw(sb);
            }
		}

		public void SetX(float x) {
			_position.X = x;

			for(int i = 0; i < _sprites.Length; i++) {
				// Only the X axis is laid out again; each Y keeps its value.
				_sprites[i].Position.X = _position.X + i * _spacing.X;
			}
		}

		public void SetY(float y) {
			_position.Y = y;

			for(int i = 0; i < _sprites.Length; i++) {
				_sprites[i].Position.Y = _position.Y + i * _spacing.Y;
			}
		}

		public void SetAlpha(byte value) {
			for(int i = 0; i < _sprites.Length; i++) {
				// Only alpha changes; each sprite keeps its RGB.
				_sprites[i].Color.A = value;
			}
		}
	}
}
