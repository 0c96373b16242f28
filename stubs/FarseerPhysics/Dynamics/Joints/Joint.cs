// Stands in for Farseer Physics' joints: the base, and the joints the game uses. Joined bodies do not collide.
using System;
using FarseerPhysics.Common;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics.Joints
{
    public abstract class Joint
    {
        internal Body BodyA;
        internal Body BodyB;
        internal World World;

        public bool Enabled { get; set; }

        protected Joint(Body bodyA, Body bodyB)
        {
            BodyA = bodyA;
            BodyB = bodyB;
            Enabled = true;
        }

        internal abstract void InitVelocityConstraints(float h);

        /// <summary>
        /// Joints here have only velocity passes, so each one corrects drift through a Baumgarte
        /// bias inside them. Farseer's joints also have a position pass, run after the velocity
        /// iterations, that corrects drift directly.
        /// </summary>
        internal abstract void SolveVelocityConstraints(float h);

        internal static Vector2 Rotate(Body b, Vector2 v)
        {
            return b.GetTransform().Rotate(v);
        }

        internal static void Apply(Body b, Vector2 impulse, float angularImpulse)
        {
            b._v += b._invMass * impulse;
            b._w += b._invI * angularImpulse;
        }
    }

    // wheel suspension: the wheel (B) slides along an axis fixed in the chassis (A) on a spring, turns freely,
    // and a motor drives its spin relative to the chassis
    public class LineJoint : Joint
    {
        private Vector2 _localAnchorA;
        private Vector2 _localAnchorB;
        private Vector2 _localAxis;
        private Vector2 _axis;
        private Vector2 _perp;
        private float _sAx, _sBx, _sAy, _sBy;
        private float _perpMass, _perpBias, _perpImpulse;
        private float _springMass, _springBias, _gamma, _springImpulse;
        private float _motorMass, _motorImpulse;

        public float MaxMotorTorque { get; set; }
        public float MotorSpeed { get; set; }
        public float Frequency { get; set; }
        public float DampingRatio { get; set; }
        public bool MotorEnabled { get; set; }

        public LineJoint(Body bodyA, Body bodyB, Vector2 anchor, Vector2 axis) : base(bodyA, bodyB)
        {
            _localAnchorA = bodyA.GetLocalPoint(anchor);
            _localAnchorB = bodyB.GetLocalPoint(anchor);
            _localAxis = bodyA.GetTransform().InverseRotate(Vector2.Normalize(axis));
        }

        internal override void InitVelocityConstraints(float h)
        {
            Body a = BodyA;
            Body b = BodyB;
            float mA = a._invMass, mB = b._invMass, iA = a._invI, iB = b._invI;

            Vector2 rA = Rotate(a, _localAnchorA - a._localCenter);
            Vector2 rB = Rotate(b, _localAnchorB - b._localCenter);
            Vector2 d = b._center + rB - a._center - rA;
            _axis = Rotate(a, _localAxis);
            _perp = new Vector2(-_axis.Y, _axis.X);

            // the wheel stays on the axis
            _sAy = MathUtils.Cross(d + rA, _perp);
            _sBy = MathUtils.Cross(rB, _perp);
            float k = mA + mB + iA * _sAy * _sAy + iB * _sBy * _sBy;
            _perpMass = k > 0.0f ? 1.0f / k : 0.0f;
            _perpBias = Settings.Baumgarte * Vector2.Dot(_perp, d) / h;

            // a soft spring pulls it back to the anchor along the axis
            _sAx = MathUtils.Cross(d + rA, _axis);
            _sBx = MathUtils.Cross(rB, _axis);
            k = mA + mB + iA * _sAx * _sAx + iB * _sBx * _sBx;
            _springMass = 0.0f;
            _springBias = 0.0f;
            _gamma = 0.0f;

            if (Frequency > 0.0f && k > 0.0f)
            {
                float mass = 1.0f / k;
                float omega = MathHelper.TwoPi * Frequency;
                float damping = 2.0f * mass * DampingRatio * omega;
                float stiffness = mass * omega * omega;
                _gamma = h * (damping + h * stiffness);
                _gamma = _gamma > 0.0f ? 1.0f / _gamma : 0.0f;
                _springBias = Vector2.Dot(_axis, d) * h * stiffness * _gamma;
                _springMass = 1.0f / (k + _gamma);
            }
            else
            {
                _springImpulse = 0.0f;
            }

            k = iA + iB;
            _motorMass = k > 0.0f ? 1.0f / k : 0.0f;

            if (!MotorEnabled)
                _motorImpulse = 0.0f;

            if (!Settings.EnableWarmstarting)
            {
                _perpImpulse = 0.0f;
                _springImpulse = 0.0f;
                _motorImpulse = 0.0f;
            }

            Vector2 p = _perpImpulse * _perp + _springImpulse * _axis;
            Apply(a, -p, -(_perpImpulse * _sAy + _springImpulse * _sAx + _motorImpulse));
            Apply(b, p, _perpImpulse * _sBy + _springImpulse * _sBx + _motorImpulse);
        }

        internal override void SolveVelocityConstraints(float h)
        {
            Body a = BodyA;
            Body b = BodyB;

            if (_springMass > 0.0f)
            {
                float cdot = Vector2.Dot(_axis, b._v - a._v) + _sBx * b._w - _sAx * a._w;
                float impulse = -_springMass * (cdot + _springBias + _gamma * _springImpulse);
                _springImpulse += impulse;
                Apply(a, -impulse * _axis, -impulse * _sAx);
                Apply(b, impulse * _axis, impulse * _sBx);
            }

            if (MotorEnabled)
            {
                float cdot = b._w - a._w - MotorSpeed;
                float old = _motorImpulse;
                float max = MaxMotorTorque * h;
                _motorImpulse = MathHelper.Clamp(old - _motorMass * cdot, -max, max);
                float impulse = _motorImpulse - old;
                a._w -= a._invI * impulse;
                b._w += b._invI * impulse;
            }

            float c = Vector2.Dot(_perp, b._v - a._v) + _sBy * b._w - _sAy * a._w;
            float pi = -_perpMass * (c + _perpBias);
            _perpImpulse += pi;
            Apply(a, -pi * _perp, -pi * _sAy);
            Apply(b, pi * _perp, pi * _sBy);
        }
    }

    // pins a point of body B to a point of body A; both turn freely
    public class RevoluteJoint : Joint
    {
        private Vector2 _localAnchorA;
        private Vector2 _localAnchorB;
        private Vector2 _rA, _rB;
        private Vector2 _bias;
        private Vector2 _impulse;
        private float _k11, _k12, _k22;

        /// <summary>
        /// The joint takes only B's local anchor and derives A's from where that point lies now, so
        /// the pin starts satisfied. Farseer's RevoluteJoint is built from both anchors and also
        /// has a motor and angle limits, which this stub lacks.
        /// </summary>
        internal RevoluteJoint(Body bodyA, Body bodyB, Vector2 localAnchorB) : base(bodyA, bodyB)
        {
            _localAnchorB = localAnchorB;
            _localAnchorA = bodyA.GetLocalPoint(bodyB.GetWorldPoint(localAnchorB));
        }

        internal override void InitVelocityConstraints(float h)
        {
            Body a = BodyA;
            Body b = BodyB;
            float mA = a._invMass, mB = b._invMass, iA = a._invI, iB = b._invI;

            _rA = Rotate(a, _localAnchorA - a._localCenter);
            _rB = Rotate(b, _localAnchorB - b._localCenter);
            _k11 = mA + mB + iA * _rA.Y * _rA.Y + iB * _rB.Y * _rB.Y;
            _k12 = -iA * _rA.X * _rA.Y - iB * _rB.X * _rB.Y;
            _k22 = mA + mB + iA * _rA.X * _rA.X + iB * _rB.X * _rB.X;
            _bias = Settings.Baumgarte / h * (b._center + _rB - a._center - _rA);

            if (!Settings.EnableWarmstarting)
                _impulse = Vector2.Zero;

            Apply(a, -_impulse, -MathUtils.Cross(_rA, _impulse));
            Apply(b, _impulse, MathUtils.Cross(_rB, _impulse));
        }

        internal override void SolveVelocityConstraints(float h)
        {
            Body a = BodyA;
            Body b = BodyB;
            Vector2 cdot = b._v + MathUtils.Cross(b._w, _rB) - a._v - MathUtils.Cross(a._w, _rA) + _bias;
            float det = _k11 * _k22 - _k12 * _k12;

            if (det == 0.0f)
                return;

            // solve K * impulse = -cdot
            Vector2 impulse = new Vector2(-(_k22 * cdot.X - _k12 * cdot.Y) / det, -(_k11 * cdot.Y - _k12 * cdot.X) / det);
            _impulse += impulse;
            Apply(a, -impulse, -MathUtils.Cross(_rA, impulse));
            Apply(b, impulse, MathUtils.Cross(_rB, impulse));
        }
    }

    // holds one body's angle at TargetAngle; Softness loosens the hold, MaxImpulse bounds it per 1/60 s
    public class FixedAngleJoint : Joint
    {
        private float _mass;
        private float _bias;
        private float _max;
        private float _impulse;

        public float MaxImpulse { get; set; }
        public float TargetAngle { get; set; }
        public float Softness { get; set; }

        internal FixedAngleJoint(Body body) : base(body, null)
        {
            TargetAngle = body.Rotation;
            MaxImpulse = float.MaxValue;
        }

        internal override void InitVelocityConstraints(float h)
        {
            Body a = BodyA;
            float k = a._invI + Softness;
            _mass = k > 0.0f ? 1.0f / k : 0.0f;
            _bias = Settings.Baumgarte * (a._angle - TargetAngle) / h;
            _max = MaxImpulse == float.MaxValue ? float.MaxValue : MaxImpulse * h * 60.0f;
            _impulse = 0.0f;
        }

        internal override void SolveVelocityConstraints(float h)
        {
            Body a = BodyA;
            float old = _impulse;
            _impulse = MathHelper.Clamp(old - _mass * (a._w + _bias), -_max, _max);
            a._w += a._invI * (_impulse - old);
        }
    }
}
