/*
 * Leaves a trail of stationary particles. Emit drops one particle at the emitter's position each
 * time the emitter has moved a randomized distance since the last drop. Update fades and rescales
 * each dropped particle over a randomized lifetime, then returns it to the pool filled in the
 * constructor. Draw renders the active particles where they were dropped.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Dragonfly
{
    public class xStampEmitter  : xParticleEmitter
    {
        public float InitialScale = 1.0f;
        public float FinalScale = 1.0f;
        public float Drag;
        public Color Color;
        public float ParticleLifetime;
        public float ParticleLifetimeRange;
        public float ParticleDistance;
        public float ParticleDistanceRange;
        public bool IsActive;

        private float _lifeRatio;
        /// <summary>
        /// This starts at the origin, so the first drop needs Position to be at least the emit
        /// distance from (0, 0).
        /// </summary>
        private Vector2 _lastEmitPosition;
        /// <summary>
        /// These two fields are static, so every instance shares them; they are used only as
        /// scratch values inside Emit.
        /// </summary>
        private static Vector2 _displacement;
        private static float _emitDistance;

        public xStampEmitter(Texture2D tex, int poolSize, Color color)
            :
            base(tex, poolSize)
        {
            Color = color;

            for (int i = 0; i < poolSize; ++i)
            {
                _particle = new xParticle();
                _particle.Color = color;
                _pool.Enqueue(_particle);
            }
        }

        public void Update()
        {
            int n = _active.Count;

            for (int i = 0; i < n; ++i)
            {
                _particle = _active[i];
                _particle.Elapsed += xCore.ElapsedGameTime;

                if (_particle.Elapsed < _particle.Duration)
                {
                    _lifeRatio = _particle.Elapsed / _particle.Duration;
                    // The 0.35 power keeps particles bright for most of their life and fades them
                    // late; at ratio 0.5 the alpha is about 200.
                    _particle.Color.A = (byte)(Math.Pow((1.0f - _lifeRatio), 0.35) * 255);
                    // Scale uses the emitter's current InitialScale and FinalScale, so changing
                    // them also affects particles already on screen.
                    _particle.Scale = InitialScale + _lifeRatio * (FinalScale - InitialScale);
                }
                else
                {
                    _pool.Enqueue(_particle);
                    _active.Remove(_particle);
                    n = _active.Count;
                    i--;
                }
            }
            IsActive = _active.Count > 0;
        }

        public void Draw(SpriteBatch sb)
        {
            int n = _active.Count;

            for (int i = 0; i < n; ++i)
            {
                _particle = _active[i];
                sb.Draw(this.Texture, _particle.Position, SourceRectangle, _particle.Color, _particle.Rotation, Origin, _particle.Scale, Effects, Layer);
            }
        }

        /// <summary>
        /// Emit this instance.
        /// </summary>
        public void Emit()
        {
            // check the pool size
            if (_pool.Count < 1)
            {
                return;
            }

            // calculate the distance
            _displacement.X = Position.X - _lastEmitPosition.X;
            _displacement.Y = Position.Y - _lastEmitPosition.Y;
            //
            _emitDistance = ParticleDistance + ParticleDistanceRange * (float)_rand.NextDouble();

            if (_displacement.Length() < _emitDistance)
            {
                return;
            }

            // get a particle from the pool
            _particle = _pool.Dequeue();
            _particle.Scale = InitialScale;
            _particle.Elapsed = 0;
            _particle.Color = this.Color;
            _particle.Duration = ParticleLifetime + ParticleLifetimeRange * (float)_rand.NextDouble();
            _particle.Position = Position;
            // add it to the active list
            _lastEmitPosition = Position;
            // The drop position is recorded before the particle is added, so the next drop
            // measures its distance from this one.
            _active.Add(_particle);
        }
    }
}
