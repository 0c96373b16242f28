/*
 * Two touch buttons, one drawn from sprites and one from a line of text, that keep the base
 * class's hit rectangle in step with what is drawn. Every setter that moves, realigns, resizes or
 * swaps the visual rebuilds the hit rect from the visual's anchor point and size, so the base
 * class tests touches against what is on screen. Update reacts only when CurrentState differs from
 * PreviousState and must run before base.Update, which copies CurrentState into PreviousState and
 * so hides the change. The sprite button registers with its screen as a touch button, and the text
 * button as a tap button.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dragonfly
{
	/// <summary>
	/// Create a sprite-based touch button
	/// </summary>
	public class xSpriteTouchButton : xTouchButton
	{
		/// <summary>
		/// Every constructor sets the normal sprite, and the hit rect and Position are derived from
		/// it. The pressed and disabled sprites are optional, may be null, and follow its position,
		/// color and scale.
		/// </summary>
		private xSprite _normalSprite;
		public xSprite Sprite
		{
			get { return _normalSprite; }
		}
		private xSprite _pressedSprite;
		private xSprite _disabledSprite;

		public Color EnabledColor = new Color(255, 255, 255);
		public Color PressedColor = new Color(255, 255, 255);
		public Color DisabledColor = new Color(80, 80, 80);
		public byte Alpha = 255;

		/// <summary>
		/// All sprites share one position. The hit rect is rebuilt afterwards because its corner
		/// depends on this value and on the normal sprite's alignment.
		/// </summary>
		public Vector2 Position
		{
			get { return _normalSprite.Position; }
			set
			{
				_normalSprite.Position = value;
				if (_pressedSprite != null)
					_pressedSprite.Position = value;
				if (_disabledSprite != null)
					_disabledSprite.Position = value;
				updateHitRect();
			}
		}

		/// <summary>
		/// Write-only. The alignment decides which point of the sprite sits at Position, so the hit
		/// rect moves with it. For example, Right puts the rect to the left of Position.
		/// </summary>
		public xHorizontalAlignment HorizontalAlignment
		{
			set
			{
				if (_pressedSprite != null)
					_pressedSprite.HorizontalAlignment = value;
				if (_disabledSprite != null)
					_disabledSprite.HorizontalAlignment = value;
				_normalSprite.HorizontalAlignment = value;
				updateHitRect();
			}
		}

		public xVerticalAlignment VerticalAlignment
		{
			set
			{
				if (_pressedSprite != null)
					_pressedSprite.VerticalAlignment = value;
				if (_disabledSprite != null)
					_disabledSprite.VerticalAlignment = value;
				_normalSprite.VerticalAlignment = value;
				updateHitRect();
			}
		}

		/// <summary>
		/// With Left/Top alignment, Position is the top-left corner. The hit rect takes its size
		/// from the source rectangle here, but its X and Y stay at zero until Position is assigned.
		/// A 100x50 texture placed at (200,300) gives the rect (200,300,100,50).
		/// </summary>
		public xSpriteTouchButton(Texture2D tex, xScreen parent)
			: base(parent, true)
		{
			_normalSprite = new xSprite(tex);
			_normalSprite.HorizontalAlignment = xHorizontalAlignment.Left;
			_normalSprite.VerticalAlignment = xVerticalAlignment.Top;
			_normalSprite.Layer = 0.1f;
			_hitRect.Width = _normalSprite.SourceRectangle.Width;
			_hitRect.Height = _normalSprite.SourceRectangle.Height;
		}

		public xSpriteTouchButton(Texture2D tex, Vector2 position, xScreen parent)
			: this(tex, parent)
		{
			Position = position;
		}

		/// <summary>
		/// The pressed sprite's position is not copied here. Assigning Position afterwards places
		/// all sprites together.
		/// </summary>
		public xSpriteTouchButton(Texture2D normalTex, Texture2D pressedTex, xScreen parent)
			: this(normalTex, parent)
		{
			_pressedSprite = new xSprite(pressedTex);
			_pressedSprite.HorizontalAlignment = xHorizontalAlignment.Left;
			_pressedSprite.VerticalAlignment = xVerticalAlignment.Top;
			_pressedSprite.Layer = 0.1f;
		}

		public xSpriteTouchButton(string normalTexName, xSpritesheet spritesheet, xScreen parent)
			: base(parent, true)
		{
			_normalSprite = xSprite.CreateFromSpritesheet(normalTexName, spritesheet);
			_normalSprite.HorizontalAlignment = xHorizontalAlignment.Left;
			_normalSprite.VerticalAlignment = xVerticalAlignment.Top;
			_normalSprite.Layer = 0.1f;
			_hitRect.Width = _normalSprite.SourceRectangle.Width;
			_hitRect.Height = _normalSprite.SourceRectangle.Height;
		}

		public xSpriteTouchButton(string normalTexName, string pressedTexName, xSpritesheet spritesheet, xScreen parent)
			: this(normalTexName, spritesheet, parent)
		{
			_pressedSprite = xSprite.CreateFromSpritesheet(pressedTexName, spritesheet);
			_pressedSprite.HorizontalAlignment = xHorizontalAlignment.Left;
			_pressedSprite.VerticalAlignment = xVerticalAlignment.Top;
			_pressedSprite.Layer = 0.1f;
		}

		/// <summary>
		/// DisabledColor becomes white so that Disable tints the dedicated disabled art with white
		/// instead of the default dark gray.
		/// </summary>
		public xSpriteTouchButton(string normalTexName, string pressedTexName, string disabledTexName, xSpritesheet spritesheet, xScreen parent)
			: this(normalTexName, spritesheet, parent)
		{
			_pressedSprite = xSprite.CreateFromSpritesheet(pressedTexName, spritesheet);
			_pressedSprite.HorizontalAlignment = xHorizontalAlignment.Left;
			_pressedSprite.VerticalAlignment = xVerticalAlignment.Top;
			_pressedSprite.Layer = 0.1f;
			_disabledSprite = xSprite.CreateFromSpritesheet(disabledTexName, spritesheet);
			_disabledSprite.HorizontalAlignment = xHorizontalAlignment.Left;
			_disabledSprite.VerticalAlignment = xVerticalAlignment.Top;
			_disabledSprite.Layer = 0.1f;
			DisabledColor = Color.White;
		}

		/// <summary>
		/// Pressing shrinks the normal sprite to 0.85 and/or recolors it, depending on both the
		/// per-button and global flags. The other sprites then copy its color and scale, so
		/// whichever one Draw picks looks consistent. They copy even when both flags are off.
		/// </summary>
		public override void Update()
		{
			if (CurrentState != PreviousState)
			{
				if (IsPressScaleEnabled && IsGlobalPressScaleEnabled)
					_normalSprite.Scale = (CurrentState == xButtonState.Pressed) ? 0.85f : 1.0f;
				if (IsPressColorEnabled && IsGlobalPressColorEnabled)
					_normalSprite.Color = (CurrentState == xButtonState.Pressed) ? PressedColor : EnabledColor;
				if (_pressedSprite != null)
				{
					_pressedSprite.Color = _normalSprite.Color;
					_pressedSprite.Scale = _normalSprite.Scale;
				}
				if (_disabledSprite != null)
				{
					_disabledSprite.Color = _normalSprite.Color;
					_disabledSprite.Scale = _normalSprite.Scale;
				}
			}
			base.Update();
		}

		/// <summary>
		/// The disabled sprite is used only when the button is disabled and that sprite exists.
		/// Otherwise the pressed sprite is used while pressed, if present, and the normal sprite in
		/// all other cases. Without a disabled sprite, a disabled button draws the normal sprite
		/// tinted with DisabledColor.
		/// </summary>
		public void Draw(SpriteBatch sb)
		{
			if (IsEnabled || _disabledSprite == null)
			{
				if (_pressedSprite == null)
					_normalSprite.Draw(sb);
				else if (CurrentState == xButtonState.Pressed)
					_pressedSprite.Draw(sb);
				else _normalSprite.Draw(sb);
			}
			else _disabledSprite.Draw(sb);
		}

		/// <summary>
		/// Because IsEnabled was just set, the ternary always yields EnabledColor. The disabled
		/// sprite's color is left as it was.
		/// </summary>
		public void Enable()
		{
			IsEnabled = true;
			_normalSprite.Color = (IsEnabled) ? EnabledColor : DisabledColor;
			if (_pressedSprite != null)
				_pressedSprite.Color = _normalSprite.Color;
		}

		public void Enable(Color enabledColor)
		{
			IsEnabled = true;
			EnabledColor = enabledColor;
			_normalSprite.Color = (IsEnabled) ? EnabledColor : DisabledColor;
			if (_pressedSprite != null)
				_pressedSprite.Color = _normalSprite.Color;
			if (_disabledSprite != null)
				_disabledSprite.Color = _normalSprite.Color;
		}

		/// <summary>
		/// The base class ignores touches while IsEnabled is false, so the button stays Released.
		/// Its sprites take DisabledColor.
		/// </summary>
		public void Disable()
		{
			IsEnabled = false;
			_normalSprite.Color = (IsEnabled) ? EnabledColor : DisabledColor;
			if (_pressedSprite != null)
				_pressedSprite.Color = _normalSprite.Color;
			if (_disabledSprite != null)
				_disabledSprite.Color = _normalSprite.Color;
		}

		/// <summary>
		/// Copies the normal sprite's position, so this can be called after the button is placed.
		/// Alignment is set to Left/Top instead of being copied, so it must be set again if the
		/// button uses another alignment.
		/// </summary>
		public void InitPressedSprite(string pressedTexName, xSpritesheet spritesheet)
		{
			_pressedSprite = xSprite.CreateFromSpritesheet(pressedTexName, spritesheet);
			_pressedSprite.HorizontalAlignment = xHorizontalAlignment.Left;
			_pressedSprite.VerticalAlignment = xVerticalAlignment.Top;
			_pressedSprite.Layer = 0.1f;
			_pressedSprite.Position = _normalSprite.Position;
		}

		public void InitDisabledSprite(string disabledTexName, xSpritesheet spritesheet)
		{
			_disabledSprite = xSprite.CreateFromSpritesheet(disabledTexName, spritesheet);
			_disabledSprite.HorizontalAlignment = xHorizontalAlignment.Left;
			_disabledSprite.VerticalAlignment = xVerticalAlignment.Top;
			_disabledSprite.Layer = 0.1f;
			_disabledSprite.Position = _normalSprite.Position;
			DisabledColor = Color.White;
		}

		/// <summary>
		/// Keeps the old sprite's alignment, layer and position, but not its color or scale. The
		/// hit rect is resized to the new source rectangle and moved. The pressed and disabled
		/// sprites are not changed.
		/// </summary>
		public void ChangeNormalSprite(string spriteName, xSpritesheet spritesheet)
		{
			xSprite oldSprite = _normalSprite;
			_normalSprite = xSprite.CreateFromSpritesheet(spriteName, spritesheet);
			_normalSprite.HorizontalAlignment = oldSprite.HorizontalAlignment;
			_normalSprite.VerticalAlignment = oldSprite.VerticalAlignment;
			_normalSprite.Layer = oldSprite.Layer;
			_normalSprite.Position = oldSprite.Position;
			_hitRect.Width = _normalSprite.SourceRectangle.Width;
			_hitRect.Height = _normalSprite.SourceRectangle.Height;
			updateHitRect();
		}

		/// <summary>
		/// Right alignment with pos.X 400 and width 100 gives X = 300, and Center gives X = 350.
		/// The same rule applies vertically. _hitPosition is set to the rect's center.
		/// </summary>
		private void updateHitRect()
		{
			Vector2 pos = _normalSprite.Position;
			if (_normalSprite.HorizontalAlignment == xHorizontalAlignment.Left)
				_hitRect.X = (int)pos.X;
			else if (_normalSprite.HorizontalAlignment == xHorizontalAlignment.Right)
				_hitRect.X = (int)(pos.X - _normalSprite.SourceRectangle.Width);
			else _hitRect.X = (int)(pos.X - _normalSprite.SourceRectangle.Width * 0.5f);
			if (_normalSprite.VerticalAlignment == xVerticalAlignment.Top)
				_hitRect.Y = (int)pos.Y;
			else if (_normalSprite.VerticalAlignment == xVerticalAlignment.Bottom)
				_hitRect.Y = (int)(pos.Y - _normalSprite.SourceRectangle.Height);
			else _hitRect.Y = (int)(pos.Y - _normalSprite.SourceRectangle.Height * 0.5f);
			_hitPosition.X = _hitRect.X + _hitRect.Width * 0.5f;
			_hitPosition.Y = _hitRect.Y + _hitRect.Height * 0.5f;
		}
	}

	/// <summary>
	/// Create a text-based touch button; does entire hitrect
	/// </summary>
	public class xTextTouchButton : xTouchButton
	{
		/// <summary>
		/// Defaults are black text, gray when disabled and yellow while pressed.
		/// </summary>
		public Color EnabledColor = Color.Black;
		public Color DisabledColor = new Color(80, 80, 80);
		public Color PressedColor = Color.Yellow;

		public byte Alpha = 255;

		
		private xTextSprite _textSprite;
		public xTextSprite TextSprite
		{
			get { return _textSprite; }
		}

		/// <summary>
		/// The measured text size becomes the hit rect size. updateHitRect then re-anchors the rect
		/// to the new size and pads it again.
		/// </summary>
		public string Text
		{
			get { return _textSprite.Text; }
			set
			{
				_textSprite.Text = value;
				_hitRect.Width = (int)_textSprite.Dimensions.X;
				_hitRect.Height = (int)_textSprite.Dimensions.Y;
				updateHitRect();
			}
		}

		public Vector2 Position
		{
			get { return _textSprite.Position; }
			set
			{
				_textSprite.Position = value;
				updateHitRect();
			}
		}

		public xHorizontalAlignment HorizontalAlignment
		{
			set
			{
				_textSprite.HorizontalAlignment = value;
				updateHitRect();
			}
		}

		public xVerticalAlignment VerticalAlignment
		{
			set
			{
				_textSprite.VerticalAlignment = value;
				updateHitRect();
			}
		}

		/// <summary>
		/// base(parent) registers this as a tap button. The initial hit rect size comes from
		/// whatever text the sprite holds when it is created.
		/// </summary>
		public xTextTouchButton(SpriteFont font, xScreen parent)
			: base(parent)
		{
			_textSprite = new xTextSprite(font);
			_textSprite.HorizontalAlignment = xHorizontalAlignment.Left;
			_textSprite.VerticalAlignment = xVerticalAlignment.Top;
			_textSprite.Layer = 0.1f;
			_hitRect.Width = (int)_textSprite.Dimensions.X;
			_hitRect.Height = (int)_textSprite.Dimensions.Y;
		}

		public xTextTouchButton(SpriteFont font, Vector2 position, xScreen parent)
			: this(font, parent)
		{
			Position = position;
		}

		public xTextTouchButton(string fontName, xAssetManager assets, xScreen parent)
			: base(parent)
		{
			SpriteFont font = assets.GetFont(fontName);

			_textSprite = new xTextSprite(font);
			_textSprite.HorizontalAlignment = xHorizontalAlignment.Left;
			_textSprite.VerticalAlignment = xVerticalAlignment.Top;
			_textSprite.Layer = 0.1f;
			_hitRect.Width = (int)_textSprite.Dimensions.X;
			_hitRect.Height = (int)_textSprite.Dimensions.Y;
		}

		public xTextTouchButton(string fontName, xAssetManager assets, Vector2 position, xScreen parent)
			: this(fontName, assets, parent)
		{
			Position = position;
		}

		/// <summary>
		/// As a tap button, HandleTap sets the state to Selected, never Pressed, so this picks
		/// EnabledColor and scale 1.0. The pressed look (PressedColor, scale 0.7) appears only
		/// after ConvertToTouch.
		/// </summary>
		public override void Update()
		{
			if (CurrentState != PreviousState)
			{
				if (IsPressColorEnabled && IsGlobalPressColorEnabled)
					_textSprite.Color = (CurrentState == xButtonState.Pressed) ? PressedColor : EnabledColor;
				if (IsPressScaleEnabled && IsGlobalPressScaleEnabled)
					_textSprite.Scale = (CurrentState == xButtonState.Pressed) ? 0.7f : 1.0f;
			}
			base.Update();
		}

		public void Draw(SpriteBatch sb)
		{
			_textSprite.Draw(sb);
		}

		/// <summary>
		/// The chosen color's alpha byte is replaced with Alpha, so the button's transparency
		/// survives color changes.
		/// </summary>
		public void Enable()
		{
			IsEnabled = true;
			_textSprite.Color = (IsEnabled) ? EnabledColor : DisabledColor;
			_textSprite.Color.A = Alpha;
		}

		public void Enable(Color enabledColor)
		{
			IsEnabled = true;
			EnabledColor = enabledColor;
			_textSprite.Color = (IsEnabled) ? EnabledColor : DisabledColor;
			_textSprite.Color.A = Alpha;
		}

		public void Disable()
		{
			IsEnabled = false;
			_textSprite.Color = (IsEnabled) ? EnabledColor : DisabledColor;
			_textSprite.Color.A = Alpha;
		}

		/// <summary>
		/// The size is rebuilt from Dimensions first, which undoes any earlier Pad inflation, and
		/// padding is then applied once. With Center/Center, pos (400,240) and Dimensions (120,30),
		/// the rect is (340,225,120,30). Padding (10,5) turns it into (330,220,140,40).
		/// </summary>
		private void updateHitRect()
		{
			Vector2 pos = _textSprite.Position;
			_hitRect.Width = (int)_textSprite.Dimensions.X;
			_hitRect.Height = (int)_textSprite.Dimensions.Y;
			if (_textSprite.HorizontalAlignment == xHorizontalAlignment.Left)
				_hitRect.X = (int)pos.X;
			else if (_textSprite.HorizontalAlignment == xHorizontalAlignment.Right)
				_hitRect.X = (int)(pos.X - _textSprite.Dimensions.X);
			else _hitRect.X = (int)(pos.X - _textSprite.Dimensions.X * 0.5f);
			if (_textSprite.VerticalAlignment == xVerticalAlignment.Top)
				_hitRect.Y = (int)pos.Y;
			else if (_textSprite.VerticalAlignment == xVerticalAlignment.Bottom)
				_hitRect.Y = (int)(pos.Y - _textSprite.Dimensions.Y);
			else _hitRect.Y = (int)(pos.Y - _textSprite.Dimensions.Y * 0.5f);

			// Apply padding
			if (_padding.Length() > 0.0f)
				Pad(_padding);
		}
	}
}
