// Stands in for Farseer Physics' World: holds the bodies, joints and breakable bodies, and steps them with an
// impulse solver (sub-steps of at most 1/120 s). Removals asked for inside a step happen at the end of its sub-step.
using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public class World
    {
        // a longer frame is simulated as this much time, so that a hitch does not throw the bodies about
        private const float _maxStep = 1.0f / 15.0f;
        private const float _maxSubStep = 1.0f / 120.0f;
        private const float _maxTranslation = 2.0f;
        private const float _maxRotation = MathHelper.PiOver2;

        internal bool IsLocked;

        private Vector2 _gravity;
        private List<Body> _bodies = new List<Body>();
        private List<Joint> _joints = new List<Joint>();
        private List<BreakableBody> _breakableBodies = new List<BreakableBody>();
        private List<Contact> _contacts = new List<Contact>();
        private Dictionary<long, Contact> _contactMap = new Dictionary<long, Contact>();
        private List<Contact> _began = new List<Contact>();
        private List<Contact> _ended = new List<Contact>();
        private List<Contact> _solid = new List<Contact>();
        private List<Body> _bodiesToRemove = new List<Body>();
        private List<Joint> _jointsToRemove = new List<Joint>();
        private int _pass;
        private int _nextFixtureId;

        public World(Vector2 gravity)
        {
            _gravity = gravity;
        }

        public void AddJoint(Joint joint)
        {
            if (joint.World != null)
                return;

            joint.World = this;
            _joints.Add(joint);
            joint.BodyA.JointList.Add(joint);

            if (joint.BodyB != null)
                joint.BodyB.JointList.Add(joint);
        }

        // safe to repeat
        public void RemoveJoint(Joint joint)
        {
            if (joint.World != this)
                return;

            if (IsLocked)
            {
                if (!_jointsToRemove.Contains(joint))
                    _jointsToRemove.Add(joint);

                return;
            }

            joint.World = null;
            _joints.Remove(joint);
            joint.BodyA.JointList.Remove(joint);

            if (joint.BodyB != null)
                joint.BodyB.JointList.Remove(joint);
        }

        // removes the breakable body with its main body and its pieces; safe to repeat
        public void RemoveBreakableBody(BreakableBody breakableBody)
        {
            _breakableBodies.Remove(breakableBody);
            breakableBody.MainBody.Dispose();

            foreach (var b in breakableBody.BrokenBodies)
                b.Dispose();
        }

        internal void AddBreakableBody(BreakableBody breakableBody)
        {
            _breakableBodies.Add(breakableBody);
        }

        internal void AddBody(Body body)
        {
            _bodies.Add(body);
        }

        internal int NextFixtureId()
        {
            return ++_nextFixtureId;
        }

        internal void RemoveBody(Body body)
        {
            if (IsLocked)
            {
                if (!_bodiesToRemove.Contains(body))
                    _bodiesToRemove.Add(body);

                return;
            }

            body.World = null;
            _bodies.Remove(body);

            for (int i = body.JointList.Count - 1; i >= 0; i--)
                RemoveJoint(body.JointList[i]);

            var gone = _contacts.FindAll(c => c.FixtureA.Body == body || c.FixtureB.Body == body);

            foreach (var c in gone)
                destroyContact(c);

            foreach (var c in gone)
            {
                if (c.IsTouching)
                    fireSeparation(c);
            }
        }

        public void Step(float dt)
        {
            if (dt <= 0.0f)
                return;

            // A frame longer than 1/15 s is shortened to 1/15 s and then cut into equal sub-steps
            // of at most 1/120 s. For example, dt = 0.02 gives 3 sub-steps of about 0.0067 s.
            // Farseer's Step simulates exactly one step of dt.
            dt = Math.Min(dt, _maxStep);
            int n = (int)Math.Ceiling(dt / _maxSubStep);

            for (int i = 0; i < n; i++)
                subStep(dt / n);

            foreach (var b in _bodies)
            {
                b._force = Vector2.Zero;
                b._torque = 0.0f;
            }
        }

        void subStep(float h)
        {
            IsLocked = true;

            foreach (var b in _bodies)
            {
                if (b.BodyType != BodyType.Dynamic)
                    continue;

                b._v += h * (_gravity + b._invMass * b._force);
                b._w += h * b._invI * b._torque;
                b._v *= 1.0f / (1.0f + h * b.LinearDamping);
                b._w *= 1.0f / (1.0f + h * b.AngularDamping);
            }

            collide(h);

            _solid.Clear();

            foreach (var c in _contacts)
            {
                if (c.Enabled && !c.IsSensor && c.Manifold.PointCount > 0)
                {
                    c.InitVelocityConstraints(h);
                    _solid.Add(c);
                }
            }

            foreach (var j in _joints)
            {
                if (j.Enabled)
                    j.InitVelocityConstraints(h);
            }

            // Only velocities are iterated. Farseer follows its velocity iterations with position
            // iterations that push overlapping shapes and drifting joints back; here that is left
            // to the bias terms of the velocity solve.
            for (int it = 0; it < Settings.VelocityIterations; it++)
            {
                foreach (var j in _joints)
                {
                    if (j.Enabled)
                        j.SolveVelocityConstraints(h);
                }

                foreach (var c in _solid)
                    c.SolveVelocityConstraints();
            }

            foreach (var b in _bodies)
            {
                if (b.BodyType != BodyType.Dynamic)
                    continue;

                float move = h * b._v.Length();

                if (move > _maxTranslation)
                    b._v *= _maxTranslation / move;

                if (h * Math.Abs(b._w) > _maxRotation)
                    b._w = Math.Sign(b._w) * _maxRotation / h;

                b._center += h * b._v;
                b._angle += h * b._w;
                b._position = b._center - b.GetTransform().Rotate(b._localCenter);
            }

            // a chassis hit harder than its strength breaks
            foreach (var bb in _breakableBodies)
            {
                foreach (var c in _solid)
                {
                    if ((c.FixtureA.Body == bb.MainBody || c.FixtureB.Body == bb.MainBody) &&
                        c.GetMaxNormalImpulse() > bb.Strength)
                    {
                        bb.Break();
                    }
                }
            }

            IsLocked = false;

            foreach (var bb in _breakableBodies.ToArray())
            {
                if (bb.IsBreakPending)
                    bb.Break();
            }

            var joints = _jointsToRemove.ToArray();
            var bodies = _bodiesToRemove.ToArray();
            _jointsToRemove.Clear();
            _bodiesToRemove.Clear();

            foreach (var j in joints)
                RemoveJoint(j);

            foreach (var b in bodies)
                RemoveBody(b);
        }

        // finds the fixture pairs whose boxes overlap, updates their points and reports contacts that begin or end
        void collide(float h)
        {
            _pass++;

            foreach (var b in _bodies)
            {
                // Farseer handles ContinuousPhysics with time-of-impact sub-steps for fast bodies.
                // This stub only widens each box by the distance a body can cover in h, and
                // Contact.Update treats closing gaps as touching.
                b._motion = Settings.ContinuousPhysics ? h * (b._v.Length() + Math.Abs(b._w) * b._extent) : 0.0f;
                var xf = b.GetTransform();
                bool first = true;

                foreach (var f in b.FixtureList)
                {
                    f.Shape.ComputeAABB(ref xf, out f.AabbLower, out f.AabbUpper);
                    Vector2 grow = new Vector2(b._motion + Settings.LinearSlop);
                    f.AabbLower -= grow;
                    f.AabbUpper += grow;
                    b.AabbLower = first ? f.AabbLower : Vector2.Min(b.AabbLower, f.AabbLower);
                    b.AabbUpper = first ? f.AabbUpper : Vector2.Max(b.AabbUpper, f.AabbUpper);
                    first = false;
                }
            }

            // Every pair of bodies is tested, which costs time quadratic in the body count.
            // Farseer finds candidate pairs with a dynamic-tree broad phase.
            for (int i = 0; i < _bodies.Count; i++)
            {
                Body a = _bodies[i];

                if (a.FixtureList.Count == 0)
                    continue;

                for (int j = i + 1; j < _bodies.Count; j++)
                {
                    Body b = _bodies[j];

                    // Bodies that share any joint never collide here. In Farseer a joint blocks
                    // collision only while its CollideConnected flag is false, which is the
                    // default.
                    if (b.FixtureList.Count == 0 ||
                        (a.BodyType != BodyType.Dynamic && b.BodyType != BodyType.Dynamic) ||
                        !overlap(a.AabbLower, a.AabbUpper, b.AabbLower, b.AabbUpper) ||
                        areJoined(a, b))
                    {
                        continue;
                    }

                    foreach (var fa in a.FixtureList)
                    {
                        foreach (var fb in b.FixtureList)
                        {
                            if (overlap(fa.AabbLower, fa.AabbUpper, fb.AabbLower, fb.AabbUpper) &&
                                Fixture.ShouldCollide(fa, fb) && fa.Shape.Rank + fb.Shape.Rank > 0)
                            {
                                findContact(fa, fb).Pass = _pass;
                            }
                        }
                    }
                }
            }

            _began.Clear();
            _ended.Clear();

            for (int i = _contacts.Count - 1; i >= 0; i--)
            {
                var c = _contacts[i];
                bool wasTouching = c.IsTouching;

                if (c.Pass != _pass)
                {
                    destroyContact(c);

                    if (wasTouching)
                        _ended.Add(c);

                    continue;
                }

                c.Update(h, c.FixtureA.Body._motion + c.FixtureB.Body._motion + Settings.LinearSlop);

                if (wasTouching && !c.IsTouching)
                    _ended.Add(c);
                else if (!wasTouching && c.IsTouching)
                    _began.Add(c);
            }

            // endings first, so that a shape passing from one edge to the next ends up touching
            foreach (var c in _ended)
                fireSeparation(c);

            foreach (var c in _began)
            {
                bool a = c.FixtureA.Body.FireCollision(c.FixtureA, c.FixtureB, c);
                bool b = c.FixtureB.Body.FireCollision(c.FixtureB, c.FixtureA, c);
                c.Enabled = a && b;
            }
        }

        Contact findContact(Fixture fa, Fixture fb)
        {
            long key = fa.Id < fb.Id ? ((long)fa.Id << 32) | (uint)fb.Id : ((long)fb.Id << 32) | (uint)fa.Id;
            Contact c;

            if (!_contactMap.TryGetValue(key, out c))
            {
                c = fa.Shape.Rank <= fb.Shape.Rank ? new Contact(fa, fb, key) : new Contact(fb, fa, key);
                _contactMap.Add(key, c);
                _contacts.Add(c);
            }

            return c;
        }

        void destroyContact(Contact c)
        {
            _contactMap.Remove(c.Key);
            _contacts.Remove(c);
        }

        static void fireSeparation(Contact c)
        {
            c.IsTouching = false;
            c.FixtureA.Body.FireSeparation(c.FixtureA, c.FixtureB);
            c.FixtureB.Body.FireSeparation(c.FixtureB, c.FixtureA);
        }

        static bool overlap(Vector2 lowerA, Vector2 upperA, Vector2 lowerB, Vector2 upperB)
        {
            return lowerA.X <= upperB.X && lowerB.X <= upperA.X && lowerA.Y <= upperB.Y && lowerB.Y <= upperA.Y;
        }

        static bool areJoined(Body a, Body b)
        {
            foreach (var j in a.JointList)
            {
                if (j.BodyA == b || j.BodyB == b)
                    return true;
            }

            return false;
        }
    }
}
