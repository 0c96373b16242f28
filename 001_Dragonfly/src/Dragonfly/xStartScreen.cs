/*
 * Start screen with ID splash that shows an animated splash and a pulsing Press Start prompt until
 * a controller presses Start. When the splash's entry animation ends, a one-second delay timer
 * starts and the prompt begins pulsing; when the delay ends, the splash moves vertically by -50.
 * Pressing Start selects that controller as active, hides the prompt and moves the splash by 50.
 * The next move completion then begins the splash's exit animation.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Dragonfly;

namespace Dragonfly
{
  public class xStartScreen : xScreen
  {
    #region Private Members

    private xSplash _splash;
    private xTextSprite _message;
    private xTimer _delayTimer;
    private bool _isMessageActive;
    private bool _isActiveControllerInitialized;

    #endregion

    #region Public Functions

    public xStartScreen() : base("splash")
    {
      _splash = new xSplash(4f, _sharedContentManager);
      _splash.EntryCompleted += onSplashEntryCompleted;
      _splash.ExitCompleted += onSplashExitCompleted;
      _splash.MoveCompleted += onSplashMoveCompleted;

      _delayTimer = new xTimer(1f);
      _delayTimer.Completed += onDelayTimerCompleted;

      _message = new xTextSprite(xCore.CoreAssets.GetFont("x_arial_12b"));
      _message.HorizontalAlignment = xHorizontalAlignment.Center;
      _message.VerticalAlignment = xVerticalAlignment.Middle;
      _message.Position = new Vector2(640, 400);
      _message.Scale = 0.8f;
      _message.Color = Color.Black;
      // Alpha starts at zero, so the prompt is drawn invisibly until Update starts pulsing it.
      _message.Color.A = 0;
      _message.Text = "Press Start";
    }

    public override void Update()
    {
      _splash.Update();
      _delayTimer.Update();

      if (_isMessageActive == true)
      {
        // Alpha swings between 85 and 255 around 170 with the sine of total game time, so the cast
        // to Byte stays in range.
        _message.Color.A = (Byte)(170.0d + 85.0d * Math.Sin(xCore.TotalGameTime));
      }

    }

    public override void Draw(SpriteBatch sb) 
    {
      sb.GraphicsDevice.Clear(Color.White);

      sb.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

      if (_isActiveControllerInitialized == false)
      {
        _message.Draw(sb);
      }

      _splash.Draw(sb);

      sb.End();
    }

    public override void HandleInput()
    {

      // Checks PlayerIndex One, Two and Three; each controller that triggers Start in the same
      // frame repeats all three steps.
      for (PlayerIndex i = PlayerIndex.One; i < PlayerIndex.One + 3; ++i)
      {
        if (xCore.Input.IsButtonTriggered(Buttons.Start, i))
        {
          xCore.Input.SetActiveController(i);
          _splash.MoveVertically(50f);
          _isActiveControllerInitialized = true;
        }
      }
      
    }

    #endregion

    #region Active Screen Events

    private void onSplashEntryCompleted(object sender, EventArgs e)
    {
      _delayTimer.Start();
      _isMessageActive = true;
    }

    private void onSplashExitCompleted(object sender, EventArgs e)
    {

    }

    private void onSplashMoveCompleted(object sender, EventArgs e)
    {

      if (_isActiveControllerInitialized == true)
      {
        _splash.BeginExitAnimation();
      }
    }

    private void onDelayTimerCompleted(object sender, EventArgs e)
    {
      _splash.MoveVertically(-50f);
    }

    public override void Load()
    {
      // Do nothing, all texture assets are shared
    }
    #endregion

  }
}
