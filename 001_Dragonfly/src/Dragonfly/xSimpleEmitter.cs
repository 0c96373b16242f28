/*
 * Runs a pooled particle emitter whose particles leave with a randomized heading and speed, slow
 * by a fixed drag each update, and fade and scale linearly over a randomized lifetime. Emit and
 * Emit(int) take particles from the pool filled in the constructors, move them to the active list,
 * and then wait a randomized delay before the next emission. Update ages and moves active
 * particles, returns expired ones to the pool and advances the delay clock, and Draw renders the
 * active list. When a sprite is attached, the emitter's position and base heading follow it on
 * each update. With particle dragging on, stored particle positions are offsets from the emitter,
 * so the whole cloud moves with it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Dragonfly
{
    public class xSimpleEmitter  : xParticleEmitter
    {
        /// <summary>
        /// Full size of the random spawn box centred on Position; an X of 20 gives offsets from -10
        /// up to 10. It is ignored when dragging is on.
        /// </summary>
        public Vector2 PositionRange;
        public float Drag;
        public float ParticleSpeed;
        public float ParticleSpeedRange;
        public float ParticleHeading;
        public float ParticleHeadingOffset;
        /// <summary>
        /// Total spread of headings around ParticleHeading; a range of 1 gives up to ±0.5 on either
        /// side.
        /// </summary>
        public float ParticleHeadingRange;
        public float InitialScale = 1.0f;
        public float FinalScale = 1.0f;
        public Color Color;
        public float ParticleLifetime;
        public float ParticleLifetimeRange;
        public float EmitDelay;
        public float EmitDelayRange;
        public bool IsActive;
        public bool IsParticleDraggingEnabled;
        public bool IsRotationSameAsHeading;

        private float _lifeRatio;
        /// <summary>
        /// Time since the last emission, advanced by Update; Emit does nothing until it reaches
        /// _emitDelay. Both start at 0, so the first Emit is not delayed.
        /// </summary>
        private float _emitTime;
        private float _emitDelay;
        private Vector2 _drawPosition;

        public xSimpleEmitter(Texture2D tex, int poolSize, Color color)
            :
            base(tex, poolSize)
        {
            Color = color;

            // Every pooled particle is created up front with the constructor's color, and Emit
            // later overwrites it from the Color field.
            for (int i = 0; i < poolSize; ++i)
            {
                _particle = new xParticle();
                _particle.Color = color;
                _pool.Enqueue(_particle);
            }
        }

        public xSimpleEmitter(string textureName, xSpritesheet spritesheet, int poolSize, Color color)
            :
            base(textureName, spritesheet, poolSize)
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
            if (AttachedSprite != null)
            {
				// When attached, the emitter sits Distance away from the sprite at angle sprite
				// rotation + Rotation. For example, Distance 10 with a total angle of 0 places it
				// 10 units along +X from the sprite.
				ParticleHeading = AttachedSprite.Rotation + ParticleHeadingOffset;
                Position.X = AttachedSprite.Position.X + Distance * (float)Math.Cos(AttachedSprite.Rotation + Rotation);
                Position.Y = AttachedSprite.Position.Y + Distance * (float)Math.Sin(AttachedSprite.Rotation + Rotation);
            }

            int n = _active.Count;

            for (int i = 0; i < n; ++i)
            {
                _particle = _active[i];
                _particle.Elapsed += xCore.ElapsedGameTime;

                if (_particle.Elapsed < _particle.Duration)
                {
                    if (_particle.Speed > 0.0f)
                    {
                        // Drag is subtracted once per update, not scaled by elapsed time, and
                        // speed is clamped at 0 so the particle stops instead of reversing.
                        _particle.Speed -= _particle.Drag;

                        if (_particle.Speed < 0.0f)
                        {
                            _particle.Speed = 0.0f;
                        }

                    }
                    _particle.Position.X += _particle.Speed * (float)Math.Cos(_particle.Heading);
                    _particle.Position.Y += _particle.Speed * (float)Math.Sin(_particle.Heading);

                    // Alpha falls linearly: elapsed 0.5 out of duration 2 gives ratio 0.25 and
                    // alpha 191. Scale grows by ScaleRange per unit of elapsed time and reaches
                    // FinalScale at the end of the lifetime.
                    _lifeRatio = _particle.Elapsed / _particle.Duration;
                    _particle.Color.A = (byte)((1.0f - _lifeRatio) * 255);
                    _particle.Scale = _particle.InitialScale + _particle.ScaleRange * _particle.Elapsed;                    
                }
                else
                {
                    // The expired particle is pooled and removed, then n is refreshed and i
                    // stepped back so the particle that shifted into slot i is not skipped.
                    _pool.Enqueue(_particle);
                    _active.Remove(_particle);
                    n = _active.Count;
                    i--;
                }
            }

            // IsActive tells whether any particle is still alive, not whether emission is running.
            IsActive = _active.Count > 0;
            // Emission delays only run out while Update keeps being called.
            _emitTime += xCore.ElapsedGameTime;
        }

        public void Draw(SpriteBatch sb)
        {
            int n = _active.Count;

            if (IsParticleDraggingEnabled)
            {
                for (int i = 0; i < n; ++i)
                {
                    _particle = _active[i];
                    // With dragging, stored positions are offsets, so adding the current Position
                    // makes live particles move with the emitter.
                    _drawPosition.X = Position.X + _particle.Position.X;
					_drawPosition.Y = Position.Y + _particle.Position.Y;
					sb.Draw(Texture, _drawPosition, SourceRectangle, _particle.Color, _particle.Rotation, Origin, _particle.Scale, Effects, Layer);
                }
            }
            else
            {
                for (int i = 0; i < n; ++i)
                {
                    _particle = _active[i];
					sb.Draw(Texture, _particle.Position, SourceRectangle, _particle.Color, _particle.Rotation, Origin, _particle.Scale, Effects, Layer);
                }
            }
        }

        /// <summary>
        /// Attach the specified sprite, distance and angle.
        /// </summary>
        /// <param name="sprite">Sprite.</param>
        /// <param name="distance">Distance.</param>
        /// <param name="angle">Angle.</param>
        public void Attach(xSprite sprite, float distance, float angle)
        {
            AttachedSprite = sprite;
            Distance = distance;
            Rotation = angle;
        }

        /// <summary>
        /// Emit this instance.
        /// </summary>
        public void Emit()
        {
            if (_pool.Count < 1)
            {
                return;
            }

            if (_emitTime < _emitDelay)
            {
                return;
            }

            _particle = _pool.Dequeue();
            _particle.InitialScale = InitialScale;
            _particle.Drag = Drag;
            // Speed and lifetime vary from the base value up to base + range, while heading is
            // centred, ranging over base ± range/2.
            _particle.Speed = ParticleSpeed + ParticleSpeedRange * (float)_rand.NextDouble();
            _particle.Heading = this.ParticleHeading + ParticleHeadingRange * ((float)_rand.NextDouble() - 0.5f);
            _particle.Duration = ParticleLifetime + ParticleLifetimeRange * (float)_rand.NextDouble();
            _particle.Color = this.Color;
            _particle.Elapsed = 0;

            // When this is off, the pooled particle keeps whatever rotation it already had.
            if (IsRotationSameAsHeading)
            {
                _particle.Rotation = _particle.Heading;
            }

            // The rate is chosen so Update reaches FinalScale at Duration; for example, scaling
            // from 1 to 3 over a duration of 2 gives 1 per unit of elapsed time.
            _particle.ScaleRange = (FinalScale - InitialScale) / _particle.Duration;

            if (!IsParticleDraggingEnabled)
            {
                _particle.Position.X = Position.X + PositionRange.X * ((float)_rand.NextDouble() - 0.5f);
                _particle.Position.Y = Position.Y + PositionRange.Y * ((float)_rand.NextDouble() - 0.5f);
            }
            else
            {
                _particle.Position = Vector2.Zero;
            }

            // ends emission
            _active.Add(_particle);
            // Each emission restarts the delay clock and draws a new delay from EmitDelay up to
            // EmitDelay + EmitDelayRange.
            _emitTime = 0.0f;
            _emitDelay = this.EmitDelay + this.EmitDelayRange * (float)_rand.NextDouble();
        }


        /// <summary>
        /// Emit the specified n.
        /// </summary>
        /// <param name="n">N.</param>
        public void Emit(int n)
        {
            // check pool size
            if (_pool.Count < n)
            {
                // The request is cut to what the pool holds; asking for 10 with 3 pooled particles
                // emits 3.
                n = _pool.Count;
            }

            // One delay check covers the whole batch, so a call emits all n particles or none.
            if (_emitTime < _emitDelay)
            {
                return;
            }

            for (int i = 0; i < n; ++i)
            {
                // get a particle from the pool
                _particle = _pool.Dequeue();

                _particle.InitialScale = InitialScale;
                _particle.Drag = Drag;
                _particle.Speed = ParticleSpeed + ParticleSpeedRange * (float)_rand.NextDouble();
                _particle.Heading = this.ParticleHeading + ParticleHeadingRange * ((float)_rand.NextDouble() - 0.5f);
                _particle.Duration = ParticleLifetime + ParticleLifetimeRange * (float)_rand.NextDouble();
                _particle.Color = this.Color;
                _particle.Elapsed = 0;

                if (IsRotationSameAsHeading)
                {
                    _particle.Rotation = _particle.Heading;
                }

                _particle.ScaleRange = (FinalScale - InitialScale) / _particle.Duration;

                if (!IsParticleDraggingEnabled)
                {
                    _particle.Position.X = Position.X + PositionRange.X * ((float)_rand.NextDouble() - 0.5f);
                    _particle.Position.Y = Position.Y + PositionRange.Y * ((float)_rand.NextDouble() - 0.5f);
                }
                else
                {
                    _particle.Position = Vector2.Zero;
                }
                // add it to the active list
                _active.Add(_particle);
            }

            // The whole batch shares one delay reset, which happens even when n is 0.
            _emitTime = 0.0f;
            _emitDelay = this.EmitDelay + this.EmitDelayRange * (float)_rand.NextDouble();
        }
    }
}
