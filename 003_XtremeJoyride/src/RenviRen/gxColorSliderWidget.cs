 /*
  * Runs a touch color picker. A bar button turns the touch's horizontal offset into either a hue
  * running red, yellow, green, blue and back to red, or a gray level from 0 to 255. Two text
  * buttons switch between those modes, and three labels show the R, G and B values. A press sets
  * _colorValue, then refreshColor moves the tickmark, sets the mode from the color's channels and
  * rewrites the labels, and then ColorChanged is raised. Setting Color runs the same refreshColor
  * path but raises no event.
  */
 using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dragonfly;

namespace RenviRen
{
    public class gxColorSliderWidget
    {
        private xSprite _bgSprite;
        /// <summary>
        /// Thin tickmark drawn over the bar; after layout only its X changes, to mark the current
        /// color.
        /// </summary>
        private xNullSprite _slider;
        private xSpriteTouchButton _button;
        /// <summary>
        /// Index 0 selects color mode and index 1 grayscale mode.
        /// </summary>
        private xTextTouchButton[] _textButtons = new xTextTouchButton[2];
        private xTextSprite[] _colorTexts = new xTextSprite[3];
        private string[] _prefix = new string[] { "R:", "G:", "B:" };
        /// <summary>
        /// Set by the mode buttons, and overwritten by refreshColor from whether the color's
        /// channels are equal.
        /// </summary>
        private gxColorWidgetMode _mode;
        private Color _colorValue;
        private const int _sliderHeight = 62;
        private const int _numColorSlices = 20;
        /// <summary>
        /// Stops of the hue bar. Each neighbouring pair spans a quarter of its width, and _red sits
        /// at both ends.
        /// </summary>
        private Color _red = new Color(255, 0, 0);
        private Color _yellow = new Color(255, 255, 0);
        private Color _green = new Color(0, 255, 0);
        private Color _blue = new Color(0, 0, 255);
        private xSpritesheet _spritesheet;

        public Vector2 Position
        {
            // Lays out every part relative to value. It also puts the tickmark back at the bar's
            // left end, so the tickmark shows the current color again only after Color is set or
            // the bar is pressed.
            set
            {
                _bgSprite.Position = value;
                
                float offset = 0;

                //horizontal slider button
                _button.Position = new Vector2()
                {
                    X = value.X + 19,
                    Y = value.Y + 50
                };

                //slider tickmark
                _slider.Position.X = value.X + 19 + offset;
                // Keeps the tickmark vertically on the bar; both are middle-aligned.
                _slider.Position.Y = _button.Position.Y;

                for (int i = 0; i < 3; i++)
                {
                    // R, G and B labels sit 150 pixels apart in one row below the bar.
                    _colorTexts[i].Position.X = value.X + 19 + i * 150;
                    _colorTexts[i].Position.Y = value.Y + 140;
                }

                //mode switch buttons
                _textButtons[0].Position = new Vector2(value.X, value.Y + 110);
                _textButtons[1].Position = new Vector2(value.X + 500, value.Y + 110);
            }
        }

        public Color Color
        {
            get { return _colorValue; }
            // Because this goes through refreshColor, a gray value also switches the widget to
            // grayscale mode and any other value to color mode.
            set
            {
                _colorValue = value;
                refreshColor();
            }
        }

        /// <summary>
        /// Raised with null EventArgs after a press on the bar has set a new color.
        /// </summary>
        public event EventHandler ColorChanged;


        public gxColorSliderWidget(xScreen screen)
        {
            _bgSprite = xSprite.CreateFromSpritesheet("ui_shop_bg4", "ss_shop", screen.SharedAssets);
            _bgSprite.HorizontalAlignment = xHorizontalAlignment.Left;
            _bgSprite.VerticalAlignment = xVerticalAlignment.Bottom;
            _bgSprite.Layer = 0.9f;

            _spritesheet = screen.SharedAssets.GetSpritesheet("ss_shop");
            _button = new xSpriteTouchButton("button_colorslider", _spritesheet, screen);
            _button.ConvertToTouch();
            _button.HorizontalAlignment = xHorizontalAlignment.Left;
            _button.VerticalAlignment = xVerticalAlignment.Middle;
            _button.Sprite.Layer = .2f;
            _button.Pad(new Vector2(20, 0));
            _button.Pressed += onColorButtonPressed;

            _slider = new xNullSprite();
            _slider.HorizontalAlignment = xHorizontalAlignment.Left;
            _slider.VerticalAlignment = xVerticalAlignment.Middle;
            _slider.Color = Color.White;
            _slider.Width = 10;
            _slider.Height = _sliderHeight;
            _slider.Layer = 0.1f;

            for (int i = 0; i < 2; i++)
            {
                _textButtons[i] = new xTextTouchButton("mainfont_24", gxAssets.Common, screen);
                _textButtons[i].HorizontalAlignment = xHorizontalAlignment.Left;
                _textButtons[i].VerticalAlignment = xVerticalAlignment.Bottom;
                _textButtons[i].Enable(new Color(50, 50, 50));
                _textButtons[i].IsPressColorEnabled = false;
                // Both mode buttons share one handler, which tells them apart by their Selected
                // state.
                _textButtons[i].Triggered += onColorModeButtonReleased;
            }
            _textButtons[0].HorizontalAlignment = xHorizontalAlignment.Left;
            _textButtons[1].HorizontalAlignment = xHorizontalAlignment.Right;
            _textButtons[0].Text = "Color";
            _textButtons[1].Text = "Grayscale";

            for (int i = 0; i < 3; i++)
            {
                _colorTexts[i] = new xTextSprite("mainfont_24", gxAssets.Common);
                _colorTexts[i].HorizontalAlignment = xHorizontalAlignment.Left;
                _colorTexts[i].VerticalAlignment = xVerticalAlignment.Middle;
                _colorTexts[i].Layer = .2f;
                _colorTexts[i].Color = Color.White;
                _colorTexts[i].Text = _prefix[i] + "255";
            }

            // _colorValue still holds its default value here, and its channels are all equal, so
            // refreshColor ends in grayscale mode and the labels read 0.
            refreshMode();
            refreshColor();
        }

        public void Draw(SpriteBatch sb)
        {
            // Parts are drawn in this order. The Layer values (0.1 tickmark, 0.2 bar and labels,
            // 0.9 background) decide stacking only if the SpriteBatch was begun with depth
            // sorting.
            _slider.Draw(sb);
            _button.Draw(sb);
            _bgSprite.Draw(sb);
            _textButtons[0].Draw(sb);
            _textButtons[1].Draw(sb);

            for (int i = 0; i < 3; i++)
            {
                _colorTexts[i].Draw(sb);
            }
        }

        private void onColorModeButtonReleased(Object sender, EventArgs e)
        {
            // If neither button reports Selected, the mode stays as it was and refreshMode only
            // restyles the buttons and bar image; the color is not touched.
            if (_textButtons[0].CurrentState == xButtonState.Selected)
            {
                _mode = gxColorWidgetMode.Color;
            }
            else if (_textButtons[1].CurrentState == xButtonState.Selected)
            {
                _mode = gxColorWidgetMode.Mono;
            }

            refreshMode();
        }

        private void onColorButtonPressed(Object sender, EventArgs e)
        {
            if (_mode == gxColorWidgetMode.Color)
            {
                // Turns the touch into a fraction of a 450-pixel bar, e.g. a touch 90 pixels right
                // of the bar's left edge gives 0.2.
                float touchPos = _button.TouchPosition.X - _button.Position.X;
                touchPos = touchPos / 450f;

                // Each quarter of the bar blends one pair of stops. For example, 0.2 falls in the
                // first quarter, is rescaled to 0.8, and Lerp from red to yellow gives (255, 204,
                // 0).
                if (touchPos < .25f)
                {
                    touchPos = touchPos / .25f;
                    _colorValue = Color.Lerp(_red, _yellow, touchPos);
                }
                else if (touchPos < .5f)
                {
                    touchPos = (touchPos - .25f) / .25f;
                    _colorValue = Color.Lerp(_yellow, _green, touchPos);
                }
                else if (touchPos < .75f)
                {
                    touchPos = (touchPos - .5f) / .25f;
                    _colorValue = Color.Lerp(_green, _blue, touchPos);
                }
                else
                {
                    touchPos = (touchPos - .75f) / .25f;
                    _colorValue = Color.Lerp(_blue, _red, touchPos);
                }
            }
            else
            {
                //determine point on tickmark slider
                float touchPos = _button.TouchPosition.X - _button.Position.X;
                // Maps the same offset directly to a gray level and clamps it. An offset of 225
                // gives 127.5, which the byte cast truncates to 127.
                touchPos = touchPos / 450 * 255;
                touchPos = MathHelper.Clamp(touchPos, 0, 255);

                // Only R, G and B are written, so alpha keeps its earlier value.
                _colorValue.R = (byte)touchPos;
                _colorValue.G = (byte)touchPos;
                _colorValue.B = (byte)touchPos;
            }

            // refreshColor computes a tickmark X from the color, but the last line of this method
            // replaces it with the raw touch X.
            refreshColor();
            if (ColorChanged != null)
            {
                ColorChanged(this, null);
            }

            //set slider handle position to touch position
            _slider.Position.X = _button.TouchPosition.X;
        }

        /// <summary>
        /// Gives the active mode's button the dark enable color and the other button gray, and
        /// swaps the bar image between the hue strip and the gray ramp.
        /// </summary>
        private void refreshMode()
        {
            if (_mode == gxColorWidgetMode.Color)
            {
                _textButtons[0].Enable(new Color(50, 50, 50));
                _textButtons[1].Enable(Color.Gray);
                _button.ChangeNormalSprite("button_colorslider", _spritesheet);
            }
            else
            {
                _textButtons[0].Enable(Color.Gray);
                _textButtons[1].Enable(new Color(50, 50, 50));
                _button.ChangeNormalSprite("button_toneslider", _spritesheet);
            }
        }

        /// <summary>
        /// Reverses the press mapping, but across 460 pixels. It picks the mode from whether all
        /// channels are equal, finds the quarter of the hue bar from which channels are nonzero,
        /// places the tickmark, then restyles the buttons and rewrites the labels.
        /// </summary>
        private void refreshColor()
        {
            float sliderPos;

            if (_colorValue.R == _colorValue.G && _colorValue.R == _colorValue.B)
            {
                // This equals R / 255, so gray 255 sits 460 pixels right of the bar's left edge.
                float value = 1f - ((255 - _colorValue.R) / 255f);
                _slider.Position.X = _button.Position.X + value * 460;
                _mode = gxColorWidgetMode.Mono;
            }
            else
            {
                // Red to yellow: G grows with R at 255. For example, (255, 204, 0) gives 0.8 ×
                // 0.25 = 0.2, which is 92 pixels.
                if (_colorValue.R == 255 && _colorValue.G > 0)
                {
                    sliderPos = 1f - ((255 - _colorValue.G) / 255f);
                    sliderPos = sliderPos * .25f;
                }
                else if (_colorValue.R > 0 && _colorValue.G > 0)
                {
                    // Yellow to green: as R falls, the position moves right.
                    sliderPos = (255 - _colorValue.R) / 255f;
                    sliderPos = .25f + sliderPos * .25f;
                }
                else if (_colorValue.G > 0 && _colorValue.B > 0)
                {
                    sliderPos = 1f - ((255 - _colorValue.B) / 255f);
                    sliderPos = .5f + sliderPos * .25f;
                }
                else
                {
                    // Blue back to red, and any color that matches no branch above: R alone sets
                    // the offset. Pure blue lands at 0.75, and pure red, whose G is 0, lands at
                    // 1.0, the right end.
                    sliderPos = 1f - ((255 - _colorValue.R) / 255f);
                    sliderPos = .75f + sliderPos * .25f;
                }
                _slider.Position.X = _button.Position.X + sliderPos * 460;
                _mode = gxColorWidgetMode.Color;
            }

            refreshMode();
            _colorTexts[0].Text = _prefix[0] + _colorValue.R.ToString(xCore.Culture);
            _colorTexts[1].Text = _prefix[1] + _colorValue.G.ToString(xCore.Culture);
            _colorTexts[2].Text = _prefix[2] + _colorValue.B.ToString(xCore.Culture);

        }
    }

}
