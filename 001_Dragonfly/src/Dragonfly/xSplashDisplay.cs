/*
 * Shows a centred splash image on a black screen and signals loading in two timed steps. Update
 * forwards to a 0.5-second timer. The first completion raises BeginLoading and restarts the timer;
 * the second raises LoadingComplete and sets IsActive to false without restarting it. Unload stops
 * drawing.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dragonfly
{
  public class xSplashDisplay
  {
    #region Public Members

    public event EventHandler BeginLoading;

    public event EventHandler LoadingComplete;

    public bool IsActive;
    
    #endregion

    #region Private Members

    private xSprite _sprite;
    private xTimer _timer;
    private xSpritesheet _spritesheet;
    private int _mode;
    private bool _isDisposed;

    #endregion

    #region Public Functions

    public xSplashDisplay(xSpritesheet spritesheet)
    {
      // Only this constructor keeps the spritesheet, so Unload releases it only for splashes built
      // from a spritesheet.
      _spritesheet = spritesheet;
      _sprite = xSprite.CreateFromSpritesheet( "x_ui_splash", spritesheet );
      _sprite.HorizontalAlignment = xHorizontalAlignment.Center;
      _sprite.VerticalAlignment = xVerticalAlignment.Middle;
      // Centred on the current viewport, for example (640, 360) for a 1280 by 720 viewport.
      _sprite.Position = new Vector2(( xCore.GraphicsDevice.Viewport.Width / 2f), (xCore.GraphicsDevice.Viewport.Height / 2f) );

      _timer = new xTimer(0.5f);
      _timer.Completed += onTimerCompleted;
      _timer.Start();

      IsActive = true;
    }

    public xSplashDisplay( Texture2D texture )
    {
        _sprite = new xSprite( texture );
        _sprite.HorizontalAlignment = xHorizontalAlignment.Center;
        _sprite.VerticalAlignment = xVerticalAlignment.Middle;
        _sprite.Position = new Vector2( ( xCore.GraphicsDevice.Viewport.Width / 2f ), ( xCore.GraphicsDevice.Viewport.Height / 2f ) );

        _timer = new xTimer( 0.5f );
        _timer.Completed += onTimerCompleted;
        _timer.Start();

        IsActive = true;
    }

    public void Update()
    {
        _timer.Update();
    }

    public void Draw()
    {
        if(_isDisposed)
        {
            return;
        }

        // Clears to black on every draw so that only the splash is visible.
        xCore.GraphicsDevice.Clear(Color.Black);
        xCore.SpriteBatch.Begin();
        _sprite.Draw( xCore.SpriteBatch );
        xCore.SpriteBatch.End();
    }

    #endregion

    private void onTimerCompleted(object sender, EventArgs e)
    {
        switch (_mode)
        {
            case 0:
                if ( BeginLoading != null ) 
                {
                    BeginLoading( this, null );
                }

                ++_mode;
                _timer.Start();
                return;

            case 1:
                if ( LoadingComplete != null ) 
                {
                  LoadingComplete( this, null );
                }

                IsActive = false;
                return;

            default:
                ++_mode;
                _timer.Start();
                return;

        }
    }

    /// <summary>
    /// Releases the kept spritesheet, if there is one, and makes Draw return early; Update still
    /// advances the timer afterwards.
    /// </summary>
    public void Unload()
    {
        if ( _spritesheet != null ) 
        {
            _spritesheet.Unload();
        }

        _isDisposed = true;
    }
  }
}
