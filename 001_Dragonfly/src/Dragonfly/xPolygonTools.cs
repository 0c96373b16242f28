using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dragonfly
{
    /// <summary>
    /// Static helpers that build polygon vertices in Vector2 form, plus triangle lists for thick
    /// lines.
    /// </summary>
    public class xPolygonTools
    {
        /// <summary>
        /// Returns vertices for a rounded rectangle
        /// The rectangle is centered at the origin
        /// A segment parameter of 0 creates a rectangle whose corners are cut off by the rounding amounts
        /// </summary>
        /// <param name="width">Defines the rectangle's width</param>
        /// <param name="height">Defines the rectangle's height</param>
        /// <param name="xRadius">Horizontal rounding amount</param>
        /// <param name="yRadius">Vertical rounding amount</param>
        /// <param name="segments">Defines the smoothness of the corners. A segment parameter of 0 outputs straight cut corners</param>
        /// <returns>Predefined vertices forming a polygon</returns>
        public static Vector2[] CreateRoundedRectangle(float width, float height, float xRadius, float yRadius, int segments)
        {
            // A radius of exactly half the size is allowed. At that value the straight edge
            // between two corners has zero length.
            if (yRadius > height / 2 || xRadius > width / 2)
            {
                throw new Exception("Rounding amount can't be more than half the height and width respectively.");
            }
            else if (segments < 0)
            {
                throw new Exception("Segments must be zero or more.");
            }

            List<Vector2> verts = new List<Vector2>();

            // Eight vertices, two for each corner cut. For example, width 10, height 6 and radii 2
            // and 1 start with (3,-3) and then (5,-2).
            if (segments == 0) // return a rectangle with straight cut corners
            {
                verts.Add(new Vector2(width * 0.5f - xRadius, -height * 0.5f));
                verts.Add(new Vector2(width * 0.5f, -height * 0.5f + yRadius));
                verts.Add(new Vector2(width * 0.5f, height * 0.5f - yRadius));
                verts.Add(new Vector2(width * 0.5f - xRadius, height * 0.5f));
                verts.Add(new Vector2(-width * 0.5f + xRadius, height * 0.5f));
                verts.Add(new Vector2(-width * 0.5f, height * 0.5f - yRadius));
                verts.Add(new Vector2(-width * 0.5f, -height * 0.5f + yRadius));
                verts.Add(new Vector2(-width * 0.5f + xRadius, -height * 0.5f));
            }
            else // return a rounded rectangle with a defined corner quality
            {

                // Each corner gets numNodes / 4 = segments + 2 vertices. One angle repeats at each
                // of the four corner changes, so the full turn is split into numNodes - 4 steps.
                // For example, segments 2 gives 16 nodes, delta 30° and 4 nodes per corner.
                int numNodes = segments * 4 + 8;
                float delta = MathHelper.TwoPi / (numNodes - 4);
                int quarterNodes = (numNodes / 4);

                Vector2 offset = new Vector2(width / 2 - xRadius, height / 2 - yRadius);
                // The first vertex is the start of the first corner at angle 0.
                verts.Add(offset + new Vector2(xRadius, -yRadius + yRadius));

                // This lags the angle by one step at each corner change. The new corner then
                // starts at the angle where the previous one ended, which leaves a straight edge
                // between them.
                short offsetMultiplier = 0;
                for (int i = 1; i < numNodes; i++)
                {
                    // Corners change at the quarter marks: X flips at the first and third, Y flips
                    // at the second.
                    if (i - quarterNodes == 0 || i - quarterNodes * 3 == 0)
                    {
                        offset.X *= -1;
                        offsetMultiplier--;
                    }
                    else if (i - quarterNodes * 2 == 0)
                    {
                        offset.Y *= -1;
                        offsetMultiplier--;
                    }
                    // The angle is negated and Y is scaled by -yRadius, so y works out to yRadius
                    // * sin of the positive angle.
                    verts.Add(offset + new Vector2(xRadius * (float)Math.Cos(delta * -(i + offsetMultiplier)), -yRadius * (float)Math.Sin(delta * -(i + offsetMultiplier))));
                }
            }

            return verts.ToArray();
        }

        /// <summary>
        /// Creates a circle and returns the vertices of its polygon represenetation
        /// </summary>
        public static Vector2[] CreateEllipse(float xRadius, float yRadius, int numberOfEdges)
        {
            // Vertex 0 sits at angle 0 and the others follow in decreasing angle. A numberOfEdges
            // of 0 or 1 returns only (xRadius, 0).
            List<Vector2> verts = new List<Vector2>();

            // For example, 8 edges give a step of 45°.
            float delta = MathHelper.TwoPi / numberOfEdges;

            verts.Add(new Vector2(xRadius, 0));

            for (int i = numberOfEdges - 1; i > 0; --i)
            {
                verts.Add(new Vector2(xRadius * (float)Math.Cos(delta * i), -yRadius * (float)Math.Sin(delta * i)));
            }

            return verts.ToArray();
        }

        public static Vector2[] CreateCircle(float radius, int numberOfEdges)
        {
            return CreateEllipse(radius, radius, numberOfEdges);
        }

        /// <summary>
        /// Returns two triangles for the body and a fan of π/20 slices around startPoint only. The
        /// end point gets no fan.
        /// </summary>
        public static List<Vector2[]> CreateThickLine(Vector2 startPoint, Vector2 endPoint, float thickness)
        {
            List<Vector2[]> verts = new List<Vector2[]>();
            verts.Add(new Vector2[3]);
            verts.Add(new Vector2[3]);

            //Line
            Vector2 point1;
            Vector2 point2;
            Vector2 point3;
            Vector2 point4;

            Vector2 delta = endPoint - startPoint;
            // If startPoint equals endPoint, this normalizes a zero vector and delta is not
            // finite.
            delta.Normalize();

            // Each end is pushed out by half the thickness along the line.
            startPoint -= delta * thickness * .5f;
            endPoint += delta * thickness * .5f;

            // The normal is scaled by the full thickness. The body therefore reaches thickness on
            // each side, and the fan radius matches it.
            Vector2 normal = new Vector2(-delta.Y, delta.X) * thickness;

            point1 = startPoint + normal;
            point2 = startPoint - normal;
            point3 = endPoint + normal;
            point4 = endPoint - normal;

            verts[0][0] = point1;
            verts[0][1] = point3;
            verts[0][2] = point2;

            verts[1][0] = point2;
            verts[1][1] = point3;
            verts[1][2] = point4;

            //start dot
            int count = verts.Count;

            for (float i = MathHelper.Pi / 20, a = 0; a < MathHelper.TwoPi - i; a += i)
            {
                verts.Add(new Vector2[3]);

                verts[count][0] = startPoint;
                verts[count][1] = startPoint + new Vector2(thickness * (float)Math.Cos(a), thickness * (float)Math.Sin(a));
                verts[count][2] = startPoint + new Vector2(thickness * (float)Math.Cos(a + i), thickness * (float)Math.Sin(a + i));
                count += 1;

            }

            return verts;
        }

        /// <summary>
        /// Appends to result instead of building a new list, so existing entries stay in front. The
        /// two body triangles are always the last two added before the fan.
        /// </summary>
        public static List<Vector2[]> CreateThickLine(Vector2 startPoint, Vector2 endPoint, float thickness, List<Vector2[]> result)
        {
            //Line
            Vector2 point1;
            Vector2 point2;
            Vector2 point3;
            Vector2 point4;

            Vector2 delta = endPoint - startPoint;
            delta.Normalize();

            startPoint -= delta * thickness * .5f;
            endPoint += delta * thickness * .5f;

            Vector2 normal = new Vector2(-delta.Y, delta.X) * thickness;

            point1 = startPoint + normal;
            point2 = startPoint - normal;
            point3 = endPoint + normal;
            point4 = endPoint - normal;

            result.Add(new Vector2[3]);
            result.Add(new Vector2[3]);

            result[result.Count - 2][0] = point1;
            result[result.Count - 2][1] = point3;
            result[result.Count - 2][2] = point2;

            result[result.Count - 1][0] = point2;
            result[result.Count - 1][1] = point3;
            result[result.Count - 1][2] = point4;

            //start Dot
            int count = result.Count;

            for (float i = MathHelper.Pi / 20, a = 0; a < MathHelper.TwoPi - i; a += i)
            {
                result.Add(new Vector2[3]);

                result[count][0] = startPoint;
                result[count][1] = startPoint + new Vector2(thickness * (float)Math.Cos(a), thickness * (float)Math.Sin(a));
                result[count][2] = startPoint + new Vector2(thickness * (float)Math.Cos(a + i), thickness * (float)Math.Sin(a + i));
                count += 1;

            }

            return result;
        }

        /// <summary>
        /// Scratch values for the ref overload below. Every call overwrites them, and no state is
        /// carried between calls.
        /// </summary>
        private static Vector2 _delta;
        private static Vector2 _normal;
        private static Vector2 _p0;
        private static Vector2 _p1;
        private static Vector2 _p2;
        private static Vector2 _p3;

        /// <summary>
        /// Thickens a line creating a thick line between the specified start and end point.
        /// </summary>
        /// <param name="startPoint">The position of the first Vertex</param>
        /// <param name="endPoint">The position of the last Vertex</param>
        /// <param name="thickness">The thickness of the thick line.</param>
        public static void CreateThickLine(ref Vector2 startPoint, ref Vector2 endPoint, float thickness, ref Vector2[] result, ref int numVertices)
        {
            _delta.X = endPoint.X - startPoint.X;
            _delta.Y = endPoint.Y - startPoint.Y;
            _delta.Normalize();

            startPoint.X -= _delta.X * thickness * 0.5f;
            startPoint.Y -= _delta.Y * thickness * 0.5f;

            endPoint.X += _delta.X * thickness * 0.5f;
            endPoint.Y += _delta.Y * thickness * 0.5f;

            _normal.X = _delta.Y * -thickness;
            _normal.Y = _delta.X * thickness;

            _p0.X = startPoint.X + _normal.X;
            _p0.Y = startPoint.Y + _normal.Y;

            _p1.X = startPoint.X - _normal.X;
            _p1.Y = startPoint.Y - _normal.Y;

            _p2.X = endPoint.X + _normal.X;
            _p2.Y = endPoint.Y + _normal.Y;

            _p3.X = endPoint.X - _normal.X;
            _p3.Y = endPoint.Y - _normal.Y;

            result[0] = _p0;
            result[1] = _p2;
            result[2] = _p1;

            result[3] = _p1;
            result[4] = _p2;
            result[5] = _p3;

            numVertices = 6;
        }

        /// <summary>
        /// Works on a copy, so sourceVerts is never changed. The list is treated as open: the first
        /// and last vertices are never removed. Fewer than 3 vertices come back unchanged.
        /// </summary>
        public static Vector2[] Simplify(Vector2[] sourceVerts, float threshold)
        {
            //Copy the given vertices into a new array.
            List<Vector2> vertices = new List<Vector2>();
            for (int i = 0; i < sourceVerts.Length; i++)
                vertices.Add(sourceVerts[i]);

            Vector2 d1, d2; //directions of the lines connecting the vertices
            float edgeLength; //summed length of the two edges meeting at a vertex

            int index = 2;

            for (; index < vertices.Count; index++)
            {
                edgeLength = 0;

                //Sum the lengths of the two edges meeting at the middle vertex.
                edgeLength += (vertices[index] - vertices[index - 1]).Length();
                edgeLength += (vertices[index - 1] - vertices[index - 2]).Length();

                //If both edges together are short enough the middle vertex is removed.
                if (edgeLength <= threshold)
                {
                    vertices.RemoveAt(index - 1);
                    continue;
                }

                //If the directions of the two edges differ by less than 0.1
                //the middle vertex lies on a nearly straight line and is removed.
                d1 = vertices[index] - vertices[index - 1];
                d2 = vertices[index - 1] - vertices[index - 2];
                d1.Normalize(); d2.Normalize();

                // For unit vectors, a difference under 0.1 means the turn is below about 5.7°.
                if ((d1 - d2).Length() < .1f)
                {
                    vertices.RemoveAt(index - 1);
                    continue;
                }
            }

            //return the array of reduced vertices.
            return vertices.ToArray();
        }

    }
}
