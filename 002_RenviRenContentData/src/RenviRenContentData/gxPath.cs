/*
 * Stores an open polyline as a list of line segments with stroke styling. It keeps an axis-aligned
 * bounding box over every endpoint it has seen, so that it can report a center. AddEdge grows the
 * box, and so does the reader after it loads the edge list. Scale rebuilds the box from scratch
 * after multiplying every point.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenviRenContentData
{
    public class gxPath
    {
        public List<gxLine> Edges
        {
            get { return _edges; }
            set { _edges = value; }
        }

        public Color StrokeColor
        {
            get { return _strokeColor; }
            set { _strokeColor = value; }
        }

        public float StrokeThickness
        {
            get { return _strokeThickness; }
            set { _strokeThickness = value; }
        }


        /// <summary>
        /// Midpoint of the bounding box. For a path with no points, the box still holds
        /// float.MaxValue and float.MinValue, which cancel, so the center comes out as (0, 0).
        /// </summary>
        [ContentSerializerIgnore]
        public Vector2 Center
        {
            get
            {
                return (new Vector2((_min.X + _max.X) / 2, (_min.Y + _max.Y) / 2));
            }
        }

        /// <summary>
        /// Builds edgeCount + 1 points: the start of each edge, then the end of the last edge. For
        /// example, three edges give e0.P0, e1.P0, e2.P0, e2.P1. Every P1 except the last is
        /// ignored. An empty edge list throws ArgumentOutOfRangeException at _edges[0].
        /// </summary>
        [ContentSerializerIgnore]
        public Vector2[] StrokeVertices
        {
            get
            {
                int edgeCount = _edges.Count;
                Vector2[] sv = new Vector2[edgeCount + 1];
                sv[0] = _edges[0].P0;
                sv[edgeCount] = _edges[edgeCount - 1].P1;
                for (int i = 1; i < (sv.Length - 1); i++)
                {
                    sv[i] = _edges[i].P0;
                }
                return (sv);
            }
        }

        private List<gxLine> _edges        = new List<gxLine>();
        private Color _strokeColor         = Color.Black;
        private float _strokeThickness     = 1.0f;
        /// <summary>
        /// Starting min at MaxValue and max at MinValue lets the first UpdateBoundingBox call
        /// replace both outright.
        /// </summary>
        private Vector2 _min               = new Vector2(float.MaxValue);
        private Vector2 _max               = new Vector2(float.MinValue);

        public gxPath()
        {
        }    

        public void AddEdge(float x0, float y0, float x1, float y1)
        {
            _edges.Add(new gxLine() { P0 = new Vector2(x0, y0), P1 = new Vector2(x1, y1) });
            UpdateBoundingBox(x0, y0);
            UpdateBoundingBox(x1, y1);
        }

        public void AddEdge(double x0, double y0, double x1, double y1)
        {
            AddEdge((float)x0, (float)y0, (float)x1, (float)y1);
        }

        public void UpdateBoundingBox(float x, float y)
        {
            _min.X = Math.Min(_min.X, x);
            _max.X = Math.Max(_max.X, x);
            _min.Y = Math.Min(_min.Y, y);
            _max.Y = Math.Max(_max.Y, y);
        }

        /// <summary>
        /// Multiplies both endpoints of every edge by sf in place, then recomputes the box from the
        /// scaled points. Because gxLine is a struct, each element is rebuilt and written back
        /// rather than modified through the indexer.
        /// </summary>
        public void Scale(float sf)
        {
            _min = new Vector2(float.MaxValue);
            _max = new Vector2(float.MinValue);
            for (int i = 0, n = _edges.Count; i < n; ++i)
            {
                gxLine l = default(gxLine);
                l.P0 = _edges[i].P0 * sf;
                l.P1 = _edges[i].P1 * sf;
                _edges[i] = l;
                UpdateBoundingBox(l.P0.X, l.P0.Y);
                UpdateBoundingBox(l.P1.X, l.P1.Y);
            }
        }
    }

    public class gxPathReader : ContentTypeReader<gxPath>
    {
        protected override gxPath Read(ContentReader input, gxPath existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new gxPath();
            }
            // Assigning Edges does not touch the bounding box, so the loop below feeds every
            // endpoint into it by hand.
            existingInstance.Edges             = input.ReadObject<List<gxLine>>();
            foreach (gxLine l in existingInstance.Edges)
            {
                existingInstance.UpdateBoundingBox(l.P0.X, l.P0.Y);
                existingInstance.UpdateBoundingBox(l.P1.X, l.P1.Y);
            }
            existingInstance.StrokeColor       = input.ReadColor();
            existingInstance.StrokeThickness   = input.ReadSingle();

            return (existingInstance);
        }
    }
}
