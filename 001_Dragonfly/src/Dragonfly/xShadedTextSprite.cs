/*
 * Draws a string over a background xNullSprite sized to the measured text plus Padding on each
 * side. Setting the font, text or text alignment calls measure, which recomputes the size, the
 * background's dimensions and the text Origin. Position moves text, shade and background together,
 * and shade alignment goes straight to the background.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Dragonfly
{
	public class xShadedTextSprite
	{
		public Color			Color = Color.Black;
		public float			Rotation;
		public float			Scale = 1f;
		public Vector2			Origin;
		public Vector2			Padding;
		public float			Layer = 1f;
		public SpriteEffects	Effects;

		private Vector2		_shadePosition;
		private Vector2		_textPosition;
		private string		_text = string.Empty;
		private Vector2		_dimensions;
		private SpriteFont	_font;
		private xHorizontalAlignment	_textHorizontalAlignment;
		private xVerticalAlignment		_textVerticalAlignment;
		private xHorizontalAlignment	_shadeHorizontalAlignment;
		private xVerticalAlignment		_shadeVerticalAlignment;
		private xNullSprite				_background;

		public SpriteFont Font {
			set {
				_font = value;
				measure();
			}
		}

		public string Text {
			get {
				return _text;
			}
			set {
				_text = value;
				measure();
			}
        }

        public Vector2 Position
        {
            get
            {
				return _shadePosition;
			}
			set {
				_shadePosition = value;
				_textPosition = value;
				_background.Position = value;
			}
		}

		public Vector2 Dimensions {
			get {
				return _dimensions;
			}
		}

		public xHorizontalAlignment TextHorizontalAlignment {
			get {
				return _textHorizontalAlignment;
			}
			set {
				_textHorizontalAlignment = value;
				measure();
			}
		}

		public xVerticalAlignment TextVerticalAlignment {
			get {
				return _textVerticalAlignment;
			}
			set {
				_textVerticalAlignment = value;
				measure();
			}
		}

		public xHorizontalAlignment ShadeHorizontalAlignment {
			get {
				return _shadeHorizontalAlignment;
			}
			set {
				_shadeHorizontalAlignment = value;
				_background.HorizontalAlignment = value;
			}
		}

		public xVerticalAlignment ShadeVerticalAlignment {
			get {
				return _shadeVerticalAlignment;
			}
			set {
				_shadeVerticalAlignment = value;
				_background.VerticalAlignment = value;
			}
		}

		public xShadedTextSprite(SpriteFont font) {
			_font = font;
			// Nothing is measured yet, so Dimensions and the background size stay zero until Text,
			// Font or a text alignment is set.
			_background = new xNullSprite();
		}

		public void Draw(SpriteBatch sb) {
			// The background is queued before the text so the text is drawn over it.
			_background.Draw(sb);
			sb.DrawString(_font, _text, _textPosition, Color, Rotation, Origin, Scale, Effects, Layer);
		}

		private void measure() {
			_dimensions = _font.MeasureString(_text);

			// Padding is applied on both sides but only read here, so changing Padding takes
			// effect at the next measure.
			_background.Width = (int)(_dimensions.X + Padding.X * 2f);
			_background.Height = (int)(_dimensions.Y + Padding.Y * 2f);

			// Center puts the origin at half the width, Left at 0 and any other value at the full
			// width; a 120-pixel string centered gets Origin.X 60.
			if(_textHorizontalAlignment == xHorizontalAlignment.Center)
				Origin.X = _dimensions.X * 0.5f;
			else
				Origin.X = _textHorizontalAlignment == xHorizontalAlignment.Left ? 0f : _dimensions.X;

			if(_textVerticalAlignment == xVerticalAlignment.Middle)
				Origin.Y = _dimensions.Y * 0.5f;
			else
				Origin.Y = _textVerticalAlignment == xVerticalAlignment.Top ? 0f : _dimensions.Y;
		}
	}
}
