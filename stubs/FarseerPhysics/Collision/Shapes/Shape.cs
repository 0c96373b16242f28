// Stands in for Farseer Physics' collision shapes: circles (wheels, sensors), convex polygons (chassis parts)
// and edges (terrain), each with its mass from its density.
using System;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Collision.Shapes
{
    public abstract class Shape
    {
        // order of the shapes in a contact: edge, circle, polygon
        internal int Rank;
        internal float Density;

        // mass, centre of mass and rotational inertia about the body origin
        internal abstract void ComputeMass(out float mass, out Vector2 center, out float inertia);

        internal abstract void ComputeAABB(ref Transform xf, out Vector2 lower, out Vector2 upper);

        // farthest distance of the shape from a point of the body
        internal abstract float GetExtent(Vector2 localPoint);
    }

    public class CircleShape : Shape
    {
        internal float Radius;
        internal Vector2 Position;

        public CircleShape(float radius, float density)
        {
            Rank = 1;
            Radius = radius;
            Density = density;
        }

        internal override void ComputeMass(out float mass, out Vector2 center, out float inertia)
        {
            mass = Density * MathHelper.Pi * Radius * Radius;
            center = Position;
            inertia = mass * (0.5f * Radius * Radius + Position.LengthSquared());
        }

        internal override void ComputeAABB(ref Transform xf, out Vector2 lower, out Vector2 upper)
        {
            Vector2 p = xf.Apply(Position);
            lower = new Vector2(p.X - Radius, p.Y - Radius);
            upper = new Vector2(p.X + Radius, p.Y + Radius);
        }

        internal override float GetExtent(Vector2 localPoint)
        {
            return (Position - localPoint).Length() + Radius;
        }
    }

    public class PolygonShape : Shape
    {
        internal Vector2[] Normals;
        internal Vector2 Centroid;

        public Vertices Vertices { get; private set; }

        // the points are kept counter-clockwise (x right, y up terms), so the outward normal of edge i is (e.Y, -e.X)
        internal PolygonShape(Vertices vertices, float density)
        {
            Rank = 2;
            Density = density;
            Vertices = new Vertices(vertices);

            if (Vertices.GetSignedArea() < 0.0f)
                Vertices.Reverse();

            Normals = new Vector2[Vertices.Count];

            for (int i = 0; i < Vertices.Count; i++)
            {
                Vector2 e = Vertices[(i + 1) % Vertices.Count] - Vertices[i];
                Normals[i] = Vector2.Normalize(new Vector2(e.Y, -e.X));
            }

            Centroid = Vertices.GetCentroid();
        }

        internal override void ComputeMass(out float mass, out Vector2 center, out float inertia)
        {
            Vector2 s = Vertices[0];
            float area = 0.0f;
            float I = 0.0f;
            Vector2 c = Vector2.Zero;

            for (int i = 1; i < Vertices.Count - 1; i++)
            {
                Vector2 e1 = Vertices[i] - s;
                Vector2 e2 = Vertices[i + 1] - s;
                float d = MathUtils.Cross(e1, e2);
                area += 0.5f * d;
                c += 0.5f * d * (e1 + e2) / 3.0f;

                float intx2 = e1.X * e1.X + e2.X * e1.X + e2.X * e2.X;
                float inty2 = e1.Y * e1.Y + e2.Y * e1.Y + e2.Y * e2.Y;
                I += d / 12.0f * (intx2 + inty2);
            }

            mass = Density * area;
            c /= area;
            center = c + s;
            // about s, then moved to the body origin through the centre of mass
            inertia = Density * I + mass * (center.LengthSquared() - c.LengthSquared());
        }

        internal override void ComputeAABB(ref Transform xf, out Vector2 lower, out Vector2 upper)
        {
            lower = upper = xf.Apply(Vertices[0]);

            for (int i = 1; i < Vertices.Count; i++)
            {
                Vector2 p = xf.Apply(Vertices[i]);
                lower = Vector2.Min(lower, p);
                upper = Vector2.Max(upper, p);
            }
        }

        internal override float GetExtent(Vector2 localPoint)
        {
            float d = 0.0f;

            foreach (var v in Vertices)
                d = Math.Max(d, (v - localPoint).Length());

            return d;
        }
    }

    // one segment of a chain; Vertex0 and Vertex3 are its neighbours' far ends, so that shapes slide over the joins
    public class EdgeShape : Shape
    {
        internal Vector2 Vertex1;
        internal Vector2 Vertex2;

        public bool HasVertex0 { get; set; }
        public bool HasVertex3 { get; set; }
        public Vector2 Vertex0 { get; set; }
        public Vector2 Vertex3 { get; set; }

        public EdgeShape(Vector2 start, Vector2 end)
        {
            Rank = 0;
            Vertex1 = start;
            Vertex2 = end;
        }

        internal override void ComputeMass(out float mass, out Vector2 center, out float inertia)
        {
            mass = 0.0f;
            center = 0.5f * (Vertex1 + Vertex2);
            inertia = 0.0f;
        }

        internal override void ComputeAABB(ref Transform xf, out Vector2 lower, out Vector2 upper)
        {
            Vector2 a = xf.Apply(Vertex1);
            Vector2 b = xf.Apply(Vertex2);
            lower = Vector2.Min(a, b);
            upper = Vector2.Max(a, b);
        }

        internal override float GetExtent(Vector2 localPoint)
        {
            return Math.Max((Vertex1 - localPoint).Length(), (Vertex2 - localPoint).Length());
        }
    }
}
