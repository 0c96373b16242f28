/*
 * Draws text held in a StringBuilder, with optional word wrapping and an origin derived from
 * alignment. The Text setter replaces the text, wraps it with ProcessWrap when wrapping is on,
 * then calls measure to refresh Dimensions and Origin. Turning wrapping off runs RemoveWrap to
 * join the lines again. The constructors do not measure, so Origin and Dimensions stay zero until
 * Text or an alignment is set.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Dragonfly
{
	public class xTextSprite : xEntity
	{
		public Color			Color = Color.Black;
		public float			Rotation;
        public float			Scale = 1f;
		public Vector2			Origin;
		public float			Layer = 1f;
		public SpriteEffects	Effects;
        public	float			MaxWidth = 100f; //the Text will wrap at this width

        protected StringBuilder	_text = new StringBuilder();
        protected Vector2				_dimensions;
        protected SpriteFont			_font;
        protected xHorizontalAlignment	_horizontalAlignment;
        protected xVerticalAlignment	_verticalAlignment;
		protected bool					_isWrapTextEnabled;

        //Change the SpriteFont asset that the text will use
        public SpriteFont		Font {
			set {
				_font = value;
				measure();
			}
		}

        //The Text display by this instance
        //Set a new string to change the text displayed
		public string			Text {
			get {
				return _text.ToString();
			}
			set {
                _text.Clear();
                _text.Append(value);
				// Wrapping is measured with the current font and MaxWidth; changing either later
				// does not rewrap the text.
				if(_isWrapTextEnabled) {
					string wrapped = xTextSprite.ProcessWrap(_text, _font, MaxWidth);
					_text.Clear();
					_text.Append(wrapped);
				}

				measure();
			}
        }

        //The X/Y Dimensions of the Text
		public Vector2			Dimensions {
            get {
				return _dimensions;
            }
        }

		public xHorizontalAlignment HorizontalAlignment {
			get {
				return _horizontalAlignment;
			}
			set {
				_horizontalAlignment = value;

				measure();
			}
		}

		public xVerticalAlignment VerticalAlignment {
			get {
				return _verticalAlignment;
			}
			set {
				_verticalAlignment = value;

				measure();
			}
		}

		public bool IsTextWrapEnabled {
			get {
				return _isWrapTextEnabled;
			}
			set {
				// The flag is set before Text is reassigned so the setter sees the new state.
				_isWrapTextEnabled = value;
				if(_isWrapTextEnabled == true) {
					Text = _text.ToString();
				} else {
					// RemoveWrap edits _text in place; the setter then clears it and writes back
					// the joined copy.
					Text = xTextSprite.RemoveWrap(_text).ToString();
				}
			}
		}

		public xTextSprite(SpriteFont font) {
			_font = font;
		}

		public xTextSprite(string fontName, xAssetManager assets) {
			_font = assets.GetFont(fontName);
		}

		public void Draw(SpriteBatch sb) {
            sb.DrawString(_font, _text, Position, Color, Rotation, Origin, Scale, Effects, Layer);
		}

        protected void measure()
        {
			_dimensions = _font.MeasureString(_text);

			// Center gives half the width, Left 0, any other value the full width; likewise
			// Middle, Top and bottom vertically. Dimensions (120,30) centered and middled give
			// Origin (60,15).
			if(_horizontalAlignment == xHorizontalAlignment.Center)
				Origin.X = _dimensions.X * 0.5f;
			else 
				Origin.X = _horizontalAlignment == xHorizontalAlignment.Left ? 0f : _dimensions.X;

			if(_verticalAlignment == xVerticalAlignment.Middle)
				Origin.Y = _dimensions.Y * 0.5f;
			else
				Origin.Y = _verticalAlignment == xVerticalAlignment.Top ? 0f : _dimensions.Y;
		}

		//Wrap the text to a specific width
		public void EnableTextWrapping(float width) {
			MaxWidth = width;
			IsTextWrapEnabled = true;
		}

		public void Refresh() {
        }

        public void ChangeFont(SpriteFont newFont)
        {
            // Does the same as the Font setter and does not rewrap text already wrapped with the
            // old font.
            _font = newFont;
            measure();
        }

		//Static method that wraps text.
        public static string ProcessWrap(StringBuilder text, SpriteFont font, float width)
        {
			string line = string.Empty;
			string returnString = string.Empty;
			string[] wordArray = text.ToString().Split(' ');

			foreach (String word in wordArray) {
				// Greedy wrapping: the line plus the next word is measured without the trailing
				// space. Because an empty line is still flushed, a first word wider than width
				// produces a leading blank line, and a word wider than width still gets its own
				// line.
				if (font.MeasureString(line + word).X > width) {
					returnString = returnString + line + '\n';
					line = string.Empty;
				}
				line = line + word + ' ';
			}

			return returnString + line;
		}

		//Static method that removes the wrapping
        public static StringBuilder RemoveWrap(StringBuilder text)
        {
            // Each line break follows a trailing space, so " \n" is joined first to avoid doubled
            // spaces; any other newline, including one in the input, becomes a space.
            return text.Replace(" \n", " ").Replace('\n', ' ');
        }
	}
}
