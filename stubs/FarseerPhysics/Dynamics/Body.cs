// Stands in for Farseer Physics' Body: a rigid body in a World (static by default), moved by gravity, forces,
// impulses, contacts and joints. Material and filter values set on the body also apply to fixtures created later.
using System;
using System.Collections.Generic;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Common;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    public class Body
    {
        internal World World;
        internal Vector2 _position;
        internal float _angle;
        internal Vector2 _center;
        internal Vector2 _localCenter;
        internal Vector2 _v;
        internal float _w;
        internal Vector2 _force;
        internal float _torque;
        internal float _mass;
        internal float _invMass;
        internal float _invI;
        // distance from the centre of mass to the farthest point of the fixtures, and how far that may move in a step
        internal float _extent;
        internal float _motion;
        internal Vector2 AabbLower;
        internal Vector2 AabbUpper;
        internal List<Joint> JointList = new List<Joint>();

        private BodyType _bodyType = BodyType.Static;
        private List<Fixture> _fixtureList = new List<Fixture>();
        private float _friction = 0.2f;
        private float _restitution = 0.0f;
        private Category _collisionCategories = Category.Cat1;
        private Category _collidesWith = Category.All;
        private short _collisionGroup;
        private bool _isSensor;
        private int _xMiscInt;

        public event OnCollisionEventHandler OnCollision;
        public event OnSeparationEventHandler OnSeparation;

        // custom tag of the game's fork
        public float xMiscFloat { get; set; }

        // custom tag of the game's fork; copied to the fixtures the body has
        public int xMiscInt
        {
            get { return _xMiscInt; }
            set
            {
                _xMiscInt = value;

                foreach (var f in _fixtureList)
                    f.xMiscInt = value;
            }
        }

        public Body(World world)
        {
            World = world;
            world.AddBody(this);
        }

        public BodyType BodyType
        {
            get { return _bodyType; }
            set
            {
                // Unlike Farseer, which on a change of type also clears the pending force and
                // torque and destroys the body's contacts, this stub keeps _force, _torque and the
                // contacts, and only zeroes a static body's velocities before it recomputes the
                // mass.
                _bodyType = value;

                if (value == BodyType.Static)
                {
                    _v = Vector2.Zero;
                    _w = 0.0f;
                }

                ResetMassData();
            }
        }

        public bool IsStatic
        {
            set { BodyType = value ? BodyType.Static : BodyType.Dynamic; }
        }

        public Vector2 Position
        {
            get { return _position; }
            set
            {
                _position = value;
                _center = GetTransform().Apply(_localCenter);
            }
        }

        public float Rotation
        {
            get { return _angle; }
        }

        public Vector2 LinearVelocity
        {
            get { return _v; }
            set
            {
                // Unlike Farseer, which refuses a new velocity only on static bodies and also
                // wakes the body, this stub takes a velocity on dynamic bodies only, so a
                // kinematic body cannot be given one.
                if (_bodyType == BodyType.Dynamic)
                    _v = value;
            }
        }

        public float AngularVelocity
        {
            get { return _w; }
        }

        public float Mass
        {
            get { return _mass; }
        }

        public float LinearDamping { get; set; }
        public float AngularDamping { get; set; }

        public float Friction
        {
            set
            {
                _friction = value;

                foreach (var f in _fixtureList)
                    f.Friction = value;
            }
        }

        public float Restitution
        {
            set
            {
                _restitution = value;

                foreach (var f in _fixtureList)
                    f.Restitution = value;
            }
        }

        public Category CollisionCategories
        {
            set
            {
                _collisionCategories = value;

                foreach (var f in _fixtureList)
                    f.CollisionCategories = value;
            }
        }

        public Category CollidesWith
        {
            set
            {
                _collidesWith = value;

                foreach (var f in _fixtureList)
                    f.CollidesWith = value;
            }
        }

        public short CollisionGroup
        {
            set
            {
                _collisionGroup = value;

                foreach (var f in _fixtureList)
                    f.CollisionGroup = value;
            }
        }

        public bool IsSensor
        {
            set
            {
                _isSensor = value;

                foreach (var f in _fixtureList)
                    f.IsSensor = value;
            }
        }

        public List<Fixture> FixtureList
        {
            get { return _fixtureList; }
        }

        public Fixture CreateFixture(Shape shape)
        {
            var f = new Fixture(this, shape, World != null ? World.NextFixtureId() : 0);
            // Unlike Farseer, where a new fixture starts from the fixture defaults whatever was
            // set earlier through the body's setters, this stub copies the friction, restitution,
            // filter and sensor values last set on the body.
            f.Friction = _friction;
            f.Restitution = _restitution;
            f.CollisionCategories = _collisionCategories;
            f.CollidesWith = _collidesWith;
            f.CollisionGroup = _collisionGroup;
            f.IsSensor = _isSensor;
            _fixtureList.Add(f);
            ResetMassData();

            return f;
        }

        public void ApplyForce(ref Vector2 force)
        {
            if (_bodyType == BodyType.Dynamic)
                _force += force;
        }

        public void ApplyLinearImpulse(Vector2 impulse)
        {
            ApplyLinearImpulse(ref impulse);
        }

        public void ApplyLinearImpulse(ref Vector2 impulse)
        {
            _v += _invMass * impulse;
        }

        public void ApplyLinearImpulse(ref Vector2 impulse, ref Vector2 point)
        {
            _v += _invMass * impulse;
            _w += _invI * MathUtils.Cross(point - _center, impulse);
        }

        public void ApplyTorque(float torque)
        {
            if (_bodyType == BodyType.Dynamic)
                _torque += torque;
        }

        public void ApplyAngularImpulse(float impulse)
        {
            _w += _invI * impulse;
        }

        public void GetTransform(out Transform transform)
        {
            transform = new Transform(_position, _angle);
        }

        // takes the body out of its world; safe to repeat
        public void Dispose()
        {
            if (World != null)
                World.RemoveBody(this);
        }

        internal Transform GetTransform()
        {
            return new Transform(_position, _angle);
        }

        internal Vector2 GetLocalPoint(Vector2 worldPoint)
        {
            return GetTransform().InverseRotate(worldPoint - _position);
        }

        internal Vector2 GetWorldPoint(Vector2 localPoint)
        {
            return GetTransform().Apply(localPoint);
        }

        internal void SetAngle(float angle)
        {
            _angle = angle;
            _center = GetTransform().Apply(_localCenter);
        }

        internal bool FireCollision(Fixture own, Fixture other, Contact contact)
        {
            return OnCollision == null || OnCollision(own, other, contact);
        }

        internal void FireSeparation(Fixture own, Fixture other)
        {
            if (OnSeparation != null)
                OnSeparation(own, other);
        }

        internal void ResetMassData()
        {
            _extent = 0.0f;
            Vector2 oldCenter = _center;
            _mass = 0.0f;
            _invMass = 0.0f;
            _invI = 0.0f;
            _localCenter = Vector2.Zero;

            if (_bodyType == BodyType.Dynamic)
            {
                Vector2 center = Vector2.Zero;
                float inertia = 0.0f;

                foreach (var f in _fixtureList)
                {
                    float m, i;
                    Vector2 c;
                    f.Shape.ComputeMass(out m, out c, out i);
                    _mass += m;
                    center += m * c;
                    inertia += i;
                }

                if (_mass > 0.0f)
                {
                    center /= _mass;
                    inertia -= _mass * center.LengthSquared();

                    if (inertia > 0.0f)
                        _invI = 1.0f / inertia;
                }
                else
                {
                    _mass = 1.0f;
                }

                _invMass = 1.0f / _mass;
                _localCenter = center;
            }

            _center = GetTransform().Apply(_localCenter);
            _v += MathUtils.Cross(_w, _center - oldCenter);

            foreach (var f in _fixtureList)
                _extent = Math.Max(_extent, f.Shape.GetExtent(_localCenter));
        }
    }
}
