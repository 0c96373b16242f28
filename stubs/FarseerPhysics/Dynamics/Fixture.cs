// Stands in for Farseer Physics' Fixture (a shape attached to a body, with its material and collision filter),
// the collision categories, body types and the contact callbacks the game subscribes to.
using System;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    [Flags]
    public enum Category
    {
        Cat1 = 1,
        Cat2 = 1 << 1,
        Cat3 = 1 << 2,
        Cat10 = 1 << 9,
        Cat20 = 1 << 19,
        Cat30 = 1 << 29,
        All = int.MaxValue
    }

    public enum BodyType
    {
        Static,
        Dynamic
    }

    // called on each body when two of their fixtures begin to touch, with the body's own fixture first;
    // returning false cancels the contact's response until they part
    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    public delegate void OnSeparationEventHandler(Fixture fixtureA, Fixture fixtureB);

    public class Fixture
    {
        internal int Id;
        internal Vector2 AabbLower;
        internal Vector2 AabbUpper;
        internal Category CollisionCategories = Category.Cat1;
        internal Category CollidesWith = Category.All;
        internal short CollisionGroup;
        internal bool IsSensor;

        public Body Body { get; private set; }
        public Shape Shape { get; private set; }
        public float Friction { get; set; }
        public float Restitution { get; set; }
        // custom tag of the game's fork
        public int xMiscInt { get; set; }

        internal Fixture(Body body, Shape shape, int id)
        {
            Body = body;
            Shape = shape;
            Id = id;
        }

        internal static bool ShouldCollide(Fixture a, Fixture b)
        {
            if (a.CollisionGroup == b.CollisionGroup && a.CollisionGroup != 0)
                return a.CollisionGroup > 0;

            return (a.CollidesWith & b.CollisionCategories) != 0 && (a.CollisionCategories & b.CollidesWith) != 0;
        }
    }
}
