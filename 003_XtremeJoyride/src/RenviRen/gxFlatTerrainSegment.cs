/*
 * Builds one flat stretch of ground as a chain of Farseer edge fixtures on one body, and draws it
 * as a black stroke over a textured fill that reaches below its lowest point. Create lays out ten
 * points at one height in a shared static buffer and passes them to the constructor. The
 * constructor copies them into Pts, builds the physics chain when a world is given, then calls
 * CreateGraphics. InitGraphics must run first, because CreateGraphics reads the _isOdd array sized
 * there.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;
using Dragonfly;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace RenviRen
{
    public class gxFlatTerrainSegment
    {
        /// <summary>
        /// Segment index 0 goes in Cat2 and every other index goes in Cat20; both collide with all
        /// categories.
        /// </summary>
        public const Category CC_TERRAIN_LOWER = Category.Cat2;
        public const Category CC_TERRAIN_UPPER = Category.Cat20;
        public const Category CC_TERRAIN_COLLIDE = Category.All;
        
        private Body _body;
        private float _baseline = 0;
        private const float _basePadding = 15;
        /// <summary>
        /// Points in physics units. LeadingEdge and TrailingEdge are the first and last points
        /// multiplied by 100, while SeamlessEdge is the second-to-last point left unscaled.
        /// </summary>
        public Vector2[] Pts;
        public Vector2 LeadingEdge;
        public Vector2 TrailingEdge;
        public Vector2 SeamlessEdge;
        public Color TexColor;
        public float TexScale;

        public float Width { get { return TrailingEdge.X - LeadingEdge.X; } }
        public float Slope { get { return (TrailingEdge.Y - LeadingEdge.Y) / (TrailingEdge.X - LeadingEdge.X); } }

        private const int _numSlices = 10;
        /// <summary>
        /// Scratch buffers shared by all instances. Refilling _sliceVerts in a later Create call
        /// leaves earlier segments unchanged, because the constructor copies each Vector2 struct
        /// into a new Pts array.
        /// </summary>
        private static Vector2[] _sliceVerts = new Vector2[_numSlices];
        private static List<Vector2[]> _fillTriangles = new List<Vector2[]>() { new Vector2[3], new Vector2[3] };
        private static Vector2[] _strokeTriangles = new Vector2[6];
        private static Random _rand = new Random();

        /// <summary>
        /// One flag per segment index, sized by InitGraphics. While it is false, CreateGraphics
        /// writes the index's odd slot range; while true, the even one. Each call flips it, so
        /// rebuilds of one index alternate between the two ranges.
        /// </summary>
        private static bool[] _isOdd;
        private int _index;
        private int _evenVertexStart;
        private int _oddVertexStart;

        public gxFlatTerrainSegment(World world, Vector2[] points, Vector2 v0, Color color, float texScale, int index)
            : this(world, points, v0, color, texScale, points.Length, index)
        { }

        public gxFlatTerrainSegment(World world, Vector2[] points, Vector2 v0, Color color, float texScale, int vertexCount, int index)
        {
            _index = index;
            _evenVertexStart = 54 * (index * 2); // 54 = 9 * 3 * 2 (verts/stroke * verts/triangle * num terrain)
            // Index 1, for example, gets range starts 108 and 162; index 0 gets 0 and 54.
            _oddVertexStart = 54 * (index * 2 + 1);

            TexColor = color;
            TexScale = ((index != 0) ? 1.1f : 1) * texScale;

            Pts = new Vector2[vertexCount];
            LeadingEdge = points[0] * 100;
            TrailingEdge = points[vertexCount - 1] * 100;
            SeamlessEdge = points[vertexCount - 2];

            // With a null world only Pts and _baseline are filled, so the segment can be drawn
            // without a body and Destroy has nothing to dispose.
            if (world != null)
            {
                _body = new Body(world);
                _body.Friction = 1.75f;
                _body.Restitution = 0.1f;
                _body.xMiscInt = (int)gxCollisionType.TERRAIN_MAIN; // world object category
                _body.xMiscFloat = _index;
                // The first edge needs at least three points: its leading ghost vertex is the
                // caller's v0 and its trailing ghost is points[2], which lets Farseer smooth
                // contacts across the joints.
                EdgeShape shape = new EdgeShape(points[0], points[1]);
                shape.HasVertex0 = true;
                shape.HasVertex3 = true;
                shape.Vertex0 = v0;
                shape.Vertex3 = points[2];
                Fixture fixture = _body.CreateFixture(shape);
                fixture.xMiscInt = (int)gxCollisionType.TERRAIN_MAIN;

                for (int i = 0; i < vertexCount; i++)
                {
                    // Later edges run from i to i+1 for i from 1 to vertexCount-2. Each takes the
                    // previous point as its leading ghost, and a trailing ghost only while a point
                    // two ahead exists, so the last edge has none.
                    if (i > 0 && i < vertexCount - 1)
                    {
                        shape = new EdgeShape(points[i], points[i + 1]);
                        shape.HasVertex0 = true;
                        shape.Vertex0 = points[i - 1];

                        if (i < vertexCount - 2)
                        {
                            shape.HasVertex3 = true;
                            shape.Vertex3 = points[i + 2];
                        }

                        fixture = _body.CreateFixture(shape);
                        fixture.xMiscInt = (int)gxCollisionType.TERRAIN_MAIN;
                    }

                    if (points[i].Y > _baseline)
                        _baseline = points[i].Y;

                    Pts[i] = points[i];
                }

                _body.CollisionCategories = (index == 0) ? CC_TERRAIN_LOWER : CC_TERRAIN_UPPER;
                _body.CollidesWith = CC_TERRAIN_COLLIDE;
            }
            else
            {
                for (int i = 0; i < vertexCount; i++)
                {
                    if (points[i].Y > _baseline)
                        _baseline = points[i].Y;

                    Pts[i] = points[i];
                }
            }

            CreateGraphics(vertexCount);
        }

        public void CreateGraphics(int vertexCount)
        {
            int strokeVertexCount = 0;
            int sliceVertexCount = 0;
            int sliceVertexStart = _isOdd[_index] ? _evenVertexStart : _oddVertexStart;
            Vector2 p0 = Vector2.Zero;
            Vector2 p1 = Vector2.Zero;

            for (int i = 0; i < vertexCount - 1; ++i)
            {
                p0.X = Pts[i].X * 100; p0.Y = Pts[i].Y * 100;
                p1.X = Pts[i + 1].X * 100; p1.Y = Pts[i + 1].Y * 100;
                // Each edge, scaled by 100, becomes a 2-unit thick line whose triangles land in
                // _strokeTriangles; its slot offset grows by 2 per edge.
                xPolygonTools.CreateThickLine(ref p0, ref p1, 2, ref _strokeTriangles, ref strokeVertexCount);
                xGraphics.Instance.AddSolidTriangles(_strokeTriangles, Color.Black, .1f, 2, sliceVertexStart + (i * 2));

                // The two fill triangles cover the quad under the edge: (p0, p1, p1 at base) and
                // (p0, p1 at base, p0 at base), where base is (_baseline + 15) * 100, so a
                // baseline of 3 gives 1800.
                _fillTriangles[0][0] = p0;
                _fillTriangles[0][1] = p1;
                _fillTriangles[0][2].X = p1.X;
                _fillTriangles[0][2].Y = (_baseline + _basePadding) * 100;

                _fillTriangles[1][0] = p0;
                _fillTriangles[1][1].X = p1.X;
                _fillTriangles[1][1].Y = (_baseline + _basePadding) * 100;

                _fillTriangles[1][2].X = p0.X;
                _fillTriangles[1][2].Y = (_baseline + _basePadding) * 100;

                xGraphics.Instance.AddTexturedPolygon(_fillTriangles[0], TexColor, .2f, TexScale, sliceVertexStart + sliceVertexCount);
                xGraphics.Instance.AddTexturedPolygon(_fillTriangles[1], TexColor, .2f, TexScale, sliceVertexStart + sliceVertexCount + 1);

                sliceVertexCount += 2;
            }
            _isOdd[_index] = !_isOdd[_index];
        }

        public void Destroy()
        {
            if (_body != null)
                _body.Dispose();
        }

        /// <summary>
        /// Scans from the right and returns the last point whose X is strictly below x, in physics
        /// units. With X values 0, 1, 2, an x of 1.5 gives the point at 1; an x at or left of every
        /// point gives Vector2.Zero.
        /// </summary>
        public Vector2 GetNearestVertex(float x)
        {
            int numVertices = Pts.Length;
            for (int i = numVertices - 1; i >= 0; i--)
            {
                if (x > Pts[i].X)
                    return Pts[i];
            }

            return Vector2.Zero;
        }

        /// <summary>
        /// Points are spaced exactly 100 apart at leadingEdge.Y, since randWidth is 0. A start
        /// segment begins 10 to the left with two 300-wide gaps, so from X = 0 it spans -10 to
        /// 1290; other segments span 0 to 900.
        /// </summary>
        public static gxFlatTerrainSegment Create(World world, Vector2 leadingEdge, Vector2 v0, bool isStart, int index)
        {
            float sliceWidth = 100;
            float randWidth = 0;
            float randHeight = 0;
            float startOffsetX = 0;
            float startOffsetY = 0;

            if (isStart)
            {
                _sliceVerts[0].X = leadingEdge.X - 10;
                _sliceVerts[0].Y = leadingEdge.Y;
            }
            else
            {
                _sliceVerts[0].X = leadingEdge.X;
                _sliceVerts[0].Y = leadingEdge.Y;
            }

            for (int i = 1; i < _numSlices; i++)
            {
                if (isStart && i < 3)
                {
                    if (i == 1)
                    {
                        _sliceVerts[i].X = _sliceVerts[i - 1].X + sliceWidth * 3;
                        _sliceVerts[i].Y = _sliceVerts[i - 1].Y;
                    }
                    else
                    {
                        _sliceVerts[i].X = _sliceVerts[i - 1].X + sliceWidth * 3;
                        _sliceVerts[i].Y = _sliceVerts[i - 1].Y;
                    }
                }
                else
                {
                    _sliceVerts[i].X = _sliceVerts[i - 1].X + sliceWidth + (float)(_rand.NextDouble() * randWidth);
                    _sliceVerts[i].Y = _sliceVerts[i - 1].Y;
                }
            }

            return new gxFlatTerrainSegment(world, _sliceVerts, v0, Color.SandyBrown, .01f, index);
        }

        /// <summary>
        /// Must run before any segment is created, sized above every index used; it also flushes
        /// and clears xGraphics.
        /// </summary>
        public static void InitGraphics(int numIndexes)
        {
            _isOdd = new bool[numIndexes];
            xGraphics.Instance.Flush();
            xGraphics.Instance.Clear();
        }
    }
}
