/*
 * Draws a ribbon through a chain of nodes taken from a fixed pool, whose first _activeIndex
 * entries are in use. AddNode appends points, Update turns each pair of neighbouring nodes into a
 * quad added to _vertices through xGraphics, and Draw submits the _vertsFillCount vertices built
 * by the last Update. So Update must run after nodes change and before Draw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dragonfly
{
	public class xRibbon
	{
		public int NumActiveNodes { get { return _activeIndex; } }
		public int TotalNumNodes { get { return _active.Count; } }

		List<xRibbonNode>		_active;
		VertexPositionColorTexture[] _vertices;
		Vector2[]				_tmpVerts;
		int						_vertsFillCount;
		int						_activeIndex;

		/// <summary>
		/// Defaults the vertex buffer to ushort.MaxValue (65535) entries.
		/// </summary>
		public xRibbon(int poolSize) : this(poolSize, ushort.MaxValue) { }

		public xRibbon(int poolSize, int vertexSize) {
			_active = new List<xRibbonNode>(poolSize);
			for(int i = 0; i < poolSize; i++) {
				_active.Add(new xRibbonNode());
			}

			_vertices = new VertexPositionColorTexture[vertexSize];

			_tmpVerts = new Vector2[4] {
				Vector2.Zero,
				Vector2.Zero,
				Vector2.Zero,
				Vector2.Zero
			};
        }

        public void Update()
        {
            int i;
            xRibbonNode node, previousNode;
			Vector2 v0 = Vector2.Zero;
			Vector2 v1 = Vector2.Zero;

			_vertsFillCount = 0;

            for (i = 0; i < _activeIndex; i++)
            {
                node = _active[i];
                if (i > 0)
                {
                    previousNode = _active[i - 1];

					v0.X = node.Position.X - previousNode.Position.X;
					v0.Y = node.Position.Y - previousNode.Position.Y;
					// Radial becomes the unit direction from the previous node; node 0 never gets
					// one here, so its Radial stays zero and the first quad narrows to a point at
					// node 0.
					v0.Normalize();
                    node.Radial = v0;
					
					v0 = node.Radial;
					v1 = previousNode.Radial;
					v0.X *= node.Width;
					v0.Y *= node.Width;
					v1.X *= previousNode.Width;
					v1.Y *= previousNode.Width;

					// Edge points sit at plus and minus the perpendicular of each Radial, scaled
					// by Width, so the ribbon is twice Width across: direction (1,0) with width 2
					// gives offsets (0,2) and (0,-2).
					_tmpVerts[1].X = previousNode.Position.X + v1.Y * -1;
					_tmpVerts[1].Y = previousNode.Position.Y + v1.X;

					_tmpVerts[2].X = previousNode.Position.X + v1.Y;
					_tmpVerts[2].Y = previousNode.Position.Y + v1.X * -1;

					_tmpVerts[0].X = node.Position.X + v0.Y * -1;
					_tmpVerts[0].Y = node.Position.Y + v0.X;

					_tmpVerts[3].X = node.Position.X + v0.Y;
					_tmpVerts[3].Y = node.Position.Y + v0.X * -1;

					// AddSolidPolygon returns the new fill count, which becomes the start index
					// for the next quad.
					_vertsFillCount = xGraphics.Instance.AddSolidPolygon(_tmpVerts, _vertices, _vertsFillCount, node.Color, 0.01f);
                }
            }
        }

        public void Draw(ref Matrix proj, ref Matrix view)
        {
            xGraphics.Instance.DrawSolidElements(_vertices, _vertsFillCount, ref proj, ref view);
        }

        public void AddNode(Vector2 position, float width, Color color)
        {
            // A full pool silently drops the node.
            if (_activeIndex >= _active.Count)
            {
                return;
            }

            xRibbonNode node = _active[_activeIndex];
            node.Color = color;
			node.Width = width;
			node.Position = position;

            _activeIndex++;
        }

        public void Reset()
        {
            _activeIndex = 0;
        }

        public void RemoveNodes(int numNodes)
        {
            _activeIndex -= numNodes;
            // Removes nodes from the end of the used prefix; the clamp keeps the count between 0
            // and the pool size.
            _activeIndex = MathHelper.Clamp(_activeIndex, 0, _active.Count);
        }
	}
}
