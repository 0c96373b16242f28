// Stands in for Farseer Physics' Contact: two fixtures whose boxes overlap, their touching points, and the
// impulses that keep them apart with friction (mixed as the square root of the product) and restitution (the larger).
using System;
using FarseerPhysics.Collision;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Contacts
{
    public class Contact
    {
        // approach speed below which contacts do not bounce
        const float _velocityThreshold = 1.0f;

        internal Manifold Manifold;
        internal bool IsTouching;
        internal int Pass;
        internal long Key;

        private float[] _oldImpulses = new float[2 * Manifold.MaxPoints];
        private int[] _oldIds = new int[Manifold.MaxPoints];
        private float _friction;
        private float _restitution;

        public Fixture FixtureA { get; private set; }
        public Fixture FixtureB { get; private set; }
        public bool Enabled { get; set; }

        internal Contact(Fixture a, Fixture b, long key)
        {
            FixtureA = a;
            FixtureB = b;
            Key = key;
            Enabled = true;
            Manifold.Points = new ManifoldPoint[Manifold.MaxPoints];
        }

        internal bool IsSensor
        {
            get { return FixtureA.IsSensor || FixtureB.IsSensor; }
        }

        // finds the points again, keeps the impulses of points that persist, and decides whether the fixtures touch
        // (or will within the step h)
        internal void Update(float h, float margin)
        {
            int oldCount = Manifold.PointCount;

            for (int i = 0; i < oldCount; i++)
            {
                _oldIds[i] = Manifold.Points[i].Id;
                _oldImpulses[2 * i] = Manifold.Points[i].NormalImpulse;
                _oldImpulses[2 * i + 1] = Manifold.Points[i].TangentImpulse;
            }

            Body a = FixtureA.Body;
            Body b = FixtureB.Body;
            Transform xa = a.GetTransform();
            Transform xb = b.GetTransform();
            Narrowphase.Collide(FixtureA.Shape, ref xa, FixtureB.Shape, ref xb, IsSensor ? 0.0f : margin, ref Manifold);

            IsTouching = false;

            for (int i = 0; i < Manifold.PointCount; i++)
            {
                ref ManifoldPoint p = ref Manifold.Points[i];
                p.NormalImpulse = 0.0f;
                p.TangentImpulse = 0.0f;

                for (int j = 0; j < oldCount; j++)
                {
                    if (_oldIds[j] == p.Id)
                    {
                        p.NormalImpulse = _oldImpulses[2 * j];
                        p.TangentImpulse = _oldImpulses[2 * j + 1];
                    }
                }

                if (IsSensor)
                {
                    IsTouching |= p.Separation <= 0.0f;
                }
                else
                {
                    float vn = Vector2.Dot(relativeVelocity(a, b, p.Point - a._center, p.Point - b._center), p.Normal);
                    // A point counts as touching once its gap would close within the step h at the
                    // current approach speed, so a contact can begin before the shapes meet.
                    // Farseer counts a contact as touching only when the narrow phase yields any
                    // manifold point, with no such look-ahead. For example, a gap of 0.05 closing
                    // at 10 per second with h = 1/120 gives 0.05 − 0.083 = −0.033, so the point is
                    // touching.
                    IsTouching |= p.Separation + Math.Min(vn, 0.0f) * h <= Settings.LinearSlop;
                }
            }
        }

        internal void InitVelocityConstraints(float h)
        {
            Body a = FixtureA.Body;
            Body b = FixtureB.Body;
            _friction = (float)Math.Sqrt(FixtureA.Friction * FixtureB.Friction);
            _restitution = Math.Max(FixtureA.Restitution, FixtureB.Restitution);

            for (int i = 0; i < Manifold.PointCount; i++)
            {
                ref ManifoldPoint p = ref Manifold.Points[i];
                p.RA = p.Point - a._center;
                p.RB = p.Point - b._center;

                float rnA = MathUtils.Cross(p.RA, p.Normal);
                float rnB = MathUtils.Cross(p.RB, p.Normal);
                float k = a._invMass + b._invMass + a._invI * rnA * rnA + b._invI * rnB * rnB;
                p.NormalMass = k > 0.0f ? 1.0f / k : 0.0f;

                Vector2 t = new Vector2(p.Normal.Y, -p.Normal.X);
                float rtA = MathUtils.Cross(p.RA, t);
                float rtB = MathUtils.Cross(p.RB, t);
                k = a._invMass + b._invMass + a._invI * rtA * rtA + b._invI * rtB * rtB;
                p.TangentMass = k > 0.0f ? 1.0f / k : 0.0f;

                // a gap may close within the step; an overlap is pushed apart gradually
                if (p.Separation > 0.0f)
                    p.Bias = -p.Separation / h;
                else
                    p.Bias = Math.Min(Settings.Baumgarte * Math.Max(-p.Separation - Settings.LinearSlop, 0.0f), 0.2f) / h;

                float vn = Vector2.Dot(relativeVelocity(a, b, p.RA, p.RB), p.Normal);

                if (vn < -_velocityThreshold && p.Separation + vn * h <= Settings.LinearSlop)
                    p.Bias = Math.Max(p.Bias, -_restitution * vn);

                if (Settings.EnableWarmstarting)
                {
                    apply(a, b, p.RA, p.RB, p.NormalImpulse * p.Normal + p.TangentImpulse * t);
                }
                else
                {
                    p.NormalImpulse = 0.0f;
                    p.TangentImpulse = 0.0f;
                }
            }
        }

        internal void SolveVelocityConstraints()
        {
            Body a = FixtureA.Body;
            Body b = FixtureB.Body;

            for (int i = 0; i < Manifold.PointCount; i++)
            {
                ref ManifoldPoint p = ref Manifold.Points[i];
                Vector2 t = new Vector2(p.Normal.Y, -p.Normal.X);

                // friction, bounded by the normal impulse
                float vt = Vector2.Dot(relativeVelocity(a, b, p.RA, p.RB), t);
                float maxFriction = _friction * p.NormalImpulse;
                float old = p.TangentImpulse;
                p.TangentImpulse = MathHelper.Clamp(old - p.TangentMass * vt, -maxFriction, maxFriction);
                apply(a, b, p.RA, p.RB, (p.TangentImpulse - old) * t);

                // no approach faster than the bias allows; the impulse only pushes
                float vn = Vector2.Dot(relativeVelocity(a, b, p.RA, p.RB), p.Normal);
                old = p.NormalImpulse;
                // Each point is solved on its own. Farseer solves the two normal impulses of a
                // two-point manifold together as a block.
                p.NormalImpulse = Math.Max(old - p.NormalMass * (vn - p.Bias), 0.0f);
                apply(a, b, p.RA, p.RB, (p.NormalImpulse - old) * p.Normal);
            }
        }

        internal float GetMaxNormalImpulse()
        {
            float max = 0.0f;

            for (int i = 0; i < Manifold.PointCount; i++)
                max = Math.Max(max, Manifold.Points[i].NormalImpulse);

            return max;
        }

        static Vector2 relativeVelocity(Body a, Body b, Vector2 rA, Vector2 rB)
        {
            return b._v + MathUtils.Cross(b._w, rB) - a._v - MathUtils.Cross(a._w, rA);
        }

        static void apply(Body a, Body b, Vector2 rA, Vector2 rB, Vector2 impulse)
        {
            a._v -= a._invMass * impulse;
            a._w -= a._invI * MathUtils.Cross(rA, impulse);
            b._v += b._invMass * impulse;
            b._w += b._invI * MathUtils.Cross(rB, impulse);
        }
    }
}
