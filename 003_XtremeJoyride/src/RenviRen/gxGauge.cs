/*
 * Draws a dial gauge made of a needle, a red indicator square and a label, and maps a 0–1 Value
 * onto the needle's rotation. The Position setter moves all three parts together, keeping the
 * label 10 px below the pivot.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Dragonfly;

namespace RenviRen
{
	public class gxGauge
	{
		private xSprite _needleSprite;
		private xNullSprite _indSprite;
		private xTextSprite _label;

		public float Value
		{
			// Value 1 gives rotation 0 and value 0 gives −π; the getter inverts this, so rotation
			// −π/2 reads back as 0.5.
			get { return 1f - _needleSprite.Rotation / -xMath.PI; }
			set { _needleSprite.Rotation = -xMath.PI * (1f - value); }
		}

		public bool IsIndicatorActive
		{
			// Active means alpha above 1; the setter hides the square with fully transparent red
			// rather than removing it.
			get { return _indSprite.Color.A > 1; }
			set { _indSprite.Color = (value) ? Color.Red : Color.Red * 0f; }
		}

		public Vector2 Position
		{
			set
			{
				_needleSprite.Position = value;
				_indSprite.Position = value;
				// Bottom-aligned at 10 px below the pivot, so the text ends just under the needle.
				_label.Position = value + new Vector2(0, 10);
			}
		}

		public gxGauge(Vector2 position, string label, xAssetManager assets)
		{
			_needleSprite = xSprite.CreateFromSpritesheet("ui_needle_aux_0", "ss_huds", assets);
			_needleSprite.HorizontalAlignment = xHorizontalAlignment.Left;
			_needleSprite.VerticalAlignment = xVerticalAlignment.Middle;
			_needleSprite.Layer = 0.2f;
			_needleSprite.Color = new Color(50, 50, 50);
			_needleSprite.Position = position;
			
			_indSprite = new xNullSprite();
			_indSprite.HorizontalAlignment = xHorizontalAlignment.Center;
			_indSprite.VerticalAlignment = xVerticalAlignment.Middle;
			_indSprite.Width = 30;
			_indSprite.Height = 30;
			_indSprite.Position = position;

			_label = new xTextSprite("mainfont_24", gxAssets.Common);
			_label.HorizontalAlignment = xHorizontalAlignment.Center;
			_label.VerticalAlignment = xVerticalAlignment.Bottom;
			_label.Color = new Color(50, 50, 50);
			_label.Text = label;
			_label.Position = position + new Vector2(0, 10);
		}
		
		public void Draw(SpriteBatch sb)
		{
			_needleSprite.Draw(sb);
			_indSprite.Draw(sb);
			_label.Draw(sb);
		}
	}
}
