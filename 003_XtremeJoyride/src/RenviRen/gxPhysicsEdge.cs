/*
 * Builds terrain collision from edge fixtures, either as a chain following a simplified path
 * stroke or as a single edge between two given points.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;
using System.Collections.Generic;
using Dragonfly;
using RenviRenContentData;
using Microsoft.Xna.Framework;
using FarseerPhysics.Factories;

namespace RenviRen
{
    public class gxPhysicsEdge
    {
        private Body _body;

        public List<Fixture> Fixtures { get { return _body.FixtureList; } }

        public float Friction
        {
            set
            {
                for (int i = 0; i < _body.FixtureList.Count; i++)
                {
                    _body.FixtureList[i].Friction = value;
                }
            }
        }

        public float Restitution
        {
            set
            {
                for (int i = 0; i < _body.FixtureList.Count; i++)
                {
                    _body.FixtureList[i].Restitution = value;
                }
            }
        }

        public Body Body { get { return _body; } }

        public gxPhysicsEdge(gxPath path, World world)
        {
            _body = new Body(world);

            // Simplification with tolerance 10 runs before the divide by 100, so the tolerance is
            // in the stroke's own units.
            Vector2[] pts = xPolygonTools.Simplify(path.StrokeVertices, 10);

            for (int i = 0; i < pts.Length; i++)
            {
                pts[i].X = pts[i].X / 100;
                pts[i].Y = pts[i].Y / 100;
            }

            EdgeShape shape = null;
            Fixture fixture = null;

            // One edge per consecutive pair. Interior joints get ghost vertices from the
            // neighbouring points so contacts pass smoothly over seams, while the first edge has
            // no leading ghost and the last has no trailing one. Fewer than two points yield no
            // fixtures.
            for (int i = 0; i < pts.Length - 1; i++)
            {
                shape = new EdgeShape(pts[i], pts[i + 1]);

                if (i != 0)
                {
                    shape.HasVertex0 = true;
                    shape.Vertex0 = pts[i - 1];
                }

                if (i != pts.Length - 2)
                {
                    shape.HasVertex3 = true;
                    shape.Vertex3 = pts[i + 2];
                }

                fixture = _body.CreateFixture(shape);
                fixture.xMiscInt = (int)gxCollisionType.TERRAIN_MAIN;
            }
        }

        public gxPhysicsEdge(Vector2 p0, Vector2 p1, World world)
        {
            // These points are used as given, without the divide by 100, and the fixture gets no
            // collision-type tag.
            EdgeShape shape = new EdgeShape(p0, p1);
            _body = new Body(world);
            _body.Friction = .8f;
            _body.Restitution = .4f;
            _body.CreateFixture(shape);            
        }
    }
}
