/*
 * Base class for emitters: owns the particle pool queue, the active list, the texture region and a
 * centered origin. Both constructors create an empty pool with room for poolSize; subclasses fill
 * it. _rand is static, so one generator is shared by all emitters.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Dragonfly
{
    public class xParticleEmitter
    {
        protected static Random _rand = new Random();

        protected Queue<xParticle> _pool;
        protected List<xParticle> _active = new List<xParticle>();
        protected xParticle _particle;
        public Texture2D Texture;
        public Rectangle SourceRectangle;
        public Vector2 Position;
        public Vector2 Origin;
        public SpriteEffects Effects;
        public float Layer = 1f;

        public xSprite AttachedSprite;
        public float Distance;
        public float Rotation;

        public xParticleEmitter(Texture2D texture, int poolSize)
        {
            _pool = new Queue<xParticle>(poolSize);

            Texture = texture;
            // The whole texture is the source region, so Texture must not be null here.
            SourceRectangle.Width = Texture.Width;
            SourceRectangle.Height = Texture.Height;

            Origin.X = SourceRectangle.Width * 0.5f;
            Origin.Y = SourceRectangle.Height * 0.5f;
        }

        public xParticleEmitter(string textureName, xSpritesheet spritesheet, int poolSize)
        {
            _pool = new Queue<xParticle>(poolSize);

            Texture = spritesheet.Texture;
            // The region must exist under textureName, or the dictionary lookup throws.
            SourceRectangle = spritesheet.SourceRects[textureName];

            Origin.X = SourceRectangle.Width * 0.5f;
            Origin.Y = SourceRectangle.Height * 0.5f;
        }
    }
}
