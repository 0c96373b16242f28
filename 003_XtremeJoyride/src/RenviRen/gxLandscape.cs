/*
 * Scrolls two rows of pooled scenery sprites at different fractions of a tracked position to give
 * parallax, with a flat background strip drawn between them. The constructor picks counts and
 * overlaps from the landscape type, builds every sprite up front, and splits them between an
 * active list and a pool. Update shifts active sprites by the position change, recycles any that
 * leave on the left, and appends replacements after the rightmost one. Draw renders near sprites,
 * then the background, then far sprites.
 */
using System;
using System.Collections.Generic;
using Dragonfly;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RenviRen
{
    public enum gxLandscapeType
    {
        City,
        Desert
    }

    public class gxLandscape
    {
        public gxLandscapeType Type { get { return _type; } }

        private Random _random = new Random();
        private Queue<xSprite> _poolNear;
        private Queue<xSprite> _poolFar;
        private List<xSprite> _activeNear;
        private List<xSprite> _activeFar;
        private xNullSprite _background;
        private xSprite _active;
        private xSpritesheet _spritesheet;
        private float _position;
        private float _width;

        private int _numNearSprites = 16;
        private int _numFarSprites = 9;
        private int _baseHeight = 80;
        private int _baseY = 485;

        private float _nearSpriteScale = 1.3f;
        private float _farSpriteScale = 1.1f; 
        /// <summary>
        /// Fractions of each position change applied as movement: near sprites move 0.05 of it and
        /// far ones 0.025, so a change of 100 moves them 5 and 2.5.
        /// </summary>
        private float _nearSpeedScale = .05f;
        private float _farSpeedScale = .025f;
        /// <summary>
        /// Running depth offset, raised by 0.000001 per placed sprite and wrapped to 0 above 0.45;
        /// near sprites take .5 minus it and far ones 1 minus it, so each gets a distinct Layer.
        /// </summary>
        private float _layer = 1;
        private float _nearOverlap = 100;
        private float _farOverlap = 100;
        private string _nearSpritePrefix;
        private string _farSpritePrefix;
        private Vector2 _v1;
        private gxLandscapeType _type;

        public gxLandscape(gxLandscapeType landscapeType, int baseY, int baseHeight, xAssetManager assets)
        {
            _type = landscapeType;
            _baseHeight = baseHeight;
            // With baseY 485 and baseHeight 80, sprites sit at Y = 410.
            _baseY = baseY - _baseHeight + 5;
            _width = xCore.Settings.BackBufferWidth;

            // City uses many frames overlapping by 10; Desert uses five of each, overlapping far
            // more, and its sprites are scaled up when placed.
            if (_type == gxLandscapeType.City)
            {
                _numNearSprites = 16;
                _numFarSprites = 9;
                _nearOverlap = 10;
                _farOverlap = 10;
            }
            else
            {
                _numNearSprites = 5;
                _numFarSprites = 5;
                _nearOverlap = 150;
                _farOverlap = 300;
            }

            _poolNear = new Queue<xSprite>(_numNearSprites);
            _poolFar = new Queue<xSprite>(_numFarSprites);
            _activeNear = new List<xSprite>(_numNearSprites);
            _activeFar = new List<xSprite>(_numFarSprites);

            // near sprites
            xSprite p = null;
            string ssname = (_type == gxLandscapeType.City) ? "ss_city" : "ss_desert";
            int extraSprites = (_type == gxLandscapeType.City) ? 8 : 8;
            _nearSpritePrefix = (_type == gxLandscapeType.City) ? "city_" : "desert_";
            _farSpritePrefix = (_type == gxLandscapeType.City) ? "farcity_" : "desert_";
            _spritesheet = assets.GetSpritesheet(ssname);
            // Near sprites are laid out from one screen width left of the origin, far ones from 0.
            _v1.X = -_width;
             
            // Builds the frame count plus 8 sprites, each with a random frame numbered from 0 to
            // count-1, advancing the cursor by unscaled frame width minus overlap. A sprite stays
            // active while the advanced cursor is under three screen widths, otherwise it goes to
            // the pool as a spare for spawnNear.
            for (int i = 0; i < _numNearSprites + extraSprites; i++)
            {
                int r = _random.Next(_numNearSprites);
                p = xSprite.CreateFromSpritesheet(_nearSpritePrefix + r, _spritesheet);
                p.Layer = _layer;
                p.HorizontalAlignment = xHorizontalAlignment.Left;
                p.VerticalAlignment = xVerticalAlignment.Top;
                p.Layer = .5f - _layer;
                p.Position.X = _v1.X;
                p.Position.Y = _baseY;
                _layer += .000001f;
                _layer = (_layer > .45) ? 0 : _layer;

                if (_type == gxLandscapeType.Desert)
                    p.Scale = _nearSpriteScale;

                _v1.X += p.SourceRectangle.Width - _nearOverlap;

                if (_v1.X < 3 * _width)
                {
                    _activeNear.Add(p);
                }
                else
                {
                    _poolNear.Enqueue(p);
                }
            }

            // far sprites
            _v1.X = 0;

            for (int i = 0; i < _numFarSprites + 8; i++)
            {
                int r = _random.Next(_numFarSprites);
                p = xSprite.CreateFromSpritesheet(_farSpritePrefix + r, _spritesheet);
                p.Layer = .9f;
                p.HorizontalAlignment = xHorizontalAlignment.Left;
                p.VerticalAlignment = xVerticalAlignment.Top;
                p.Layer = 1 - _layer;
                // Far sprites are drawn with a grey tint.
                p.Color = new Color(180, 180, 180);
                p.Position.X = _v1.X;
                p.Position.Y = _baseY;

                if (_type == gxLandscapeType.Desert)
                    p.Scale = _farSpriteScale;

                _layer += .000001f;
                _layer = (_layer > .45) ? 0 : _layer;
                _v1.X += p.SourceRectangle.Width - _farOverlap;

                if (_v1.X < 3 * _width)
                {
                    _activeFar.Add(p);
                }
                else
                {
                    _poolFar.Enqueue(p);
                }
            }

            // A filler strip as wide as the screen and baseHeight tall, with its top at the back
            // buffer's height, on layer 0.
            _background = new xNullSprite();
            _background.HorizontalAlignment = xHorizontalAlignment.Left;
            _background.VerticalAlignment = xVerticalAlignment.Top;
            _background.Width = (int)_width;
            _background.Height = _baseHeight;
            _background.Color = new Color(255, 178, 50);
            _background.Layer = 0f;
            _background.Position = new Vector2(0, xCore.Settings.BackBufferHeight);
        }

        public void Update(float p)
        {
            // d is the previous position minus the new one, so a rising p moves sprites left.
            // _position starts at 0, so the first call moves them by the whole of p, scaled.
            float d = _position - p;
            float d_near = d * _nearSpeedScale;
            float d_far = d * _farSpeedScale;
            int count = _activeNear.Count;

            for (int i = 0; i < count; i++)
            {
                _active = _activeNear[i];
                _active.Position.X += d_near;

                // Once a sprite's X is further left than its scaled width, it is fully off the
                // left side. It returns to the pool and the list shrinks, and count and i step
                // back so the element that slid into slot i is still visited.
                if (_active.Position.X < -_active.SourceRectangle.Width * _active.Scale)
                {
                    _poolNear.Enqueue(_active);
                    _activeNear.Remove(_active);
                    count--;
                    i--;
                    // The replacement is appended past count, so it is not moved until the next
                    // call. The queue is never empty here, because this sprite was just enqueued.
                    spawnNear();
                }
            }

            count = _activeFar.Count;

            for (int i = 0; i < count; i++)
            {
                _active = _activeFar[i];
                _active.Position.X += d_far;

                if (_active.Position.X < -_active.SourceRectangle.Width * _active.Scale)
                {
                    _poolFar.Enqueue(_active);
                    _activeFar.Remove(_active);
                    count--;
                    i--;
                    spawnFar();
                }
            }

            _position = p;
        }

        /// <summary>
        /// Submission order is near sprites, background, then far sprites.
        /// </summary>
        public void Draw(SpriteBatch sb)
        {
            // draw near sprites 
            int count = _activeNear.Count;
            for (int i = 0; i < count; i++)
            {
                _activeNear[i].Draw(sb);
            }

            // draw background
            _background.Draw(sb);

            // draw far sprites
            count = _activeFar.Count;
            for (int i = 0; i < count; i++)
            {
                _activeFar[i].Draw(sb);
            }
        }

        /// <summary>
        /// Places a new random frame at the last active sprite's scaled right edge, minus the
        /// overlap, plus a gap of 5 to 9. With no active sprites it goes at the screen width
        /// instead. The source rectangle changes, so RefreshOrigin follows it.
        /// </summary>
        private void spawnNear()
        {
            int r = _random.Next(_numNearSprites);
            int pad = 5 + _random.Next(5);
            float x = _width;

            if (_activeNear.Count > 0)
            {
                xSprite last = _activeNear[_activeNear.Count - 1];
                x = last.Position.X + last.SourceRectangle.Width * last.Scale - _nearOverlap;
            }

            xSprite p = _poolNear.Dequeue();
            p.SourceRectangle = _spritesheet.SourceRects[_nearSpritePrefix + r];
            p.RefreshOrigin();
            p.Position.X = x + pad;
            p.Position.Y = _baseY;
            p.Layer = .5f - _layer;

            if (_type == gxLandscapeType.Desert)
                p.Scale = _nearSpriteScale;

            _layer += .000001f;
            _layer = (_layer > .45) ? 0 : _layer;
            _activeNear.Add(p);
        }

        /// <summary>
        /// Same as spawnNear, but with the far overlap and a fixed shift of 10 to the left instead
        /// of a random gap.
        /// </summary>
        private void spawnFar()
        {
            int r = _random.Next(_numFarSprites);
            float x = _width;

            if (_activeFar.Count > 0)
            {
                xSprite last = _activeFar[_activeFar.Count - 1];
                x = last.Position.X + last.SourceRectangle.Width * last.Scale - _farOverlap;
            }

            xSprite p = _poolFar.Dequeue();
            p.SourceRectangle = _spritesheet.SourceRects[_farSpritePrefix + r];
            p.RefreshOrigin();
            p.Position.X = x - 10;
            p.Position.Y = _baseY;
            p.Layer = 1 - _layer;

            if (_type == gxLandscapeType.Desert)
                p.Scale = _farSpriteScale;

            _layer += .000001f;
            _layer = (_layer > .45) ? 0 : _layer;
            _activeFar.Add(p);
        }
    }
}
