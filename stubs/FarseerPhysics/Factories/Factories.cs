// Stands in for Farseer Physics' BodyFactory and JointFactory, with the creations the game calls.
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Factories
{
    public static class BodyFactory
    {
        // the outline may be concave: it is split into convex parts of at most 8 points
        public static BreakableBody CreateBreakableBody(World world, Vertices vertices, float density)
        {
            var parts = ConvexPartition.Split(vertices, Settings.MaxPolygonVertices);

            return new BreakableBody(world, parts, density);
        }

        public static Body CreateCircle(World world, float radius, float density)
        {
            var body = new Body(world);
            body.CreateFixture(new CircleShape(radius, density));

            return body;
        }

        // each list entry must be convex
        public static Body CreateCompoundPolygon(World world, List<Vertices> list, float density)
        {
            var body = new Body(world);

            foreach (var v in list)
            {
                if (System.Math.Abs(v.GetSignedArea()) > 1e-6f)
                    body.CreateFixture(new PolygonShape(v, density));
            }

            return body;
        }
    }

    public static class JointFactory
    {
        public static FixedAngleJoint CreateFixedAngleJoint(World world, Body body)
        {
            var joint = new FixedAngleJoint(body);
            world.AddJoint(joint);

            return joint;
        }

        // the anchor is a point of bodyB
        public static RevoluteJoint CreateRevoluteJoint(World world, Body bodyA, Body bodyB, Vector2 anchor)
        {
            var joint = new RevoluteJoint(bodyA, bodyB, anchor);
            world.AddJoint(joint);

            return joint;
        }
    }
}
