/*
 * Queued notification banner with an optional icon and one line of text. Show starts a message
 * when the toast is idle and queues it otherwise. A timer drives the states: 1 grows the banner in
 * over 0.5 seconds, 3 holds it for DisplayTime, 2 shrinks it out over 0.5 seconds, and 0 is idle,
 * at which point the next queued message is shown. Update animates height, vertical position and
 * alpha from the timer's progress, and Draw renders only when not idle. The caller supplies Begin
 * and End, as the screen manager does.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Dragonfly
{
    public class xToast
    {
        /// <summary>
        /// Static, so every toast shares the same padding and display time; Padding.X sets the
        /// icon's left edge and Padding.Y is added above and below the content.
        /// </summary>
        public static Vector2 Padding = new Vector2( 10.0f, 10.0f );
        public static float DisplayTime = 5.0f;

        private Queue<string> _queue = new Queue<string>(5);

        private xNullSprite _background;
        private xSprite _icon;
        private xTextSprite _text;
        private xTimer _timer;

        private float _height;

        private int _state; // 0 - idle, 1 - transitioning on, 2 - transitioning off, 3 - transition on complete

        public xToast( SpriteFont font, xSpritesheet spritesheet ) : this( font, 1.0f, "x_ui_icon_toast_default", spritesheet ) {}

        public xToast(SpriteFont font, float fontScale, xSpritesheet spritesheet)
            : this(font, fontScale, "x_ui_icon_toast_default", spritesheet)
        {
        }

        public xToast(SpriteFont font, float fontScale, string iconTexName, xSpritesheet spritesheet)
        {
            _background = new xNullSprite();           
            _background.Color = Color.Orange;        
            // Under the manager's BackToFront sort, a smaller layer depth draws in front, so the
            // icon and text at 0.04 appear over the background at 0.05.
            _background.Layer = 0.05f;   
            _background.Width = 800;    

            _icon = xSprite.CreateFromSpritesheet(iconTexName, spritesheet);
            _icon.HorizontalAlignment = xHorizontalAlignment.Left;       
            _icon.VerticalAlignment = xVerticalAlignment.Middle;        
            _icon.Color = Color.Black;        
            _icon.Layer = 0.04f;
            _icon.Position.X = Padding.X;        
            
            _text = new xTextSprite(font);        
            _text.HorizontalAlignment = xHorizontalAlignment.Left;        
            _text.VerticalAlignment = xVerticalAlignment.Middle;       
            _text.Color = Color.Black;        
            _text.Scale = fontScale;       
            _text.Layer = 0.04f;        
            // Text starts 20 pixels right of the icon's right edge; with padding 10 and a 32-pixel
            // icon it sits at x = 62.
            _text.Position.X = _icon.Position.X + _icon.Texture.Width + 20.0f;       
            
            _timer = new xTimer(0.5f);
            _timer.ClearOnStop = false;        
            _timer.Completed += onTimerCompleted;  
        }

        public xToast(SpriteFont font, float fontScale)
        {
            _background = new xNullSprite();
            _background.Color = Color.Orange;
            _background.Layer = 0.05f;
            _background.Width = 800;

            _text = new xTextSprite(font);
            _text.HorizontalAlignment = xHorizontalAlignment.Left;
            _text.VerticalAlignment = xVerticalAlignment.Middle;
            _text.Color = Color.Black;
            _text.Scale = fontScale;
            _text.Layer = 0.04f;
            if(_icon != null)
            {
                _text.Position.X = _icon.Position.X + _icon.Texture.Width + 20.0f;
            }
            else
            {
                _text.Position.X = 20.0f;
            }

            _timer = new xTimer(0.5f);
            _timer.ClearOnStop = false;
            _timer.Completed += onTimerCompleted;
        }

        public void Update()
        {
            _timer.Update();

            // Transition on state
            if ( _state == 1 ) 
            {
                if ( _icon != null ) 
                {
                    // Progress scales everything up from zero. At 0.5 with a height of 52, the
                    // content sits at y = 13, alpha is 127 and the background is 26 tall; at full
                    // progress the content is centred in the full height.
                    _icon.Position.Y = _height * 0.5f * _timer.Progress;
                    _icon.Color.A = ( byte )( 255.0f * _timer.Progress );
                }

                _text.Position.Y = _height * 0.5f * _timer.Progress;
                _text.Color.A = ( byte )( 255.0f * _timer.Progress );
                _background.Height = ( int )( _height * _timer.Progress );
            }
            else if ( _state == 2 ) 
            {
                if ( _icon != null ) 
                {
                    // Mirror of the entry animation using 1 minus progress, so height, position
                    // and alpha collapse back to zero.
                    _icon.Position.Y = _height * 0.5f * ( 1.0f - _timer.Progress );
                    _icon.Color.A = ( byte )( 255.0f * ( 1.0f - _timer.Progress ) );
                }

                _text.Position.Y = _height * 0.5f * ( 1.0f - _timer.Progress );
                _text.Color.A = ( byte )( 255.0f * ( 1.0f - _timer.Progress ) );
                _background.Height = ( int )( _height * ( 1.0f - _timer.Progress ) );
            }
        }

        public void Draw( SpriteBatch sb)
        {
            if (_state != 0)
            {
                _background.Draw( sb );

                if ( _icon != null ) 
                {
                    _icon.Draw( sb );
                }

                _text.Draw( sb );
            }
        }

        private void onTimerCompleted(object sender, EventArgs e)
        {
            // On each completion, state 1 moves to 3 and holds for DisplayTime, 3 moves to 2 for
            // another 0.5 seconds, and 2 returns to 0 and immediately shows the next queued
            // message, if there is one.
            if (_state == 2)
            {
                _state = 0;
                if (_queue.Count > 0)
                {
                    Show( _queue.Dequeue() );
                }
            }
            else if (_state == 1)
            {
                _state = 3;
                _timer.Start(DisplayTime);
            }
            else if (_state == 3)
            {
                _state = 2;
                _timer.Start(0.5f);
            }
        }

        public void Show(string message)
        {
            if (_state == 0)
            {
                _text.Text = message;

                if (_icon != null)
                {
                    // The height fits the taller of the text and the icon, plus padding on both
                    // sides: text 20 and icon 32 give 32 + 2 × 10 = 52.
                    _height = Math.Max(_text.Dimensions.Y, _icon.Texture.Height);
                }
                else
                {
                    _height = _text.Dimensions.Y;
                }

                _height += Padding.Y * 2.0f;
                _state = 1;
                _timer.Start(0.5f);

            }
            else
            {
                // Messages that arrive while a toast is showing wait in order; the queue grows
                // past its initial capacity of five.
                _queue.Enqueue( message );
            }
        }

        public Color BackgroundColor
        {
            set { _background.Color = value; }
        }

        public Color IconColor
        {
            set { if (_icon != null) _icon.Color = value; }
        }

        public Color TextColor
        {
            set { _text.Color = value; }
        }

        /// <summary>
        /// These queries mirror _state; IsComplete means the toast is fully shown and holding, not
        /// that it has finished.
        /// </summary>
        public Boolean IsIdle
        {
            get { return _state == 0; }
        }

        public Boolean IsTransitioningOn
        {
            get { return _state == 1; }
        }

        public Boolean IsTransitioningOff
        {
            get { return _state == 2; }
        }

        public Boolean IsComplete
        {
            get { return _state == 3; }
        }
    
    }
}
