// Stands in for Farseer Physics' BreakableBody: a body made of convex parts that falls apart into one free body
// per part when a contact pushes harder than Strength, or when Break() is called. MainBody then leaves the world
// with its joints (what hung on it comes loose) and keeps its last position and motion for whoever still reads it.
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public class BreakableBody
    {
        internal bool IsBreakPending;

        private World _world;

        public Body MainBody { get; private set; }
        public float Strength { get; set; }
        // custom setting of the game's fork: the share of the body's motion the pieces keep
        public float BreakVelocityScale { get; set; }
        public bool Broken { get; private set; }
        // custom list of the game's fork: the pieces after the break
        public List<Body> BrokenBodies { get; private set; }

        internal BreakableBody(World world, List<Vertices> parts, float density)
        {
            _world = world;
            MainBody = new Body(world);
            Strength = 500.0f;
            BreakVelocityScale = 1.0f;
            BrokenBodies = new List<Body>();

            foreach (var part in parts)
                MainBody.CreateFixture(new PolygonShape(part, density));

            world.AddBreakableBody(this);
        }

        // inside a step the break happens at the end of the sub-step
        public void Break()
        {
            if (Broken)
                return;

            if (_world.IsLocked)
            {
                IsBreakPending = true;
                return;
            }

            IsBreakPending = false;
            Broken = true;
            Body main = MainBody;

            foreach (var f in main.FixtureList.ToArray())
            {
                var piece = new Body(_world);
                piece.BodyType = BodyType.Dynamic;
                piece.Position = main.Position;
                piece.SetAngle(main.Rotation);
                piece.Friction = f.Friction;
                piece.Restitution = f.Restitution;
                piece.CollisionCategories = f.CollisionCategories;
                piece.CollidesWith = f.CollidesWith;
                piece.CollisionGroup = f.CollisionGroup;
                piece.CreateFixture(f.Shape);
                piece.LinearDamping = main.LinearDamping;

                Vector2 v = main._v + MathUtils.Cross(main._w, piece._center - main._center);
                piece.LinearVelocity = v * BreakVelocityScale;
                piece._w = main._w * BreakVelocityScale;
                BrokenBodies.Add(piece);
            }

            _world.RemoveBody(main);
            main.FixtureList.Clear();
        }
    }
}
