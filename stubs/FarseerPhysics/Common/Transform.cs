// Stands in for Farseer Physics' Transform and MathUtils: a body's position and rotation, and the helpers the solver uses.
using System;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    public struct Transform
    {
        internal Vector2 Position;
        internal float Cos;
        internal float Sin;

        internal Transform(Vector2 position, float angle)
        {
            Position = position;
            Cos = (float)Math.Cos(angle);
            Sin = (float)Math.Sin(angle);
        }

        internal Vector2 Rotate(Vector2 v)
        {
            return new Vector2(Cos * v.X - Sin * v.Y, Sin * v.X + Cos * v.Y);
        }

        internal Vector2 InverseRotate(Vector2 v)
        {
            return new Vector2(Cos * v.X + Sin * v.Y, -Sin * v.X + Cos * v.Y);
        }

        internal Vector2 Apply(Vector2 local)
        {
            return Position + Rotate(local);
        }
    }

    public static class MathUtils
    {
        public static Vector2 Multiply(ref Transform t, Vector2 v)
        {
            return t.Apply(v);
        }

        internal static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        // angular velocity w crossed with the arm r
        internal static Vector2 Cross(float w, Vector2 r)
        {
            return new Vector2(-w * r.Y, w * r.X);
        }
    }
}
