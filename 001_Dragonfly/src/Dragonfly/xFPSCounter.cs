/*
 * Counts draw calls and update calls over windows of about one second and shows both totals as
 * text in the top-left corner. Update advances the window and publishes the counts, while Draw
 * only counts and renders.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Dragonfly
{
  public class xFPSCounter
  {
    private xTextSprite _textSprite;
    private int _totalDrawFrames;
    private int _totalUpdateFrames;
    private float _elapsedTime;

    public xFPSCounter() 
    {
      SpriteFont sf = (SpriteFont)xCore.CoreAssets.Get("x_arial_12b");
      _textSprite = new xTextSprite(sf);
      _textSprite.HorizontalAlignment = xHorizontalAlignment.Left;
      _textSprite.VerticalAlignment = xVerticalAlignment.Top;
      _textSprite.Color = Color.OrangeRed;
      _textSprite.Layer = 0.0001f;
      _textSprite.Scale = 1.2f;
      _textSprite.Position = new Vector2(5);
    }

    public void Update()
    {
      _elapsedTime += xCore.ElapsedGameTime;
      _totalUpdateFrames++;

      if (_elapsedTime > 1)
      {
        _textSprite.Text = "FPS: " + _totalDrawFrames + "\n" + "UPS: " + _totalUpdateFrames;
        // Any time past one second is dropped, so each new window starts from zero.
        _elapsedTime = 0;
        _totalDrawFrames = 0;
        _totalUpdateFrames = 0;
      }
    }
    public void Draw()
    {
      _totalDrawFrames++;

      // Opens its own Begin/End pair, so this must be called outside any other SpriteBatch Begin.
      xCore.SpriteBatch.Begin();
      _textSprite.Draw(xCore.SpriteBatch);
      xCore.SpriteBatch.End();
    }
  }
}
