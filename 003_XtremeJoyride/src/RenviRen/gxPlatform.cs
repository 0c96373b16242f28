/*
 * Holds a level polygon and its texture for drawing and exposes the polygon's fill and stroke
 * colours; unlike gxObject, it creates no physics body.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RenviRenContentData;
using Dragonfly;

namespace RenviRen
{
    public class gxPlatform
    {
        public Texture2D Texture;
        private gxPolygon _polygon;

        public gxPolygon Polygon { get { return _polygon; } }
        public Color FillColor { get { return _polygon.FillColor; } }
        public Color StrokeColor { get { return _polygon.StrokeColor; } }

        public gxPlatform(gxPolygon polygon, Texture2D texture)
        {
            _polygon = polygon;
            Texture = texture;
        }
    }
}
