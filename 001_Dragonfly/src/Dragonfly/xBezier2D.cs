/*
 * Holds four 2D control points and evaluates them per component as a quadratic or cubic Bézier;
 * the static presets supply ready-made point sets for easing.
 */
using System;
using Microsoft.Xna.Framework;

namespace Dragonfly
{
  public class xBezier2D
  {
    public Vector2[] P = new Vector2[4];

    /// <summary>
    /// The presets are shared arrays; at t = 0.5 the cubic Y is 0.875 for EaseIn, 0.125 for EaseOut
    /// and 0.5 for EaseInOut.
    /// </summary>
    public static Vector2[] EaseIn = new Vector2[]{new Vector2(0), new Vector2(0, 1), new Vector2(0, 1), new Vector2(1)};
    public static Vector2[] EaseOut = new Vector2[]{new Vector2(1), new Vector2(1, 0), new Vector2(1, 0), new Vector2(0)};
    public static Vector2[] EaseInOut = new Vector2[]{new Vector2(0), new Vector2(0.4f, 0), new Vector2(0.6f, 1), new Vector2(1)};

    public static Vector2[] LinearIn = new Vector2[]{new Vector2(0), new Vector2(0), new Vector2(1), new Vector2(1)};
    public static Vector2[] LinearOut = new Vector2[]{new Vector2(1), new Vector2(1), new Vector2(0), new Vector2(0)};

    public xBezier2D(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
    {
      P[0] = p0; P[1] = p1; P[2] = p2; P[3] = p3;
    }
    /// <summary>
    /// Stores the array itself rather than a copy, so passing a preset and then changing P alters
    /// that preset for every other user.
    /// </summary>
    public xBezier2D(Vector2[] controlPoints)
    {
      P = controlPoints;
    }

    /// <summary>
    /// Uses only P[0] to P[2]; P[3] is ignored.
    /// </summary>
    public Vector2 EvalQuad(float t)
    {
      Vector2 vec = Vector2.Zero;

      vec.X = (float)(Math.Pow(1 - t, 2) * P[0].X + 2 * (1 - t) * t * P[1].X + Math.Pow(t, 2) * P[2].X);
      vec.Y = (float)(Math.Pow(1 - t, 2) * P[0].Y + 2 * (1 - t) * t * P[1].Y + Math.Pow(t, 2) * P[2].Y);

      return vec;
    }
    /// <summary>
    /// Each component is (1-t)³P0 + 3(1-t)²tP1 + 3(1-t)t²P2 + t³P3, so t = 0 returns P[0] and t = 1
    /// returns P[3].
    /// </summary>
    public Vector2 EvalCubic(float t)
    {
      Vector2 vec = Vector2.Zero;

      vec.X = (float)(Math.Pow(1 - t, 3) * P[0].X + 3 * Math.Pow(1 - t, 2) * t * P[1].X + 3 * (1 - t) * Math.Pow(t, 2) * P[2].X + Math.Pow(t, 3) * P[3].X);
      vec.Y = (float)(Math.Pow(1 - t, 3) * P[0].Y + 3 * Math.Pow(1 - t, 2) * t * P[1].Y + 3 * (1 - t) * Math.Pow(t, 2) * P[2].Y + Math.Pow(t, 3) * P[3].Y);

      return vec;
    }
    /// <summary>
    /// Gives the same result as the returning overload, written into v instead.
    /// </summary>
    public void EvalCubic(float t, out Vector2 v)
    {
      v = Vector2.Zero;

      v.X = (float)(Math.Pow(1 - t, 3) * P[0].X + 3 * Math.Pow(1 - t, 2) * t * P[1].X + 3 * (1 - t) * Math.Pow(t, 2) * P[2].X + Math.Pow(t, 3) * P[3].X);
      v.Y = (float)(Math.Pow(1 - t, 3) * P[0].Y + 3 * Math.Pow(1 - t, 2) * t * P[1].Y + 3 * (1 - t) * Math.Pow(t, 2) * P[2].Y + Math.Pow(t, 3) * P[3].Y);
    }
  }
}
