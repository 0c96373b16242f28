/*
 * Draws an animated sun: one ray sprite is rotated and drawn 27 times at even angles around the
 * sun sprite. Update turns the whole fan by an angle that grows with elapsed time, and Draw
 * renders the rays before the sun itself.
 */
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace RenviRen {
	public class gxSunWheel {
		private xSprite _sunSprite, _raySprite;
		/// <summary>
		/// _rayAngle is the running rotation of the first ray, and _raySpacing is the fixed gap
		/// between neighboring rays, 2π/27 radians.
		/// </summary>
		private float _rayAngle, _raySpacing;

		private const int _numSunrays = 27;
		private const float _raySpeed = 0.00025f;

		public Vector2 Position {
			set {
				_raySprite.Position = value;
				_sunSprite.Position = value;
			}
		}


		public gxSunWheel(xAssetManager assets) {
			var pos = new Microsoft.Xna.Framework.Vector2(400f, 480f);

			// Sun sprite
			_sunSprite = xSprite.CreateFromSpritesheet("ui_sun", "ss_background", assets);
			_sunSprite.HorizontalAlignment = xHorizontalAlignment.Center;
			_sunSprite.VerticalAlignment = xVerticalAlignment.Middle;
			_sunSprite.Layer = 0.97f;
			_sunSprite.Scale = 1f;
			_sunSprite.Color = Microsoft.Xna.Framework.Color.White;
			_sunSprite.Position = pos;

			// SunRay sprite
			_raySprite = xSprite.CreateFromSpritesheet("ui_sunray", "ss_background", assets);
			// Left alignment anchors the ray at its inner end, so each rotated copy points outward
			// from the shared center.
			_raySprite.HorizontalAlignment = xHorizontalAlignment.Left;
			_raySprite.VerticalAlignment = xVerticalAlignment.Middle;
			_raySprite.Layer = 0.98f;
			_raySprite.Scale = 1f;
			_raySprite.Color = Microsoft.Xna.Framework.Color.White;
			_raySprite.Position = pos;

			_raySpacing = (float)Math.PI * 2f / _numSunrays;
		}

		public void Update() {
			// The angle grows by 0.05 radians per unit of xCore.ElapsedGameTime, so the turning
			// speed follows elapsed time rather than frame count.
			_rayAngle += _raySpeed * xCore.ElapsedGameTime / 0.005f;
		}

		public void Draw(SpriteBatch sb) {
			for (int i = 0; i < _numSunrays; i++) {
				_raySprite.Rotation = _rayAngle + _raySpacing * i;
				_raySprite.Draw(sb);
			}
			_sunSprite.Draw(sb);
		}
	}
}
