/*
 * Draws a vertical stack of nitro bottle icons on the HUD, reusing two sprites that are moved for
 * each bottle. Every bottle gets the empty outline. Bottles up to _activeBottle also get the full
 * sprite, which rises, spins and fades in as that bottle's Progress grows. Update advances only
 * bottle 0's Progress.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Dragonfly;

namespace RenviRen
{
	public class gxNitroWidget
	{
		public Vector2 Position;

		private gxNitroBottle[] _bottles;
		private int _maxNitroBottles = 0;
		private int _activeBottle = 0;
		private const float _bottleSpacing = 15.0f;
		private xSprite[] _nitroSprites = new xSprite[2];
		
		public gxNitroWidget(int maxBottles, xAssetManager assets)
		{
			string[] nitroSpriteNames = new string[]
			{
				"ui_hud_nitro_full",
				"ui_hud_nitro_empty"
			};

			for(int i = 0; i < 2; i++)
			{
				_nitroSprites[i] = xSprite.CreateFromSpritesheet(nitroSpriteNames[i], "ss_huds", assets);
				_nitroSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
				_nitroSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
				_nitroSprites[i].Layer = 0.4f;
				_nitroSprites[i].Scale = 0.55f;
				_nitroSprites[i].Color = new Color(0, 0, 0);
				_nitroSprites[i].Rotation = -xMath.PI / 2;
			}

			_bottles = new gxNitroBottle[maxBottles];
			for(int i = 0; i < maxBottles; i++)
			{
				_bottles[i] = new gxNitroBottle();
				_bottles[i].Rotation = -xMath.PI / 2;
			}

			_maxNitroBottles = maxBottles;
		}

		public void Update()
		{
			// Adds 0.01 per call, so 100 Update calls take bottle 0 from 0 to 1.
			_bottles[0].Progress += 0.01f;
		}

		public void Draw(SpriteBatch sb)
		{
			for(int i = 0; i < _maxNitroBottles; i++)
			{
				// _activeBottle starts at 0 and this class never changes it, so only bottle 0 gets
				// the full sprite.
				if(i <= _activeBottle)
				{
					_nitroSprites[0].Position.X = Position.X;
					// Bottles stack 15 px apart upward, and the full sprite rises 50 px times
					// Progress; at progress 0.5 bottle 0's sprite is 25 px up and turned a further
					// π.
					_nitroSprites[0].Position.Y = Position.Y - _bottleSpacing * i - 50 * _bottles[i].Progress;
					_nitroSprites[0].Rotation = _bottles[i].Rotation - 2 * xMath.PI * _bottles[i].Progress;
					// Multiplying by Progress scales alpha too, so the full sprite is invisible at
					// 0 and opaque at 1.
					_nitroSprites[0].Color = new Color(0, 0, 0) * _bottles[i].Progress;
					_nitroSprites[0].Draw(sb);
				}

				_nitroSprites[1].Position.X = Position.X;
				_nitroSprites[1].Position.Y = Position.Y - _bottleSpacing * i;
				_nitroSprites[1].Draw(sb);
			}
		}
		
		public void UseNitro(float amount)
		{
		
		}
		
		private class gxNitroBottle
		{
			public float Rotation;
			public float Progress;
			public int State;
			public float FillAmount = 1;
		}
	}
}
