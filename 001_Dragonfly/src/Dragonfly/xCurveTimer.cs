/*
 * A timer whose Eval maps its Progress through a cubic curve and returns only the Y component;
 * with the EaseInOut points, a Progress of 0.5 gives 0.5.
 */
using System;
using Microsoft.Xna.Framework;

namespace Dragonfly
{
  public class xCurveTimer : xTimer
  {
    public xBezier2D Curve;

    public xCurveTimer(Vector2[] p, float duration) : base(duration)
    { Curve = new xBezier2D(p); }

    public xCurveTimer(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float duration) : base(duration)
    { Curve = new xBezier2D(p0, p1, p2, p3); }

    public float Eval()
    {
      return Curve.EvalCubic(Progress).Y;
    }
  }
}
