/*
 * Builds and runs the game-over overlay: a backdrop shade, a title sprite, a reason line, four
 * coloured label/value rows, two touch buttons and "best" badges. The constructor lays everything
 * out with placeholder text and disabled buttons. TriggerAnimation then fills the values from the
 * shared metrics and the profile, adds badges, picks the reason text, starts the fade timer and
 * the shade fade-in, and enables the buttons. Update must be called every frame: it drives the
 * timer and the shade, pulses the replay button, and copies the timer's progress into every
 * element's alpha. Either button's handler changes screen and clears IsVisible.
 */
using System.Collections.Generic;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Dragonfly;

namespace RenviRen
{
	public class gxGameoverWidget
	{
		/// <summary>
		/// Set true by TriggerAnimation and false by either button handler; neither Update nor Draw
		/// reads it, so callers decide whether to draw.
		/// </summary>
		public bool IsVisible { get; private set; }

		/// <summary>
		/// Holds one entry; index 0 is the reason line that TriggerAnimation rewrites.
		/// </summary>
		private List<xTextSprite> _textSprites = new List<xTextSprite>();
		/// <summary>
		/// Parallel to _dataSprites: label i and value i form one row, and every loop indexes both
		/// by _labelSprites.Count, so the two lists must stay the same length (four after the
		/// constructor).
		/// </summary>
		private List<xTextSprite> _labelSprites = new List<xTextSprite>();
		private List<xTextSprite> _dataSprites = new List<xTextSprite>();
		private List<xSpriteTouchButton> _buttons = new List<xSpriteTouchButton>();
		/// <summary>
		/// Filled by TriggerAnimation with one badge per new personal best; their alpha fades with
		/// everything else.
		/// </summary>
		private List<xSprite> _sprites = new List<xSprite>();

		private xSprite _gameoverSprite;
		private xBackShade _shade;
		private xTimer _animTimer;
		/// <summary>
		/// Read only in TriggerAnimation, so the values shown are whatever the metrics hold at that
		/// moment.
		/// </summary>
		private gxGameMetrics _metrics;

		public gxGameoverWidget(gxGameMetrics metrics)
		{
			xScreen screen = xCore.Screens["game"];
			
			int width = xCore.Settings.BackBufferWidth;
			int height = xCore.Settings.BackBufferHeight;
			string hudSpritesheetName = gxController.GetHUDSpriteName();

			_gameoverSprite = xSprite.CreateFromSpritesheet("misc_gameover", hudSpritesheetName, screen.LocalAssets);
			_gameoverSprite.HorizontalAlignment = xHorizontalAlignment.Center;
			_gameoverSprite.VerticalAlignment = xVerticalAlignment.Middle;
			_gameoverSprite.Layer = 0.25f;
			_gameoverSprite.Color = new Color(255, 255, 255);
			// Centred horizontally, 70 px from the top of the back buffer.
			_gameoverSprite.Position = new Vector2(width * 0.5f, 70);

			_shade = new xBackShade();
			_shade.Layer = 0.29f;
			_shade.BlendMode = xBlendMode.HighAlphaOnly;
			_shade.TintAmount = 0.85f;
			
			// The first element is the reason text.
			_textSprites.Add(new xTextSprite("mainfont_24", gxAssets.Common));

			for(int i = 0; i < _textSprites.Count; i++)
			{
				_textSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
				_textSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
				_textSprites[i].Layer = 0.25f;
				_textSprites[i].Scale = 1f;
				_textSprites[i].Color = new Color(255, 255, 255);
			}

			// Must come after the loop above, which resets every text sprite to white.
			_textSprites[0].Color = Color.Red;
			_textSprites[0].Position = new Vector2(width * 0.5f, 150);
			
			_labelSprites.Add(new xTextSprite("mainfont_36", gxAssets.Common));
			_labelSprites.Add(new xTextSprite("mainfont_36", gxAssets.Common));
			_labelSprites.Add(new xTextSprite("mainfont_36", gxAssets.Common));
			
			_dataSprites.Add(new xTextSprite("mainfont_36", gxAssets.Common));
			_dataSprites.Add(new xTextSprite("mainfont_36", gxAssets.Common));
			_dataSprites.Add(new xTextSprite("mainfont_36", gxAssets.Common));

			float topY = 210;
			float deltaY = 60;

			topY = 190;
			deltaY = 50;
			_labelSprites.Add(new xTextSprite("mainfont_36", gxAssets.Common));
			_dataSprites.Add(new xTextSprite("mainfont_36", gxAssets.Common));

			for(int i = 0; i < _labelSprites.Count; i++)
			{
				_labelSprites[i].HorizontalAlignment = xHorizontalAlignment.Right;
				_labelSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
				_labelSprites[i].Layer = 0.25f;
				_labelSprites[i].Scale = 1f;
				_labelSprites[i].Color = new Color(255, 255, 255);

				_dataSprites[i].HorizontalAlignment = xHorizontalAlignment.Left;
				_dataSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
				_dataSprites[i].Layer = 0.25f;
				_dataSprites[i].Scale = 1f;
				_dataSprites[i].Color = new Color(255, 255, 255);

				// Labels are right-aligned ending 30 px left of centre and values left-aligned
				// from 20 px left of centre, leaving a 10 px gap; with an 800 px buffer that is x
				// 370 and 380, and rows sit at y 190, 240, 290 and 340.
				_labelSprites[i].Position = new Vector2(width * 0.5f - 30, topY + i * deltaY);
				_dataSprites[i].Position = new Vector2(width * 0.5f - 20, topY + i * deltaY);
			}

			// Row colours are set after the loop because the loop resets them to white; each value
			// copies its label's colour.
			_labelSprites[0].Color = Color.Yellow;
			_labelSprites[1].Color = Color.LawnGreen;
			_labelSprites[2].Color = Color.OrangeRed;
			
			_dataSprites[0].Color = _labelSprites[0].Color;
			_dataSprites[1].Color = _labelSprites[1].Color;
			_dataSprites[2].Color = _labelSprites[2].Color;
			
			_labelSprites[0].Text = "Distance:";
			_labelSprites[1].Text = "Cash Earned:";
			_labelSprites[2].Text = "Flips:";
			
			// TriggerAnimation overwrites all value texts before the overlay is shown.
			_dataSprites[0].Text = "9,999,999m";
			_dataSprites[1].Text = "$1,000,000";
			_dataSprites[2].Text = "1,000";

			// Swaps the screen slots of rows 2 and 3, so flips is drawn at y 340 and total cash at
			// y 290, while index 2 still means flips and index 3 total cash everywhere else.
			Vector2 flipsLabelPosition = _labelSprites[2].Position;
			Vector2 flipsDataPosition = _dataSprites[2].Position;
			_labelSprites[2].Position = _labelSprites[3].Position;
			_dataSprites[2].Position = _dataSprites[3].Position;
			_labelSprites[3].Position = flipsLabelPosition;
			_dataSprites[3].Position = flipsDataPosition;

			// Row 3 is coloured here because the colour block above covers only rows 0 to 2.
			_labelSprites[3].Color = Color.Gold;
			_dataSprites[3].Color = _labelSprites[3].Color;
			
			_labelSprites[3].Text = "Total Cash:";
			_dataSprites[3].Text = "$1,000,000";

			xSpritesheet ss = screen.SharedAssets.GetSpritesheet("ss_common");
			_buttons.Add(new xSpriteTouchButton("button_go_highscores", ss, screen));
			_buttons.Add(new xSpriteTouchButton("button_go_replay", ss, screen));
			
			for(int i = 0; i < _buttons.Count; i++)
			{
				_buttons[i].HorizontalAlignment = xHorizontalAlignment.Center;
				_buttons[i].VerticalAlignment = xVerticalAlignment.Middle;
				// Highscores sits at design x 220 and replay at 580, both at y 420, mapped through
				// TransformForResolution; both stay disabled until TriggerAnimation.
				_buttons[i].Position = xEntity.TransformForResolution(new Vector2() { X = (i != 0) ? 580 : 220, Y = 420 });
				_buttons[i].Disable();
			}
			
			_buttons[0].Triggered += onHighscoresButtonTriggered;
			_buttons[1].Triggered += onReplayButtonTriggered;
			
			_animTimer = new xTimer(1);
			_animTimer.ClearOnStop = false;
			_animTimer.Completed += onAnimTimerCompleted;
			
			_metrics = metrics;
		}
		
		public void Update()
		{
			_animTimer.Update();
			_shade.Update();

			// Runs every frame whether or not the fade is active, so the scale swings between 1.0
			// and 1.1 at a rate set by the factor of 2 on TotalGameTime.
			_buttons[1].Sprite.Scale = 1.05f + 0.05f * (float)Math.Sin(xCore.TotalGameTime * 2);

			if(_animTimer.IsActive)
			{
				// The cast truncates, so progress 0.5 gives 127 rather than 128; alpha changes
				// only while the timer is active.
				byte alpha = (byte)(255 * _animTimer.Progress);
				
				for(int i = 0; i < _labelSprites.Count; i++)
				{
					_labelSprites[i].Color.A = alpha;
					_dataSprites[i].Color.A = alpha;
				}
				
				for(int i = 0; i < _buttons.Count; i++)
				{
					_buttons[i].Sprite.Color.A = alpha;
				}

				for(int i = 0; i < _sprites.Count; i++)
				{
					_sprites[i].Color.A = alpha;
				}

				for(int i = 0; i < _textSprites.Count; i++)
				{
					_textSprites[i].Color.A = alpha;
				}
				
				_gameoverSprite.Color.A = alpha;
			}
		}
		
		public void Draw(SpriteBatch sb)
		{
			// Draw order is shade, title, rows, buttons, badges, then the reason text.
			_shade.Draw(sb);
			_gameoverSprite.Draw(sb);

			for(int i = 0; i < _labelSprites.Count; i++)
			{
				_labelSprites[i].Draw(sb);
				_dataSprites[i].Draw(sb);
			}

			for(int i = 0; i < _buttons.Count; i++)
			{
				_buttons[i].Draw(sb);
			}

			for(int i = 0; i < _sprites.Count; i++)
			{
				_sprites[i].Draw(sb);
			}

			for(int i = 0; i < _textSprites.Count; i++)
			{
				_textSprites[i].Draw(sb);
			}
		}
		
		protected void onAnimTimerCompleted(object sender, EventArgs e)
		{
		}
		
		private void onReplayButtonTriggered(object sender, EventArgs e)
		{
			(xCore.Screens["game"] as gxGameScreen).DoReplay();
			IsVisible = false;
		}
		
		private void onHighscoresButtonTriggered(object sender, EventArgs e)
		{
			// Switches to the leaderboards screen and hides the overlay.
			xCore.Screens.Goto("leaderboards");
			IsVisible = false;
		}

		public void TriggerAnimation(gxGameoverReason reason, int totalMultipliedCash)
		{
			int index = 0;

			xScreen gameScreen = xCore.Screens["game"];

			IsVisible = true;
			
			// The "#,###" pattern prints no digits for zero (0 would give just "m"), hence the
			// explicit "0m"; 12345 gives "12,345m" in a culture that groups with commas.
			_dataSprites[0].Text = (_metrics.Distance != 0) ? _metrics.Distance.ToString("#,###m", xCore.Culture) : "0m";
			_dataSprites[1].Text = (_metrics.TotalCash != 0) ? _metrics.TotalCash.ToString("$#,###", xCore.Culture) : "$0";
			// Unlike the other rows, this uses the current culture, not xCore.Culture.
			_dataSprites[2].Text = (_metrics.Flips != 0) ? _metrics.Flips.ToString("#,###") : "0";
			// The multiplier is appended as text after the base cash, for example "$1,200 x "
			// followed by the multiplier.
			_dataSprites[1].Text += " x " + gxProfile.Instance.GetCashMultiplier();

			_dataSprites[3].Text = (totalMultipliedCash != 0) ? totalMultipliedCash.ToString("$#,###", xCore.Culture) : "$0";
			
			// The longest string of these three, set the pos for the awards thingys.
			float distanceWidth = _dataSprites[0].Dimensions.X + 30;
			float cashWidth = _dataSprites[1].Dimensions.X + 30;
			float flipsWidth = _dataSprites[2].Dimensions.X + 30;

			// All badges share one x offset from the widest of the first three values plus 30 px,
			// so they line up in a column; widths 120, 180 and 60 give 210.
			int maxWidth = (int)Math.Max(distanceWidth, cashWidth);
			maxWidth = (int)Math.Max(maxWidth, flipsWidth);

			if(gxProfile.Instance.IsBestDistance(_metrics))
			{
				// index is taken before Add so it points at the sprite just added.
				index = _sprites.Count;
				_sprites.Add(xSprite.CreateFromSpritesheet("button_go_best", "ss_common", gameScreen.SharedAssets));
				_sprites[index].Position = _dataSprites[0].Position + new Vector2(maxWidth, 0);
			}

			if(gxProfile.Instance.IsBestCash(_metrics))
			{
				index = _sprites.Count;
				_sprites.Add(xSprite.CreateFromSpritesheet("button_go_best", "ss_common", gameScreen.SharedAssets));	
				_sprites[index].Position = _dataSprites[1].Position + new Vector2(maxWidth, 0);
			}

			if(gxProfile.Instance.IsBestFlips(_metrics))
			{
				index = _sprites.Count;
				_sprites.Add(xSprite.CreateFromSpritesheet("button_go_best", "ss_common", gameScreen.SharedAssets));	
				// The flips badge is raised 5 px relative to the other two.
				_sprites[index].Position = _dataSprites[2].Position + new Vector2(maxWidth, -5);
			}

			for(int i = 0; i < _sprites.Count; i++)
			{
				_sprites[i].HorizontalAlignment = xHorizontalAlignment.Left;
				_sprites[i].VerticalAlignment = xVerticalAlignment.Middle;
				_sprites[i].Layer = 0.1f;
			}
			
			// Flipped and Other fall back to the vehicle's remaining fuel to choose the message; a
			// reason not listed keeps the previous text.
			switch(reason)
			{
				case(gxGameoverReason.Destroyed):
					_textSprites[0].Text = "Your vehicle was destroyed!";
					break;
				case(gxGameoverReason.OutofGas):
					_textSprites[0].Text = "You ran out of gas";
					break;
				case(gxGameoverReason.Flipped):
				case(gxGameoverReason.Other):
					_textSprites[0].Text = (gxLevelManager.Instance.Vehicle.RegularFuel <= 0) ? "You ran out of gas" : "Your vehicle stopped moving...";
					break;
			}

			// Starts the fade, fades in the shade, and only now lets the buttons respond.
			_animTimer.Start();
			
			_shade.FadeIn();

			_buttons[0].Enable();
			_buttons[1].Enable();
		}

		/// <summary>
		/// Disposes only the buttons; the sprites are not disposed here.
		/// </summary>
		public void Dispose()
		{
			for(int i = 0; i < _buttons.Count; i++)
			{
				_buttons[i].Dispose();
			}
		}
	}
}
