// Stands in for Farseer Physics' Vertices: a polygon outline (a list of points) with the helpers the game calls.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common
{
    public class Vertices : List<Vector2>
    {
        public Vertices()
        {
        }

        internal Vertices(IEnumerable<Vector2> points) : base(points)
        {
        }

        public void Scale(ref Vector2 value)
        {
            for (int i = 0; i < Count; i++)
                this[i] *= value;
        }

        public void Translate(ref Vector2 value)
        {
            for (int i = 0; i < Count; i++)
                this[i] += value;
        }

        // centre of the enclosed area
        public Vector2 GetCentroid()
        {
            Vector2 origin = this[0];
            Vector2 c = Vector2.Zero;
            float area = 0.0f;

            for (int i = 1; i < Count - 1; i++)
            {
                Vector2 e1 = this[i] - origin;
                Vector2 e2 = this[i + 1] - origin;
                float a = 0.5f * MathUtils.Cross(e1, e2);
                area += a;
                c += a * (e1 + e2) / 3.0f;
            }

            return area != 0.0f ? origin + c / area : origin;
        }

        // positive when the points turn counter-clockwise in x-right, y-up terms
        internal float GetSignedArea()
        {
            float area = 0.0f;

            for (int i = 0; i < Count; i++)
                area += MathUtils.Cross(this[i], this[(i + 1) % Count]);

            return 0.5f * area;
        }
    }
}
