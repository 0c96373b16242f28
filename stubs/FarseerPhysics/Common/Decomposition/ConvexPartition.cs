// Stands in for Farseer Physics' polygon decomposition: splits a concave outline (the chassis) into convex parts,
// by ear clipping into triangles and then merging neighbouring parts while they stay convex and small enough.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Common.Decomposition
{
    internal static class ConvexPartition
    {
        internal static List<Vertices> Split(Vertices outline, int maxVertices)
        {
            var pts = clean(outline);

            if (pts.GetSignedArea() < 0.0f)
                pts.Reverse();

            var parts = new List<List<int>>();

            // ear clipping
            var ring = new List<int>();

            for (int i = 0; i < pts.Count; i++)
                ring.Add(i);

            while (ring.Count > 3)
            {
                bool clipped = false;

                for (int i = 0; i < ring.Count && !clipped; i++)
                {
                    int a = ring[(i + ring.Count - 1) % ring.Count];
                    int b = ring[i];
                    int c = ring[(i + 1) % ring.Count];

                    if (MathUtils.Cross(pts[b] - pts[a], pts[c] - pts[b]) <= 0.0f)
                        continue;

                    bool isEar = true;

                    for (int j = 0; j < ring.Count && isEar; j++)
                    {
                        int p = ring[j];

                        if (p != a && p != b && p != c && isInTriangle(pts[p], pts[a], pts[b], pts[c]))
                            isEar = false;
                    }

                    if (isEar)
                    {
                        parts.Add(new List<int> { a, b, c });
                        ring.RemoveAt(i);
                        clipped = true;
                    }
                }

                if (!clipped)
                    break;
            }

            parts.Add(ring);

            // merge parts that share a diagonal
            bool merged = true;

            while (merged)
            {
                merged = false;

                for (int i = 0; i < parts.Count && !merged; i++)
                {
                    for (int j = i + 1; j < parts.Count && !merged; j++)
                    {
                        var m = tryMerge(parts[i], parts[j], pts, maxVertices);

                        if (m != null)
                        {
                            parts[i] = m;
                            parts.RemoveAt(j);
                            merged = true;
                        }
                    }
                }
            }

            var result = new List<Vertices>();

            foreach (var part in parts)
            {
                var v = new Vertices();

                foreach (int k in part)
                    v.Add(pts[k]);

                if (v.Count >= 3 && v.GetSignedArea() > 1e-6f)
                    result.Add(v);
            }

            return result;
        }

        // drops repeated and collinear points
        static Vertices clean(Vertices outline)
        {
            var pts = new Vertices(outline);
            bool removed = true;

            while (removed && pts.Count > 3)
            {
                removed = false;

                for (int i = 0; i < pts.Count && pts.Count > 3; i++)
                {
                    Vector2 a = pts[(i + pts.Count - 1) % pts.Count];
                    Vector2 b = pts[i];
                    Vector2 c = pts[(i + 1) % pts.Count];
                    Vector2 e1 = b - a;
                    Vector2 e2 = c - b;

                    if (e1.LengthSquared() < 1e-10f ||
                        Math.Abs(MathUtils.Cross(e1, e2)) <= 1e-3f * e1.Length() * e2.Length())
                    {
                        pts.RemoveAt(i);
                        removed = true;
                    }
                }
            }

            return pts;
        }

        // points on the border count as inside, so that no diagonal runs through another point
        static bool isInTriangle(Vector2 p, Vector2 a, Vector2 b, Vector2 c)
        {
            const float eps = -1e-6f;

            return MathUtils.Cross(b - a, p - a) >= eps &&
                MathUtils.Cross(c - b, p - b) >= eps &&
                MathUtils.Cross(a - c, p - c) >= eps;
        }

        static List<int> tryMerge(List<int> p, List<int> q, Vertices pts, int maxVertices)
        {
            if (p.Count + q.Count - 2 > maxVertices)
                return null;

            for (int k = 0; k < p.Count; k++)
            {
                int a = p[k];
                int b = p[(k + 1) % p.Count];

                for (int m = 0; m < q.Count; m++)
                {
                    if (q[m] != b || q[(m + 1) % q.Count] != a)
                        continue;

                    // walk p from b round to a, then q's vertices after a up to before b
                    var r = new List<int>();

                    for (int i = 0; i < p.Count; i++)
                        r.Add(p[(k + 1 + i) % p.Count]);

                    for (int i = 2; i < q.Count; i++)
                        r.Add(q[(m + i) % q.Count]);

                    for (int i = 0; i < r.Count; i++)
                    {
                        Vector2 v0 = pts[r[(i + r.Count - 1) % r.Count]];
                        Vector2 v1 = pts[r[i]];
                        Vector2 v2 = pts[r[(i + 1) % r.Count]];

                        if (MathUtils.Cross(v1 - v0, v2 - v1) < 0.0f)
                            return null;
                    }

                    return r;
                }
            }

            return null;
        }
    }
}
