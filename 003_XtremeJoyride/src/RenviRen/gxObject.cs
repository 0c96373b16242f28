/*
 * Wraps a level polygon in a static Farseer body with one fixture per triangle, and exposes the
 * polygon's colours plus setters that apply to every fixture on the body.
 */
using FarseerPhysics.Dynamics;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Dragonfly;
using FarseerPhysics.Factories;
using RenviRenContentData;

namespace RenviRen
{
    public class gxObject
    {
        public Texture2D Texture;
        private Body _body;
        private gxPolygon _polygon;

        public gxPolygon Polygon { get { return _polygon; } }
        public Color FillColor { get { return _polygon.FillColor; } }
        public Color StrokeColor { get { return _polygon.StrokeColor; } }
        public List<Fixture> Fixtures { get { return _body.FixtureList; } }

        /// <summary>
        /// Write-only; like Restitution, it writes the value to every fixture the body currently
        /// has.
        /// </summary>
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

        /// <summary>
        /// Reading takes the tag from the first fixture, so the body needs at least one; writing
        /// tags every fixture.
        /// </summary>
        public gxCollisionType PhysicsObjectType { get { return (gxCollisionType)_body.FixtureList[0].xMiscInt; } set { for (int i = 0; i < _body.FixtureList.Count; i++) { _body.FixtureList[i].xMiscInt = (int)value; } } }

        public gxObject(gxPolygon polygon, World world, Texture2D texture)
        {
            _polygon = polygon;
            Texture = texture;
            List<Vertices> vlist = new List<Vertices>();

            // Triangle points are divided by 100 to reach physics units, and each triangle's
            // Vertices list becomes one fixture of density 1.
            foreach (gxTriangle t in polygon.Triangles)
            {
                vlist.Add(new Vertices());
                vlist[vlist.Count - 1].Add(t.P0 / 100f);
                vlist[vlist.Count - 1].Add(t.P1 / 100f);
                vlist[vlist.Count - 1].Add(t.P2 / 100f);
            }

            _body = BodyFactory.CreateCompoundPolygon(world, vlist, 1f);
            _body.BodyType = FarseerPhysics.Dynamics.BodyType.Static;
        }
    }
}
