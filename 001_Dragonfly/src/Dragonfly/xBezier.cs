/*
 * Evaluates a one-dimensional cubic Bézier from four control values; the values 0, 700, 1150 and
 * 1280 give 853.75 at t = 0.5.
 */
using System;

namespace Dragonfly
{
  public class xBezier
  {
    public float[] P = new float[4];
    public xBezier(float p0, float p1, float p2, float p3)
    {
      P[0] = p0; P[1] = p1; P[2] = p2; P[3] = p3;
    }
    
    public float Eval(float t)
    {
      return (float)(Math.Pow(1 - t, 3) * P[0] + 3 * Math.Pow(1 - t, 2) * t * P[1] + 3 * (1 - t) * Math.Pow(t, 2) * P[2] + Math.Pow(t, 3) * P[3]);
    }
  }
}
