/*
 * A menu entry drawn as a centred caption between two bars whose width animates on selection, and
 * which can glide to a new position. Selecting or deselecting starts a one-second timer. Update
 * reads the timer's Progress through a cubic curve to set both bar widths. The timer's completion
 * raises EntryCompleted or ExitCompleted, depending on which animation ran. Translate sets a
 * target that Update approaches in small steps before it raises TranslationCompleted.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace Dragonfly
{
  public class xMenuItem
  {
    protected xNullSprite[] _lineSprites = new xNullSprite[2];
    protected xTextSprite _captionText;
    protected xTimer _timer;
    protected xBezier _innerCurve;
    protected bool _isSelected;
    protected bool _isEntering;
    protected bool _isExiting;
    protected bool _isMoving;
    protected bool _isFixedWidth;
    protected float _fixedWidth;
    protected Vector2 _targetPosition;
    protected Vector2 _v1;

    protected const int _hPadding = 15;
    protected const int _vPadding = 2;

    public bool IsSelected
    {
      get { return _isSelected; }
      set
      {
        // The caption colour is set on every assignment, but the animation starts only when the
        // selection actually changes.
        _captionText.Color = (value) ? Color.Yellow : Color.White;
        if (_isSelected != value)
        {
          _isSelected = value;
          if (_isSelected) { BeginEntryAnimation(); } else { BeginExitAnimation(); }
        }
      }
    }

    public virtual Vector2 Position
    {
      get
      { return _captionText.Position; }
      set
      {
        _captionText.Position = value;

        // The bars sit just outside the caption: with a caption width of 100 and no fixed width,
        // halfWidth is 65, so at X 200 the bars go to 135 and 265.
        float halfWidth = (_isFixedWidth) ? _fixedWidth * 0.5f + _hPadding : _captionText.Dimensions.X * 0.5f + _hPadding;
        _lineSprites[0].Position.X = _captionText.Position.X - halfWidth;
        _lineSprites[1].Position.X = _captionText.Position.X + halfWidth;

        _lineSprites[0].Position.Y = _captionText.Position.Y;
        _lineSprites[1].Position.Y = _captionText.Position.Y;
      }
    }
    public virtual Vector2 Dimensions
    {
      get
      {
        // Spans from the left bar's position to the right bar's position plus one bar width, so
        // the value changes while the bars animate; the height is the bar height.
        _v1.X = (_lineSprites[1].Position.X - _lineSprites[0].Position.X);
        _v1.X = _v1.X + _lineSprites[0].Width;

        _v1.Y = _lineSprites[0].Height;

        return _v1;
      }
    }
    public float CaptionWidth
    {
      get { return _captionText.Dimensions.X; }
    }
    public event EventHandler EntryCompleted;
    public event EventHandler ExitCompleted;
    public event EventHandler TranslationCompleted;

    public xMenuItem(string caption)
    {
      SpriteFont font = xCore.CoreAssets.GetFont("x_arial_12");
      _captionText = new xTextSprite(font);
      _captionText.HorizontalAlignment = xHorizontalAlignment.Center;
      _captionText.VerticalAlignment = xVerticalAlignment.Middle;
      _captionText.Color = Color.Black;
      _captionText.Text = caption;

      for (int i = 0; i < 2; i++)
      {
        _lineSprites[i] = new xNullSprite();
        _lineSprites[i].Width = 8;
        _lineSprites[i].Height = (int)(_captionText.Dimensions.Y + 4);
        // The left bar's origin is its left edge and the right bar's origin is its right edge, so
        // each Position marks the bar's outer edge.
        _lineSprites[i].Origin.X = (i < 1) ? 0 : _lineSprites[i].Width;
        _lineSprites[i].Origin.Y = _lineSprites[i].Height * 0.5f;
        _lineSprites[i].Color = Color.Black;
        _lineSprites[i].Color.A = 200;
      }

      // Gives bar width as a function of progress: 0 at the start, 1280 at the end and about 853
      // halfway.
      _innerCurve = new xBezier(0, 700, 1150, 1280);

      _timer = new xTimer(1);
      _timer.Completed += onTimerCompleted;
    }
    public xMenuItem(string caption, Vector2 position) : this(caption) { Position = position; }

    public void OnEntryCompleted()
    {
      if (EntryCompleted != null) { EntryCompleted(this, null); }
    }
    public void OnExitCompleted()
    {
      if (ExitCompleted != null) { ExitCompleted(this, null); }
    }
    public void OnTranslationCompleted()
    {
      if (TranslationCompleted != null) { TranslationCompleted(this, null); }
    }

    public void Update()
    {
      _timer.Update();
      if (_isEntering)
      {
        int width = (int)_innerCurve.Eval(_timer.Progress);
        for (int i = 0; i < 2; i++)
        {
          _lineSprites[i].Width = width;
          // The right bar's origin must follow its new width so that its right edge stays in
          // place.
          if (i == 1)
          { _lineSprites[i].Origin.X = _lineSprites[i].Width; }
        }
      }
      else if (_isExiting)
      {
        // The exit runs the curve backwards, from 1280 down to 0.
        int width = (int)_innerCurve.Eval(1 - _timer.Progress);
        for (int i = 0; i < 2; i++)
        {
          _lineSprites[i].Width = width;
          if (i == 1)
          { _lineSprites[i].Origin.X = _lineSprites[i].Width; }
        }
      }

      if (_isMoving) 
      {
        _v1 = _targetPosition - _lineSprites[0].Position;
        // Moves 0.25 units per update toward the target and stops once within 0.5 units; a 10-unit
        // move takes 38 moving updates.
        if (_v1.Length() > 0.5f)
        {
          _v1.Normalize();
          _v1.X *= 0.25f;
          _v1.Y *= 0.25f;
          for (int i = 0; i < _lineSprites.Length; i++)
          { _lineSprites[i].Position += _v1; }
          _captionText.Position += _v1;
        }
        else { _isMoving = false; OnTranslationCompleted(); }
      }
    }
    public void Draw(SpriteBatch sb)
    {
      _lineSprites[0].Draw(sb);
      _lineSprites[1].Draw(sb);
      
      _captionText.Draw(sb);
    }

    private void onTimerCompleted(object sender, EventArgs e)
    {
      if (_isEntering) { OnEntryCompleted(); }
      else if (_isExiting) { OnExitCompleted(); }
    }

    public void Translate(Vector2 translation)
    {
      // The target is measured from the left bar, which is the same point Update compares against.
      _targetPosition = _lineSprites[0].Position + translation;
      _isMoving = true;
    }
    
    public void BeginEntryAnimation()
    {
      _isEntering = true;
      _isExiting = false;

      // Elapsed is zeroed here because Start keeps its current value when ClearOnStop is true.
      _timer.Elapsed = 0;
      _timer.Start();
    }
    public void BeginExitAnimation()
    {
      _isExiting = true;
      _isEntering = false;
      
      _timer.Elapsed = 0;
      _timer.Start();
    }

    /// <summary>
    /// This also changes how later Position assignments place the bars, because _isFixedWidth stays
    /// set.
    /// </summary>
    public void SetFixedWidth(int width)
    {
      _fixedWidth = width;
      _isFixedWidth = true;

      float halfWidth = _fixedWidth * 0.5f + _hPadding;
      _lineSprites[0].Position.X = _captionText.Position.X - halfWidth;
      _lineSprites[1].Position.X = _captionText.Position.X + halfWidth;

      _lineSprites[0].Position.Y = _captionText.Position.Y;
      _lineSprites[1].Position.Y = _captionText.Position.Y;
    }
  }
}
