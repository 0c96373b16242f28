/*
 * Builds strips of ground for the driving game. Static factory methods lay out eight control
 * points in a shared static buffer. They expand each span between neighbouring points into
 * cosine-eased points in a second shared buffer, then hand that buffer to the constructor. The
 * constructor copies the points, builds one physics body of chained edge fixtures, and records
 * filled and outlined triangles with the shared xGraphics instance. Points stay in physics units
 * and are multiplied by 100 for edges and graphics. CreateTerrain and ProcessData deal only in raw
 * control-point arrays, and Reset clears the graphics and restarts the alternating slot bank.
 */
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Factories;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RenviRen
{
	// The gxTerrainSegment class defines a series of points (X,Y) that are connected with line segments
	// They are stored in a Vector[] called 'Pts'
	// The first point represents the defining left-most point of the terrain segment
	// and the last point represents the right-most point of the terrain segment
	// There is a Box2D EdgeShape fixture defined between each adjacent pair of Points
	// The ground Body has no mass or velocity (it's like a wall)
	// but the Fixtures do define a slope or shape which the Car needs to interact with
	public class gxTerrainSegment
	{
		#region fields
		public Vector2[] Pts;	// the points that define the terrain shape

		/// <summary>
		/// First and last points multiplied by 100, so they are in drawing units rather than the
		/// units of Pts.
		/// </summary>
		public Vector2 LeadingEdge;
		public Vector2 TrailingEdge;
		/// <summary>
		/// Second-to-last point, left unscaled, unlike the two edges above.
		/// </summary>
		public Vector2 SeamlessEdge;
		public Color TexColor;
		public float TexScale;
		
		/// <summary>
		/// Eight control points written by the style factories; every factory call overwrites them.
		/// </summary>
		private static Vector2[] _sliceVerts = new Vector2[8];
		/// <summary>
		/// Smoothed points, 7 spans times 8 points = 56, reused by each factory call. This works
		/// because the constructor copies what it needs into Pts.
		/// </summary>
		private static Vector2[] _slopeVerts = new Vector2[MAX_SLOPE_VERTS];
		/// <summary>
		/// Two reusable triangles that together fill the quad under one line span.
		/// </summary>
		private static List<Vector2[]> _fillTriangles = new List<Vector2[]>(){new Vector2[3], new Vector2[3]};
		/// <summary>
		/// Six vertices, two triangles, filled by CreateThickLine for the outline of one span.
		/// </summary>
		private static Vector2[] _strokeTriangles = new Vector2[6];

		private Body _body;
		/// <summary>
		/// Largest Y among the points, starting from the default 0, so it never ends up below 0.
		/// </summary>
		private float _baseline;
		private const float _basePadding = 15f;

		private const int NUM_SLICES = 8;
		private const int NUM_SEGMENTS_PER_SLICE = NUM_SLICES;
		/// <summary>
		/// Eight control points leave seven spans, so at most 7 * 8 = 56 smoothed points.
		/// </summary>
		private const int MAX_SLOPE_VERTS = (NUM_SLICES - 1) * NUM_SEGMENTS_PER_SLICE;

		private static Random _rand = new Random();

		/// <summary>
		/// Flips after each CreateGraphics call, so consecutive segments write to two separate
		/// banks of graphics slots.
		/// </summary>
		static bool _isOdd = false;
		private static int _sliceVertsIndex;
		/// <summary>
		/// Write cursor into _slopeVerts, used only by CreateCruiseStyle, whose point count varies.
		/// </summary>
		private static int _slopeVertsIndex;
		#endregion

		#region properties
		// convenience property to get the width of this terrain segment
		public float Width {
			get {
				// Measured in scaled units, because both edges are multiplied by 100.
				return TrailingEdge.X - LeadingEdge.X;
			}
		}
		// convenience property to get the slope of this segment
		public float Slope {
			get {
				// Rise over run of the two edges; if the edges share an X, float division gives
				// infinity or NaN rather than an exception.
				return (TrailingEdge.Y - LeadingEdge.Y) / (TrailingEdge.X - LeadingEdge.X);
			}
		}
		#endregion

		// Instantiate a TerrainSegment, passing in the points that define the shape
		public gxTerrainSegment(World world, Vector2[] points, Vector2 v0, Color color, float texScale) : this(world, points, v0, color, texScale, points.Length) {}
		/// <summary>
		/// Only the first vertexCount points are used, and it must be at least 3 because points[2]
		/// is read. Each point is copied into Pts, so the caller's array can be reused afterwards.
		/// </summary>
		public gxTerrainSegment(World world, Vector2[] points, Vector2 v0, Color color, float texScale, int vertexCount)
		{
			this.TexColor = color;
			this.TexScale = texScale;
			Pts = new Vector2[vertexCount];

			LeadingEdge = points[0] * 100;
			TrailingEdge = points[vertexCount-1] * 100;
			SeamlessEdge = points[vertexCount-2];

			// With no world, only the points and graphics are prepared; Destroy then has nothing
			// to dispose.
			if (world != null)
			{
				_body = new Body(world);
				this._body.Friction = 1.75f;
				this._body.Restitution = 0.1f;

				// The first edge takes its ghost vertex v0 from outside this segment, usually the
				// previous segment's point. Box2D uses ghost vertices to smooth contacts across
				// the joint between edges.
				EdgeShape shape = new EdgeShape(points[0], points[1]);
				shape.HasVertex0 = true;
				shape.HasVertex3 = true;
				shape.Vertex0 = v0;
				shape.Vertex3 = points[2];
				var fixt = this._body.CreateFixture(shape);
				fixt.xMiscInt = (int)gxCollisionType.TERRAIN_MAIN;

				// Adds edges for points 1 through vertexCount-2, each with the preceding point as
				// Vertex0; point 0 was handled above.
				for (int i = 0; i < vertexCount; i++)
				{
					if (i > 0 && i < (vertexCount-1))
					{
						shape = new EdgeShape(points[i], points[i+1]);
						shape.HasVertex0 = true;
						shape.Vertex0 = points[i-1];
						// The final edge has no following point inside this segment, so it gets no
						// Vertex3.
						if (i < vertexCount-2)
						{
							shape.HasVertex3 = true;
							shape.Vertex3 = points[i+2];
						}
						fixt = this._body.CreateFixture(shape);
						fixt.xMiscInt = (int)gxCollisionType.TERRAIN_MAIN;
					}

					if (points[i].Y > _baseline)
						_baseline = points[i].Y;

					Pts[i] = points[i];
				}
				
				// Terrain is in category 2 and collides with every category.
				this._body.CollisionCategories = Category.Cat2;
				this._body.CollidesWith = Category.All;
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

		// Walks the points and does whatever is needed
		// to prepare the Graphics for DRAWING the terrain segment

		public void CreateGraphics() {
			CreateGraphics(Pts.Length);
		}
		/// <summary>
		/// Each span becomes a black outline plus two textured triangles reaching down to the
		/// baseline. With 56 points that is 55 spans and 110 slots of each kind.
		/// </summary>
		public void CreateGraphics(int vertexCount) {
			int strokeTriIndex = 0;
			int strokeTriCount = 0;
			// Bank offset is 0 or (56 - 1) * 8 = 440, chosen by _isOdd.
			int triangleOffset = _isOdd ? ((MAX_SLOPE_VERTS - 1) * NUM_SEGMENTS_PER_SLICE) : 0;

			var p1 = Vector2.Zero;
			var p2 = Vector2.Zero;
			var p3 = Vector2.Zero;

			for (int i = 0; i < vertexCount - 1; i++)
			{
				// Pts is in physics units, so every point is scaled by 100 here.
				p1.X = Pts[i].X * 100f;
				p1.Y = Pts[i].Y * 100f;
				p2.X = Pts[i+1].X * 100f;
				p2.Y = Pts[i+1].Y * 100f;

				xPolygonTools.CreateThickLine(ref p1, ref p2, 2f, ref _strokeTriangles, ref strokeTriIndex);
				xGraphics.Instance.AddSolidTriangles(_strokeTriangles, Color.Black, 0.1f, 2, triangleOffset + i * 2);

				// The first triangle is p1, p2 and the floor under p2; the second is p1, the floor
				// under p2 and the floor under p1. The floor sits at (baseline + 15) * 100.
				_fillTriangles[0][0] = p1;
				_fillTriangles[0][1] = p2;
				_fillTriangles[0][2].X = p2.X;
				_fillTriangles[0][2].Y = (_baseline + _basePadding) * 100f;
				_fillTriangles[1][0] = p1;
				_fillTriangles[1][1].X = p2.X;
				_fillTriangles[1][1].Y = (_baseline + _basePadding) * 100f;
				_fillTriangles[1][2].X = p1.X;
				_fillTriangles[1][2].Y = (_baseline + _basePadding) * 100f;
				// Fill slots match the outline slots: span i uses offset + 2i and offset + 2i + 1.
				xGraphics.Instance.AddTexturedPolygon(_fillTriangles[0], TexColor, 0.2f, TexScale, triangleOffset + strokeTriCount);
				xGraphics.Instance.AddTexturedPolygon(_fillTriangles[1], TexColor, 0.2f, TexScale, triangleOffset + strokeTriCount + 1);

				strokeTriCount += 2;
			}
			_isOdd = !_isOdd;
		}
		
		public void Destroy()
		{
			if (_body != null)
				_body.Dispose();
		}
		
		/// <summary>
		/// Scans from the right and returns the rightmost point whose X is strictly less than x, in
		/// the unscaled units of Pts.
		/// </summary>
		public Vector2 GetNearestVertex(float x)
		{
			int count = Pts.Length;
			for (int i = count - 1; i >= 0; --i)
			{
				if (x > Pts[i].X)
				{
					return Pts[i];
				}
			}
			// Reached when x is at or left of the first point.
			return Vector2.Zero;
		}

        /// <summary>
        /// Writes numSlices points into _sliceVerts after _sliceVertsIndex. First come numSlices-2
        /// ramp points, then two closing points. For example, runDistance 10 with 5 slices gives an
        /// X step of 2.
        /// </summary>
        private static void addSmoothJumpSection(Vector2 leadingEdge, float runDistance, float slopeAngle, int numSlices, int bumpFactor) {
        	float xIncrement = runDistance / numSlices;
			// The absolute value makes each step increase Y whatever the sign of the angle.
			float yIncrement = Math.Abs(xIncrement * (float)Math.Tan(slopeAngle));
			float yVariation = 0.5f * bumpFactor;
			float padding = 2f;

			var startIndex = _sliceVertsIndex + 1;
			var endIndex = _sliceVertsIndex + numSlices;
			var secondToLastIndex = endIndex - 2;
			for (int i = startIndex; i <= secondToLastIndex; i++)
			{
				if (i == startIndex)
				{
					_sliceVerts[i].X = leadingEdge.X;
					_sliceVerts[i].Y = leadingEdge.Y;
				}
				else
				{
					_sliceVerts[i].X = _sliceVerts[i - 1].X + xIncrement;
					// Each step adds up to 0.5 * bumpFactor of random extra Y.
					_sliceVerts[i].Y = _sliceVerts[i - 1].Y + yIncrement + yVariation * (float)_rand.NextDouble();
				}
			}

			// final two verts to close out the smooth jump
			var lastIndex = secondToLastIndex + 1;
			// The two closing points step 2 along both axes, then 0.4 along X and 50 along Y.
			_sliceVerts[lastIndex].X = _sliceVerts[lastIndex - 1].X + padding;
			_sliceVerts[lastIndex].Y = _sliceVerts[lastIndex - 1].Y + padding;
			lastIndex++;
			_sliceVerts[lastIndex].X = _sliceVerts[lastIndex - 1].X + padding / 5;
			_sliceVerts[lastIndex].Y = _sliceVerts[lastIndex - 1].Y + 50;

	        _sliceVertsIndex += lastIndex;

        }

		/// <summary>
		/// Builds a repeating level, rise, dip pattern whose sizes grow with intensity. It then
		/// expands the control points into 56 cosine-eased points.
		/// </summary>
		public static gxTerrainSegment CreateValleyStyle(World world, int intensity, Vector2 leadingEdge, Vector2 v0, bool isStart) {
			// initialize dimension constants to whatever intensity level we're at
			float minSize_x = 20;
			float variableSize_x = 10 + 0.5f * intensity;
			float minSize_y = 8 + 0.5f * intensity;
			float variableSize_y = 5 + 1 * intensity;

			// Above intensity 9 the random ranges get a fixed extra boost.
			if (intensity > 9) {
				variableSize_x += 3.5f;
				variableSize_y += 7.5f;
			}

			float slope = 0;
			float centerslope_y = 0;
			float length_x = 0;
			// One eighth of pi, so eight steps cover half a cosine wave per span.
			float theta = 180.0f/8.0f * (float)Math.PI / 180.0f;

			// A starting segment begins 10 units earlier, and its first two spans are long runs of
			// 3 * minSize_x. The first of these rises by 2.
			if (isStart) {
				_sliceVerts[0].X = leadingEdge.X - 10;
				_sliceVerts[0].Y = leadingEdge.Y;
			}
			else {
				_sliceVerts[0].X = leadingEdge.X;
				_sliceVerts[0].Y = leadingEdge.Y;
			}

			// The wave type advances only on spans after the start runs. Case 2 reuses the hyp
			// values left by case 1.
			int wavetype = 0;
			float hyp_x = 0;
			float hyp_y = 0;
			float randnum = 0;
			for (int j = 1; j < 8; j++) {
				if (isStart && j < 3) {
					if (j == 1) {
						_sliceVerts[j].X = _sliceVerts[j - 1].X + minSize_x * 3;
						_sliceVerts[j].Y = _sliceVerts[j - 1].Y + 2;
					}
					else {
						_sliceVerts[j].X = _sliceVerts[j - 1].X + minSize_x * 3;
						_sliceVerts[j].Y = _sliceVerts[j - 1].Y;
					}
				}
				else {
					switch (wavetype) {
						case 0: //level with prev
							_sliceVerts[j].X = _sliceVerts[j - 1].X + minSize_x;
							_sliceVerts[j].Y = _sliceVerts[j - 1].Y;
							break;
						case 1: //Positive slope
							randnum = (float)_rand.NextDouble();
							hyp_x = minSize_x + variableSize_x * randnum;
							hyp_y = minSize_y + variableSize_y * randnum;
							_sliceVerts[j].X = _sliceVerts[j - 1].X + hyp_x;
							_sliceVerts[j].Y = _sliceVerts[j - 1].Y + hyp_y;
							break;
						case 2: // Negative slope
							_sliceVerts[j].X = _sliceVerts[j - 1].X + hyp_x / 4;
							_sliceVerts[j].Y = _sliceVerts[j - 1].Y - hyp_y / 8;
							break;
					}
					// Cycles 0, 1, 2, 0, ...
					wavetype = wavetype >= 2 ? 0 : wavetype + 1;
				}
				length_x = (_sliceVerts[j].X - _sliceVerts[j - 1].X) / 8;
				centerslope_y = (_sliceVerts[j].Y + _sliceVerts[j - 1].Y) / 2;
				// Half the drop from the previous control point to this one, used as the cosine
				// amplitude.
				slope = (_sliceVerts[j - 1].Y - _sliceVerts[j].Y) / 2;

				// This loop fills in cosine-smoothed points between the slice vertices
				for (int i = 0; i < 8; i++) {
					// The eased point starts at the previous control Y when i is 0. It then eases
					// toward the next one without reaching it. For example, Y 0 to 10 gives 0,
					// then 5 at i=4, then about 9.62 at i=7. The next span then starts exactly at
					// 10.
					_slopeVerts[(j - 1) * 8 + i].X = _sliceVerts[j - 1].X + length_x * i;
					_slopeVerts[(j - 1) * 8 + i].Y = centerslope_y + slope * (float)Math.Cos(theta * i);
				}
			}

			// The last smoothed point sits 7/8 of the way along the final span, so control point 7
			// is never emitted itself.
			return new gxTerrainSegment(world, _slopeVerts, v0, Color.SandyBrown, 0.01f);
		}

		/// <summary>
		/// Each span advances X by minSize_x plus a random amount. Y moves by plus or minus
		/// minSize_y plus a random offset. A sineSubWeight below 0.5 makes rises more likely.
		/// </summary>
		public static gxTerrainSegment CreateClassicStyle(World world, int intensity, Vector2 leadingEdge, Vector2 v0, bool isStart) {
			// initialize dimension constants to whatever intensity level we're at
			float minSize_x = 12.5f + 0.5f * intensity;
			float variableSize_x = 5 + 2.5f * intensity;
			float minSize_y = 1.25f + 0.75f * intensity;
			float variableSize_y = 0.5f + 1.5f * intensity;
			float sineSubWeight = 0.5f - 0.05f * intensity;

			// Above intensity 5 the sizes are recomputed from intensity - 5. For example,
			// intensity 7 gives minSize_x 11.5 and variableSize_x 10.5.
			if (intensity > 5) {
				minSize_x = 12.5f - 0.5f * (intensity-5);
				variableSize_x = 3.5f + 3.5f * (intensity-5);
				minSize_y = 2.5f + 0.25f * (intensity-5);
				variableSize_y = 1.5f + 1.5f * (intensity - 5);
				// The weight is picked afresh per call, within 0.375 to 0.525.
				sineSubWeight = 0.45f - 0.15f * (float)(_rand.NextDouble() - 0.5);
			}

			float slope = 0;
			float centerslope_y = 0;
			float length_x = 0;
			float theta = 180.0f/8.0f * (float)Math.PI / 180.0f;
			if (isStart) {
				_sliceVerts[0].X = leadingEdge.X - 10;
				_sliceVerts[0].Y = leadingEdge.Y;
			}
			else {
				_sliceVerts[0].X = leadingEdge.X;
				_sliceVerts[0].Y = leadingEdge.Y;
			}

			for (int j = 1; j < 8; j++) {
				if (isStart && j < 3) {
					if (j == 1) {
						_sliceVerts[j].X = _sliceVerts[j - 1].X + minSize_x * 3;
						_sliceVerts[j].Y = _sliceVerts[j - 1].Y + 2;
					}
					else {
						_sliceVerts[j].X = _sliceVerts[j - 1].X + minSize_x * 3;
						_sliceVerts[j].Y = _sliceVerts[j - 1].Y;
					}
				}
				else {
					_sliceVerts[j].X = _sliceVerts[j - 1].X + minSize_x + (float)(_rand.NextDouble() * variableSize_x);
					// At intensity 5 the weight is 0.25, so the sign is positive about three times
					// in four.
					_sliceVerts[j].Y = _sliceVerts[j - 1].Y + Math.Sign(_rand.NextDouble() - sineSubWeight) * minSize_y + (float)((_rand.NextDouble() - sineSubWeight) * variableSize_y);
				}
				length_x = (_sliceVerts[j].X - _sliceVerts[j - 1].X) / 8;
				centerslope_y = (_sliceVerts[j].Y + _sliceVerts[j - 1].Y) / 2;
				slope = (_sliceVerts[j - 1].Y - _sliceVerts[j].Y) / 2;

				// This loop fills in cosine-smoothed points between the slice vertices
				for (int i = 0; i < 8; i++) {
					_slopeVerts[(j - 1) * 8 + i].X = _sliceVerts[j - 1].X + length_x * i;
					_slopeVerts[(j - 1) * 8 + i].Y = centerslope_y + slope * (float)Math.Cos(theta * i);
				}
			}

			return new gxTerrainSegment(world, _slopeVerts, v0, new Color(141,83,0), 0.01f);
		}

		/// <summary>
		/// Uses the classic formulas with every random range and weight at zero.
		/// </summary>
		public static gxTerrainSegment CreateFlatStyle(World world, Vector2 leadingEdge, Vector2 v0, bool isStart) {
			// initialize dimension constants
			float minSize_x = 10;
			float variableSize_x = 0;
			float minSize_y = 0;
			float variableSize_y = 0;
			float sineSubWeight = 0;

			float slope = 0;
			float centerslope_y = 0;
			float length_x = 0;
			float theta = 180.0f/8.0f * (float)Math.PI / 180.0f;
			if (isStart) {
				_sliceVerts[0].X = leadingEdge.X - 10;
				_sliceVerts[0].Y = leadingEdge.Y;
			}
			else {
				_sliceVerts[0].X = leadingEdge.X;
				_sliceVerts[0].Y = leadingEdge.Y;
			}

			for (int j = 1; j < 8; j++) {
				if (isStart && j < 3) {
					if (j == 1) {
						_sliceVerts[j].X = _sliceVerts[j - 1].X + minSize_x * 3;
						_sliceVerts[j].Y = _sliceVerts[j - 1].Y + 2;
					}
					else {
						_sliceVerts[j].X = _sliceVerts[j - 1].X + minSize_x * 3;
						_sliceVerts[j].Y = _sliceVerts[j - 1].Y;
					}
				}
				else {
					_sliceVerts[j].X = _sliceVerts[j - 1].X + minSize_x + (float)(_rand.NextDouble() * variableSize_x);
					// With minSize_y, variableSize_y and the weight all 0, Y never changes, so
					// spans after the start are flat runs of exactly 10.
					_sliceVerts[j].Y = _sliceVerts[j - 1].Y + Math.Sign(_rand.NextDouble() - sineSubWeight) * minSize_y + (float)((_rand.NextDouble() - sineSubWeight) * variableSize_y);
				}
				length_x = (_sliceVerts[j].X - _sliceVerts[j - 1].X) / 8;
				centerslope_y = (_sliceVerts[j].Y + _sliceVerts[j - 1].Y) / 2;
				slope = (_sliceVerts[j - 1].Y - _sliceVerts[j].Y) / 2;

				// This loop fills in cosine-smoothed points between the slice vertices
				for (int i = 0; i < 8; i++) {
					_slopeVerts[(j - 1) * 8 + i].X = _sliceVerts[j - 1].X + length_x * i;
					_slopeVerts[(j - 1) * 8 + i].Y = centerslope_y + slope * (float)Math.Cos(theta * i);
				}
			}

			return new gxTerrainSegment(world, _slopeVerts, v0, Color.SandyBrown, 0.01f);
		}

		/// <summary>
		/// Mixes flat spans, emitted as a single point, with eased slopes emitted as eight points.
		/// The resulting point count varies.
		/// </summary>
		public static gxTerrainSegment CreateCruiseStyle(World world, int intensity, Vector2 leadingEdge, Vector2 v0, bool isStart) {
			// initialize dimension constants to whatever intensity level we're at
			float minSize_x = 15 - 0.2f * intensity;
			float variableSize_x = 5 + 0.5f * intensity;
			float minSize_x2 = 12.5f - 0.5f * intensity;
			float variableSize_x2 = 0 + 0.5f * intensity;
			float minSize_y = 1.5f + 0.25f * intensity;
			float variableSize_y = 2.5f + 0.5f * intensity;
			float numSegments = 0;
			bool smoothSlope = false;

			if (intensity > 9) {
				variableSize_x += 3.5f;
				variableSize_y += 7.5f;
			}

			float slope = 0;
			float centerslope_y = 0;
			float length_x = 0;
			float theta = 180.0f/8.0f * (float)Math.PI / 180.0f;

			// Resets the cursor so the count passed to the constructor covers only this call's
			// points.
			_slopeVertsIndex = 0;
			
			if (isStart) {
				_sliceVerts[0].X = leadingEdge.X - 10;
				_sliceVerts[0].Y = leadingEdge.Y;
			}
			else {
				_sliceVerts[0].X = leadingEdge.X;
				_sliceVerts[0].Y = leadingEdge.Y;
			}

			for (int j = 1; j < 8; j++) {
				if (isStart && j < 3) {
					if (j == 1) {
						_sliceVerts[j].X = _sliceVerts[j - 1].X + minSize_x * 3;
						_sliceVerts[j].Y = _sliceVerts[j - 1].Y + 2;
					}
					else {
						_sliceVerts[j].X = _sliceVerts[j - 1].X + minSize_x * 3;
						_sliceVerts[j].Y = _sliceVerts[j - 1].Y;
					}
				}
				else {
					// Next(11) yields 0 to 10, so a span is sloped with probability 5/11. The
					// start spans leave the flag at its initial false.
					smoothSlope = _rand.Next(11) < 5;
					if (smoothSlope) {
						_sliceVerts[j].X = _sliceVerts[j - 1].X + minSize_x2 + (float)(_rand.NextDouble() * variableSize_x2);
						// The random part of the rise is never negative; only the minSize_y part
						// has a random sign.
						_sliceVerts[j].Y = _sliceVerts[j - 1].Y + Math.Sign(_rand.NextDouble() - 0.5) * minSize_y + (float)((_rand.NextDouble()) * variableSize_y);
					}
					else {
						_sliceVerts[j].X = _sliceVerts[j - 1].X + minSize_x + (float)(_rand.NextDouble() * variableSize_x);
						_sliceVerts[j].Y = _sliceVerts[j - 1].Y;
					}
				}

				// A flat span contributes one point at its start. The count therefore ranges from
				// 7 to 56, and from 7 to 42 for a starting segment.
				numSegments = smoothSlope ? NUM_SEGMENTS_PER_SLICE : 1;
				theta = (float)Math.PI/numSegments;
				length_x = (_sliceVerts[j].X - _sliceVerts[j - 1].X) / numSegments;
				centerslope_y = (_sliceVerts[j].Y + _sliceVerts[j - 1].Y) / 2;
				slope = (_sliceVerts[j - 1].Y - _sliceVerts[j].Y) / 2;

				// This loop fills in cosine-smoothed points between the slice vertices
				for (int i = 0; i < numSegments; i++) {
					_slopeVerts[_slopeVertsIndex].X = _sliceVerts[j - 1].X + length_x * i;
					_slopeVerts[_slopeVertsIndex].Y = centerslope_y + slope * (float)Math.Cos(theta * i);
					_slopeVertsIndex++;
				}
			}

			// Passes the cursor as vertexCount so stale points from earlier calls are ignored.
			return new gxTerrainSegment(world, _slopeVerts, v0, Color.SandyBrown, 0.01f, _slopeVertsIndex);
		}

		/// <summary>
		/// Expands eight given control points, reading indices 0 to 7, into 56 eased points.
		/// </summary>
		public static gxTerrainSegment CreateFromSegmentVertices(World world, Vector2[] vertices, Vector2 v0) {
			float slope = 0;
			float centerslope_y = 0;
			float length_x = 0;
			float theta = 180.0f/8.0f * (float)Math.PI / 180.0f;

			for (int i = 1; i < 8; i++) {
				length_x = (vertices[i].X - vertices[i - 1].X) / 8;
				centerslope_y = (vertices[i].Y + vertices[i - 1].Y) / 2;
				slope = (vertices[i - 1].Y - vertices[i].Y) / 2;

				// This loop fills in cosine-smoothed points between the slice vertices
				for (int j = 0; j < 8; j++) {
					_slopeVerts[(i - 1) * 8 + j].X = vertices[i - 1].X + length_x * j;
					_slopeVerts[(i - 1) * 8 + j].Y = centerslope_y + slope * (float)Math.Cos(theta * j);
				}
			}
			// Overwrites the final eased point with the last control point, so the segment ends
			// exactly where the given vertices end.
			_slopeVerts[_slopeVerts.Length - 1] = vertices[vertices.Length - 1];

			return new gxTerrainSegment(world, _slopeVerts, v0, Color.SandyBrown, 0.01f);
		}

		/// <summary>
		/// Seven spans of 10 at a constant Y. The amplitude is 0, so all 56 points are level and
		/// 1.25 apart.
		/// </summary>
		public static gxTerrainSegment CreateFlatTerrain(World world, Vector2 leadingEdge, Vector2 v0) {
			float slope = 0;
			float centerslope_y = 0;
			float length_x = 0;
			float theta = 180.0f/8.0f * (float)Math.PI / 180.0f;
			_sliceVerts[0] = leadingEdge;

			for (int j = 1; j < 8; j++) {
				_sliceVerts[j].X = _sliceVerts[j - 1].X + 10;
				_sliceVerts[j].Y = leadingEdge.Y;
				length_x = (_sliceVerts[j].X - _sliceVerts[j - 1].X) / 8;
				centerslope_y = (_sliceVerts[j].Y + _sliceVerts[j - 1].Y) / 2;
				slope = (_sliceVerts[j - 1].Y - _sliceVerts[j].Y) / 2;

				// This loop fills in cosine-smoothed points between the slice vertices
				for (int i = 0; i < 8; i++) {
					_slopeVerts[(j - 1) * 8 + i].X = _sliceVerts[j - 1].X + length_x * i;
					_slopeVerts[(j - 1) * 8 + i].Y = centerslope_y + slope * (float)Math.Cos(theta * i);
				}
			}

			return new gxTerrainSegment(world, _slopeVerts, v0, Color.SandyBrown, 0.01f);
		}

		/// <summary>
		/// Produces only the eight control points, with smaller sizes than CreateClassicStyle.
		/// </summary>
		public static Vector2[] CreateClassicStyleSliceVertices(int intensity, Vector2 leadingEdge, Vector2 v0, bool isStart) {
			// initialize dimension constants to whatever intensity level we're at
			float minSize_x = 5 + 0.2f * intensity;
			float variableSize_x = 2.5f + 0.5f * intensity;
			float minSize_y = 0.5f + 0.35f * intensity;
			float variableSize_y = 0.5f + 0.5f * intensity;
			float sineSubWeight = 0.5f - 0.075f * intensity;

			if (intensity > 9) {
				variableSize_x += 3.5f;
				variableSize_y += 7.5f;
				// Above intensity 9 rises dominate, with positive signs about 85 percent of the
				// time.
				sineSubWeight = 0.15f;
			}

			if (isStart) {
				_sliceVerts[0].X = leadingEdge.X - 10;
				_sliceVerts[0].Y = leadingEdge.Y;
			}
			else {
				_sliceVerts[0].X = leadingEdge.X;
				_sliceVerts[0].Y = leadingEdge.Y;
			}

			for (int j = 1; j < 8; j++) {
				if (isStart && j < 3) {
					if (j == 1) {
						_sliceVerts[j].X = _sliceVerts[j - 1].X + minSize_x * 3;
						_sliceVerts[j].Y = _sliceVerts[j - 1].Y + 2;
					}
					else {
						_sliceVerts[j].X = _sliceVerts[j - 1].X + minSize_x * 3;
						_sliceVerts[j].Y = _sliceVerts[j - 1].Y;
					}
				}
				else {
					_sliceVerts[j].X = _sliceVerts[j - 1].X + minSize_x + (float)(_rand.NextDouble() * variableSize_x);
					_sliceVerts[j].Y = _sliceVerts[j - 1].Y + Math.Sign(_rand.NextDouble() - sineSubWeight) * minSize_y + (float)((_rand.NextDouble() - sineSubWeight) * variableSize_y);
				}
			}

			// Returns a copy because _sliceVerts is overwritten by the next call.
			var e = new Vector2[_sliceVerts.Length];
			_sliceVerts.CopyTo(e, 0);
			return e;
		}
		
		/// <summary>
		/// Chains control-point arrays until their summed width, scaled by 100, reaches
		/// desiredDistance. Each array starts at the previous array's last point. Only the first is
		/// a starting segment. A distance of 0 or less returns an empty list.
		/// </summary>
		public static List<Vector2[]> CreateTerrain(float desiredDistance, Vector2 terrainStart) {
			int intensity = 0;
			var buffer = new List<Vector2[]>();

			var lastSegmentVertex = terrainStart;
			var lastSegmentSliceVertex = Vector2.Zero;

			float currentDistance = 0;
			while (currentDistance < desiredDistance) {
				var sliceVertices = CreateClassicStyleSliceVertices(intensity, lastSegmentVertex, lastSegmentSliceVertex, currentDistance == 0);
				buffer.Add(sliceVertices);
				lastSegmentVertex = sliceVertices[sliceVertices.Length - 1];
				lastSegmentSliceVertex = sliceVertices[sliceVertices.Length - 2];
				currentDistance += (lastSegmentVertex.X - sliceVertices[0].X) * 100f;
				// Intensity steps up once per 50000 scaled units; for example, 120000 gives 2.
				intensity = (int)(currentDistance / 50000);
			}

			return buffer;
		}

		/// <summary>
		/// Expects segments separated by '#', with the text after the final '#' ignored. Each
		/// segment holds eight "x,y" integer pairs separated by ';'.
		/// </summary>
		public static void ProcessData(string rawData, List<Vector2[]> buffer) {
			string[] dataPieces = rawData.Split('#');

			int i;
			int k;
			string[] segmentPoints;
			string[] s;

			// The buffer is emptied first, so a parse failure leaves it holding only the segments
			// read so far.
			buffer.Clear();
			for (i = 0; i < dataPieces.Length - 1; i++) {
				segmentPoints = dataPieces[i].Split(';');
				buffer.Add(new Vector2[8]);
				for (k = 0; k < 8; k++) {
					s = segmentPoints[k].Split(',');
					// A piece without exactly one comma leaves that point at zero. Fewer than
					// eight pieces throw IndexOutOfRangeException, and non-integers throw
					// FormatException.
					if (s.Length == 2) {
						buffer[i][k].X = int.Parse(s[0]);
						buffer[i][k].Y = int.Parse(s[1]);
					}
				}
			}
		}

		public static void Reset()
		{
			xGraphics.Instance.Flush();
			xGraphics.Instance.Clear();
			// Makes the next CreateGraphics call write to the bank at offset 0 again.
			_isOdd = false;
		}
	}  // end of gxTerrainSegment
}
