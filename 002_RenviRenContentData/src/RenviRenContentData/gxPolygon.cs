/*
 * Holds a filled, outlined polygon as two independent lists, outline segments and fill triangles.
 * It also keeps colors, a stroke thickness and a bounding box over every edge endpoint and
 * triangle vertex added. Points are stored unscaled. The write-only ScaleFactor is applied only
 * when Center, FillVertices or StrokeVertices are read, so changing it leaves the stored data
 * untouched. The content reader fills edges and triangles first, grows the bounding box from both,
 * and then reads the colors and thickness.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenviRenContentData
{
    /// <summary>
    /// A segment from P0 to P1. As a struct, it is copied whenever it is read out of a list.
    /// </summary>
    public struct gxLine
    {
        public Vector2 P0;

        public Vector2 P1;           
    }

    public struct gxTriangle
    {
        public Vector2 P0;

        public Vector2 P1;

        public Vector2 P2;
    }

    public class gxPolygon
    {
        public List<gxLine> Edges
        {
            get { return _edges; }
            set { _edges = value; }
        }

        public List<gxTriangle> Triangles
        {
            get { return _triangles; }
            set { _triangles = value; }
        }

        public Color FillColor
        {
            get { return _fillColor; }
            set { _fillColor = value; }
        }

        public Color StrokeColor
        {
            get { return _strokeColor; }
            set { _strokeColor = value; }
        }

        /// <summary>
        /// Excluded from serialization and never read by the reader, so a loaded polygon keeps the
        /// default "waves" unless code sets it.
        /// </summary>
        [ContentSerializerIgnore]
        public string TextureName
        {
            get { return _textureName; }
            set { _textureName = value; }
        }

        public float StrokeThickness
        {
            get { return _strokeThickness; }
            set { _strokeThickness = value; }
        }


        /// <summary>
        /// Scales the box corners before averaging them. For example, min (0, 0), max (10, 4) and
        /// ScaleFactor 2 give (10, 4).
        /// </summary>
        [ContentSerializerIgnore]
        public Vector2 Center
        {
            get
            {
                return (new Vector2(((_min.X * _scaleFactor) + (_max.X * _scaleFactor)) / 2, ((_min.Y * _scaleFactor) + (_max.Y * _scaleFactor)) / 2));
            }
        }

        /// <summary>
        /// Returns a new list holding a new three-point array for each triangle, with every point
        /// multiplied by the scale factor. Callers may modify the result without affecting the
        /// polygon.
        /// </summary>
        [ContentSerializerIgnore]
        public List<Vector2[]> FillVertices
        {
            get
            {
                List<Vector2[]> fv = new List<Vector2[]>();
                for (int i = 0; i < _triangles.Count; ++i)
                {
                    fv.Add(new Vector2[] { _triangles[i].P0 * _scaleFactor, _triangles[i].P1 * _scaleFactor, _triangles[i].P2 * _scaleFactor });
                }
                return (fv);
            }
        }

        /// <summary>
        /// Chains the points the same way as in gxPath: the start of each edge plus the end of the
        /// last edge, all scaled. It needs at least one edge.
        /// </summary>
        [ContentSerializerIgnore]
        public Vector2[] StrokeVertices
        {
            get
            {
                int edgeCount = _edges.Count;
                Vector2[] sv = new Vector2[edgeCount + 1];
                sv[0] = _edges[0].P0 * _scaleFactor;
                sv[edgeCount] = _edges[edgeCount - 1].P1 * _scaleFactor;
                for (int i = 1; i < (sv.Length - 1); i++)
                {
                    sv[i] = _edges[i].P0 * _scaleFactor;
                }
                return (sv);
            }
        }

        [ContentSerializerIgnore]
        public float ScaleFactor
        {
            set { _scaleFactor = value; }
        }

        private List<gxLine> _edges        = new List<gxLine>();
        private List<gxTriangle> _triangles = new List<gxTriangle>();
        private Color _fillColor           = Color.SandyBrown;
        private Color _strokeColor         = Color.Black;
        private string _textureName        = "waves";
        /// <summary>
        /// The constructor overrides this initializer, so a new polygon's stroke thickness is 1.0,
        /// not 2.0.
        /// </summary>
        private float _strokeThickness     = 2.0f;
        private Vector2 _min               = new Vector2(float.MaxValue);
        private Vector2 _max               = new Vector2(float.MinValue);
        private float _scaleFactor         = 1.0f;

        public gxPolygon()
        {
            _fillColor = Color.SandyBrown;
            _strokeColor = Color.Black;
            _strokeThickness = 1.0f;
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

        /// <summary>
        /// Triangles widen the same bounding box as edges, so Center can take in fill geometry that
        /// the outline does not reach.
        /// </summary>
        public void AddTriangle(float x0, float y0, float x1, float y1, float x2, float y2)
        {
            _triangles.Add(new gxTriangle() { P0 = new Vector2(x0, y0), P1 = new Vector2(x1, y1), P2 = new Vector2(x2, y2) });
            UpdateBoundingBox(x0, y0);
            UpdateBoundingBox(x1, y1);
            UpdateBoundingBox(x2, y2);
        }

        public void AddTriangle(double x0, double y0, double x1, double y1, double x2, double y2)
        {
            AddTriangle((float)x0, (float)y0, (float)x1, (float)y1, (float)x2, (float)y2);
        }

        public void UpdateBoundingBox(float x, float y)
        {
            _min.X = Math.Min(_min.X, x);
            _max.X = Math.Max(_max.X, x);
            _min.Y = Math.Min(_min.Y, y);
            _max.Y = Math.Max(_max.Y, y);
        }
    }

    public class gxPolygonContentReader : ContentTypeReader<gxPolygon>
    {
        protected override gxPolygon Read(ContentReader input, gxPolygon existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new gxPolygon();
            }
            // Edges and triangles must be read before the colors and thickness, matching their
            // order in the stream. The box is grown afterwards because the setters do not update
            // it.
            existingInstance.Edges = input.ReadObject<List<gxLine>>();
            existingInstance.Triangles = input.ReadObject<List<gxTriangle>>();
            foreach (gxLine l in existingInstance.Edges)
            {
                existingInstance.UpdateBoundingBox(l.P0.X, l.P0.Y);
                existingInstance.UpdateBoundingBox(l.P1.X, l.P1.Y);
            }
            foreach (gxTriangle t in existingInstance.Triangles)
            {
                existingInstance.UpdateBoundingBox(t.P0.X, t.P0.Y);
                existingInstance.UpdateBoundingBox(t.P1.X, t.P1.Y);
                existingInstance.UpdateBoundingBox(t.P2.X, t.P2.Y);
            }
            existingInstance.FillColor = input.ReadColor();
            existingInstance.StrokeColor = input.ReadColor();
            existingInstance.StrokeThickness = input.ReadSingle();

            return (existingInstance);
        }
    }
}
