// Stands in for Farseer Physics' collision detection: finds where two fixtures touch, or will touch within
// `margin` metres (the speculative contacts that keep fast wheels from passing through the terrain).
using System;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision
{
    internal static class Narrowphase
    {
        // how far past a concave (valley) corner an edge still holds up polygon corners
        const float _cornerReach = 0.1f;

        static Vector2[] _va = new Vector2[Settings.MaxPolygonVertices];
        static Vector2[] _na = new Vector2[Settings.MaxPolygonVertices];
        static Vector2[] _vb = new Vector2[Settings.MaxPolygonVertices];
        static Vector2[] _nb = new Vector2[Settings.MaxPolygonVertices];

        // shape a's rank is never above shape b's: edge-circle, edge-polygon, circle-circle, circle-polygon, polygon-polygon
        internal static void Collide(Shape a, ref Transform xa, Shape b, ref Transform xb, float margin, ref Manifold m)
        {
            // Unlike Farseer's own collision routines, which give a manifold type, a local normal
            // and at most two local points for the solver to transform, this stub writes each
            // point, its normal and its separation directly in world coordinates. It also adds
            // points whose separation is positive, up to margin.
            m.PointCount = 0;

            if (b is CircleShape)
            {
                var cb = (CircleShape)b;
                Vector2 c = xb.Apply(cb.Position);

                if (a is EdgeShape)
                    edgeCircle((EdgeShape)a, ref xa, c, cb.Radius, margin, ref m);
                else if (a is CircleShape)
                    circleCircle(xa.Apply(((CircleShape)a).Position), ((CircleShape)a).Radius, c, cb.Radius, margin, ref m);
            }
            else if (b is PolygonShape)
            {
                var pb = (PolygonShape)b;
                int nb = toWorld(pb, ref xb, _vb, _nb);

                if (a is EdgeShape)
                    edgePolygon((EdgeShape)a, ref xa, _vb, _nb, nb, xb.Apply(pb.Centroid), margin, ref m);
                else if (a is CircleShape)
                    circlePolygon(xa.Apply(((CircleShape)a).Position), ((CircleShape)a).Radius, _vb, _nb, nb, margin, ref m);
                else
                    polygonPolygon(_va, _na, toWorld((PolygonShape)a, ref xa, _va, _na), _vb, _nb, nb, margin, ref m);
            }
        }

        static int toWorld(PolygonShape p, ref Transform xf, Vector2[] verts, Vector2[] normals)
        {
            int n = Math.Min(p.Vertices.Count, verts.Length);

            for (int i = 0; i < n; i++)
            {
                verts[i] = xf.Apply(p.Vertices[i]);
                normals[i] = xf.Rotate(p.Normals[i]);
            }

            return n;
        }

        static void add(ref Manifold m, Vector2 point, Vector2 normal, float separation, int id)
        {
            if (m.PointCount == Manifold.MaxPoints)
                return;

            m.Points[m.PointCount].Point = point;
            m.Points[m.PointCount].Normal = normal;
            m.Points[m.PointCount].Separation = separation;
            m.Points[m.PointCount].Id = id;
            m.PointCount++;
        }

        static void circleCircle(Vector2 ca, float ra, Vector2 cb, float rb, float margin, ref Manifold m)
        {
            Vector2 d = cb - ca;
            float dist = d.Length();
            float sep = dist - ra - rb;

            if (sep > margin)
                return;

            Vector2 n = dist > 1e-6f ? d / dist : new Vector2(0.0f, -1.0f);
            add(ref m, ca + n * (ra + 0.5f * sep), n, sep, 0);
        }

        static void circlePolygon(Vector2 c, float r, Vector2[] v, Vector2[] n, int count, float margin, ref Manifold m)
        {
            int best = 0;
            float maxSep = float.MinValue;

            for (int i = 0; i < count; i++)
            {
                float s = Vector2.Dot(n[i], c - v[i]);

                if (s > r + margin)
                    return;

                if (s > maxSep)
                {
                    maxSep = s;
                    best = i;
                }
            }

            Vector2 v1 = v[best];
            Vector2 v2 = v[(best + 1) % count];
            Vector2 normal = n[best];
            float dist = maxSep;

            if (maxSep > 0.0f)
            {
                Vector2 corner = Vector2.Zero;
                bool atCorner = false;

                if (Vector2.Dot(c - v1, v2 - v1) <= 0.0f)
                {
                    corner = v1;
                    atCorner = true;
                }
                else if (Vector2.Dot(c - v2, v1 - v2) <= 0.0f)
                {
                    corner = v2;
                    atCorner = true;
                }

                if (atCorner)
                {
                    Vector2 d = c - corner;
                    dist = d.Length();

                    if (dist > 1e-6f)
                        normal = d / dist;
                }
            }

            float sep = dist - r;

            if (sep > margin)
                return;

            // normal points from the polygon to the circle; the circle is fixture A
            add(ref m, c - normal * (r + 0.5f * sep), -normal, sep, 0);
        }

        static void edgeCircle(EdgeShape edge, ref Transform xf, Vector2 c, float r, float margin, ref Manifold m)
        {
            Vector2 v1 = xf.Apply(edge.Vertex1);
            Vector2 v2 = xf.Apply(edge.Vertex2);
            Vector2 e = v2 - v1;
            float length = e.Length();

            if (length < 1e-6f)
                return;

            Vector2 u = e / length;
            Vector2 n = new Vector2(u.Y, -u.X);
            float t = Vector2.Dot(c - v1, u);
            float s = Vector2.Dot(c - v1, n);

            if (s < 0.0f)
            {
                n = -n;
                s = -s;
            }

            if (t <= 0.0f)
            {
                // a neighbour that the circle lies alongside owns this corner
                if (edge.HasVertex0)
                {
                    Vector2 v0 = xf.Apply(edge.Vertex0);
                    Vector2 e0 = v1 - v0;

                    if (Vector2.Dot(c - v0, e0) < e0.LengthSquared())
                        return;
                }

                circleCorner(c, r, v1, n, margin, 1, ref m);
            }
            else if (t >= length)
            {
                if (edge.HasVertex3)
                    return;

                circleCorner(c, r, v2, n, margin, 2, ref m);
            }
            else
            {
                // in a valley the neighbour whose line is nearer owns the circle: one edge of a chain at a time
                Vector2 v0 = xf.Apply(edge.Vertex0);
                Vector2 v3 = xf.Apply(edge.Vertex3);

                if ((edge.HasVertex0 && Vector2.Dot(v1 - v0, n) < 0.0f && isNearer(c, v0, v1, n, s)) ||
                    (edge.HasVertex3 && Vector2.Dot(v3 - v2, n) > 0.0f && isNearer(c, v2, v3, n, s)))
                {
                    return;
                }

                float sep = s - r;

                if (sep <= margin)
                    add(ref m, c - n * (r + 0.5f * sep), n, sep, 0);
            }
        }

        // whether the line through a neighbouring edge, seen from the same side, is nearer to c than distance s
        static bool isNearer(Vector2 c, Vector2 p1, Vector2 p2, Vector2 n, float s)
        {
            Vector2 e = p2 - p1;
            float length = e.Length();

            if (length < 1e-6f)
                return false;

            Vector2 nn = new Vector2(e.Y, -e.X) / length;

            if (Vector2.Dot(nn, n) < 0.0f)
                nn = -nn;

            return Vector2.Dot(c - p1, nn) < s;
        }

        static void circleCorner(Vector2 c, float r, Vector2 corner, Vector2 n, float margin, int id, ref Manifold m)
        {
            Vector2 d = c - corner;
            float dist = d.Length();
            float sep = dist - r;

            if (sep > margin)
                return;

            if (dist > 1e-6f)
                n = d / dist;

            add(ref m, c - n * (r + 0.5f * sep), n, sep, id);
        }

        static void edgePolygon(EdgeShape edge, ref Transform xf, Vector2[] v, Vector2[] nv, int count,
            Vector2 centroid, float margin, ref Manifold m)
        {
            Vector2 v1 = xf.Apply(edge.Vertex1);
            Vector2 v2 = xf.Apply(edge.Vertex2);
            Vector2 e = v2 - v1;
            float length = e.Length();

            if (length < 1e-6f)
                return;

            Vector2 u = e / length;
            Vector2 n = new Vector2(u.Y, -u.X);
            float side = 1.0f;

            // the polygon's side of the edge is its front
            if (Vector2.Dot(centroid - v1, n) < 0.0f)
            {
                n = -n;
                side = -1.0f;
            }

            // a corner is convex (a crest) when the chain turns away from the front there
            bool convex1 = true;
            bool convex2 = true;
            Vector2 n0 = n;

            if (edge.HasVertex0)
            {
                Vector2 e0 = v1 - xf.Apply(edge.Vertex0);
                convex1 = side * MathUtils.Cross(e0, e) >= 0.0f;

                if (e0.LengthSquared() > 1e-12f)
                    n0 = side * Vector2.Normalize(new Vector2(e0.Y, -e0.X));
            }

            if (edge.HasVertex3)
                convex2 = side * MathUtils.Cross(e, xf.Apply(edge.Vertex3) - v2) >= 0.0f;

            float lo = (edge.HasVertex0 && !convex1) ? -_cornerReach : 0.0f;
            float hi = (edge.HasVertex3 && !convex2) ? length + _cornerReach : length;

            // polygon corners against the edge's face
            for (int k = 0; k < count; k++)
            {
                Vector2 d = v[k] - v1;
                float t = Vector2.Dot(d, u);
                float s = Vector2.Dot(d, n);

                if (t >= lo && t <= hi && s <= margin)
                    add(ref m, v[k] - n * (0.5f * s), n, s, k);
            }

            // the edge's ends against the polygon's faces; a shared crest belongs to the edge that starts there
            if (!edge.HasVertex0 || convex1)
                edgeCorner(v1, n, edge.HasVertex0, n0, v, nv, count, margin, 100, ref m);

            if (!edge.HasVertex3)
                edgeCorner(v2, n, false, n, v, nv, count, margin, 101, ref m);
        }

        static void edgeCorner(Vector2 corner, Vector2 n, bool isShared, Vector2 n0, Vector2[] v, Vector2[] nv,
            int count, float margin, int id, ref Manifold m)
        {
            int best = 0;
            float maxSep = float.MinValue;

            for (int i = 0; i < count; i++)
            {
                float s = Vector2.Dot(nv[i], corner - v[i]);

                if (s > margin)
                    return;

                if (s > maxSep)
                {
                    maxSep = s;
                    best = i;
                }
            }

            Vector2 normal = -nv[best];

            // at a crest only the directions between the two edges' normals push the polygon off
            if (isShared && !isBetween(normal, n0, n))
                return;

            // a corner still outside the polygon must lie in front of the face, or that face is not the nearest
            Vector2 face = v[(best + 1) % count] - v[best];
            float t = Vector2.Dot(corner - v[best], face);

            if (maxSep > 0.0f && (t < 0.0f || t > face.LengthSquared()))
                return;

            add(ref m, corner - nv[best] * (0.5f * maxSep), normal, maxSep, id);
        }

        // whether the direction u lies between the directions a and b (less than half a turn apart), give or take a degree
        static bool isBetween(Vector2 u, Vector2 a, Vector2 b)
        {
            const float tolerance = 0.02f;
            float ab = MathUtils.Cross(a, b);

            if (Math.Abs(ab) < 1e-4f)
                return Vector2.Dot(u, a) > 1.0f - tolerance;

            float sign = Math.Sign(ab);

            return MathUtils.Cross(a, u) * sign >= -tolerance && MathUtils.Cross(u, b) * sign >= -tolerance &&
                Vector2.Dot(u, a + b) > 0.0f;
        }

        static void polygonPolygon(Vector2[] va, Vector2[] na, int ca, Vector2[] vb, Vector2[] nb, int cb,
            float margin, ref Manifold m)
        {
            int edgeA;
            float sepA = maxSeparation(va, na, ca, vb, cb, out edgeA);

            if (sepA > margin)
                return;

            int edgeB;
            float sepB = maxSeparation(vb, nb, cb, va, ca, out edgeB);

            if (sepB > margin)
                return;

            // the reference face is the one that separates most; the other polygon's most opposed face is clipped to it
            bool flip = sepB > sepA + 0.1f * Settings.LinearSlop;
            Vector2[] rv = flip ? vb : va;
            Vector2[] rn = flip ? nb : na;
            int rc = flip ? cb : ca;
            int re = flip ? edgeB : edgeA;
            Vector2[] iv = flip ? va : vb;
            Vector2[] inn = flip ? na : nb;
            int ic = flip ? ca : cb;

            Vector2 normal = rn[re];
            int ie = 0;
            float minDot = float.MaxValue;

            for (int i = 0; i < ic; i++)
            {
                float d = Vector2.Dot(inn[i], normal);

                if (d < minDot)
                {
                    minDot = d;
                    ie = i;
                }
            }

            Vector2 p1 = iv[ie];
            Vector2 p2 = iv[(ie + 1) % ic];
            Vector2 r1 = rv[re];
            Vector2 r2 = rv[(re + 1) % rc];
            Vector2 t = Vector2.Normalize(r2 - r1);

            if (!clip(ref p1, ref p2, -t, -Vector2.Dot(t, r1)) || !clip(ref p1, ref p2, t, Vector2.Dot(t, r2)))
                return;

            int id = (flip ? 1000 : 0) + re * 20 + ie * 2;
            float s1 = Vector2.Dot(normal, p1 - r1);
            float s2 = Vector2.Dot(normal, p2 - r1);
            Vector2 n = flip ? -normal : normal;

            if (s1 <= margin)
                add(ref m, p1 - normal * (0.5f * s1), n, s1, id);

            if (s2 <= margin)
                add(ref m, p2 - normal * (0.5f * s2), n, s2, id + 1);
        }

        static float maxSeparation(Vector2[] v1, Vector2[] n1, int c1, Vector2[] v2, int c2, out int edge)
        {
            edge = 0;
            float maxSep = float.MinValue;

            for (int i = 0; i < c1; i++)
            {
                float s = float.MaxValue;

                for (int j = 0; j < c2; j++)
                    s = Math.Min(s, Vector2.Dot(n1[i], v2[j] - v1[i]));

                if (s > maxSep)
                {
                    maxSep = s;
                    edge = i;
                }
            }

            return maxSep;
        }

        // keeps the part of the segment where dot(normal, p) <= offset
        static bool clip(ref Vector2 a, ref Vector2 b, Vector2 normal, float offset)
        {
            float da = Vector2.Dot(normal, a) - offset;
            float db = Vector2.Dot(normal, b) - offset;

            if (da > 0.0f && db > 0.0f)
                return false;

            if (da > 0.0f)
                a += (b - a) * (da / (da - db));
            else if (db > 0.0f)
                b += (a - b) * (db / (db - da));

            return true;
        }
    }
}
