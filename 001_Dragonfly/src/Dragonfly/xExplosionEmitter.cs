/*
 * Bursts up to n particles at once from the emitter's Position, at most once per EmitDelay, then
 * moves, fades, scales and recycles them. The constructors fill the pool with poolSize particles,
 * each tinted with the given color; Emit only resets alpha, so that tint persists through reuse.
 * Update advances live particles and returns expired ones to the pool, and Draw renders the
 * survivors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dragonfly
{
	public class xExplosionEmitter : xParticleEmitter
	{
		public float			Drag;
		public float			ParticleSpeed;
		public float			ParticleSpeedRange;
		public float			ParticleHeading;
		public float			ParticleHeadingRange;
		public Color			Color;
		public float			ParticleLifetime;
		public float			ParticleLifetimeRange;
		public float			EmitDelay;
		public bool				IsActive;

		public float			InitialScale = 1f;
		public float			FinalScale = 1f;


		private float			_lifeRatio;
		private float			_emitTime;

        public xExplosionEmitter(Texture2D tex, int poolSize, Color color) : base(tex, poolSize)
        {
            for (int i = 0; i < poolSize; i++)
            {
                _particle = new xParticle();
				_particle.Color = color;
                _pool.Enqueue(_particle);
            }
		}

        public xExplosionEmitter(string textureName, xSpritesheet spritesheet, int poolSize, Color color) : base(textureName, spritesheet, poolSize) {
            for (int i = 0; i < poolSize; i++)
            {
                _particle = new xParticle();
				_particle.Color = color;
                _pool.Enqueue(_particle);
            }
		}

		public void Update() {
			int size = _active.Count;
			for(int i = 0; i < size; i++) {
				_particle = _active[i];
				_particle.Elapsed += xCore.ElapsedGameTime;
                if (_particle.Elapsed < _particle.Duration)
                {
					_lifeRatio = _particle.Elapsed / _particle.Duration;

					if(_particle.Speed > 0f) {
						_particle.Speed -= _particle.Drag;
						if(_particle.Speed < 0f) _particle.Speed = 0f;
					}

					_particle.Position.X += _particle.Speed * (float)Math.Cos(_particle.Heading);
					_particle.Position.Y += _particle.Speed * (float)Math.Sin(_particle.Heading);

					_particle.Color.A = (byte)(Math.Pow(1f - _lifeRatio, 0.5d) * 255d);

					// ScaleRange is a per-time rate, so scale grows linearly and reaches
					// FinalScale at Elapsed = Duration: initial 1, final 3, duration 2 gives rate
					// 1 and scale 2 at Elapsed 1.
					_particle.Scale = _particle.InitialScale + _particle.ScaleRange * _particle.Elapsed;
				} else {
                    _pool.Enqueue(_particle);
                    _active.Remove(_particle);
                    size = _active.Count;
                    // Stepping i back after removal keeps the particle shifted into index i from
                    // being skipped.
                    i--;
                }
			}

			IsActive = _active.Count > 0;
			_emitTime += xCore.ElapsedGameTime;
		}

		public void Draw(SpriteBatch sb) {
			int size = _active.Count;
			for(int i = 0; i < size; i++) {
				_particle = _active[i];
				sb.Draw(Texture, _particle.Position, SourceRectangle, _particle.Color, _particle.Rotation, Origin, _particle.Scale, Effects, Layer);
			}
        }

        public void Emit(int n)
        {
			if(_emitTime < EmitDelay) {
                return;
			}

            // A burst larger than the free pool is cut down to the pool size; with an empty pool
            // nothing is emitted.
            if (_pool.Count < n)
            {
                n = _pool.Count;
            }

            for (int i = 0; i < n; i++)
            {
                _particle = _pool.Dequeue();

				_particle.InitialScale = InitialScale;
				_particle.Drag = Drag;
				_particle.Speed = ParticleSpeed + ParticleSpeedRange * (float)_rand.NextDouble();
				_particle.Heading = ParticleHeading + ParticleHeadingRange * ((float)_rand.NextDouble() - 0.5f);
				// Unlike speed, the lifetime is drawn on its own, independent of the particle's
				// speed.
				_particle.Duration = ParticleLifetime + ParticleLifetimeRange * (float)_rand.NextDouble();
				_particle.Color.A = 255;
				_particle.Elapsed = 0f;
				_particle.ScaleRange = (FinalScale - InitialScale) / _particle.Duration;
				_particle.Position = Position;
                _active.Add(_particle);
            }

			// The delay restarts after every call that passes the delay check, even when the pool
			// gave no particles.
			_emitTime = 0f;
        }
	}
}
