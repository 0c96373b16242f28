/*
 * Stores two endpoints and caches their distance and angle. Every change to P0 or P1, and each
 * constructor, recomputes them.
 */
namespace Dragonfly
{
    using Microsoft.Xna.Framework;
    using System;

    public class xRoundLine
    {
        private Vector2 _p0 = Vector2.Zero;
        private Vector2 _p1;
        private float _length;
        private float _rotation;

        public Vector2 P0
        {
            get
            {
                return _p0;
            }
            set
            {
                _p0 = value;
                calculateLengthAndAngle();
            }
        }

        public Vector2 P1
        {
            get
            {
                return _p1;
            }
            set
            {
                _p1 = value;
                calculateLengthAndAngle();
            }
        }

        public float Length
        {
            get { return _length; }
        }

        public float Rotation
        {
            get { return _rotation; }
        }

        public xRoundLine(Vector2 p0, Vector2 p1)
        {
            _p0 = p0;
            _p1 = p1;
            calculateLengthAndAngle();
        }

        public xRoundLine(float x0, float y0, float x1, float y1)
        {
            _p0.X = x0;
            _p0.Y = y0;

            _p1.X = x1;
            _p1.Y = y1;
            calculateLengthAndAngle();
        }

        /// <summary>
        /// Uses d = P0 - P1, so Rotation is the angle of the direction from P1 to P0. Example: P0
        /// (0,0) and P1 (10,0) give d (-10,0), Length 10 and Rotation π. Equal points give Length 0
        /// and Rotation 0.
        /// </summary>
        private void calculateLengthAndAngle()
        {
            Vector2 d = (_p0 - _p1);
            _length = d.Length();
            _rotation = (float)Math.Atan2(d.Y, d.X);
        }
    }
}
