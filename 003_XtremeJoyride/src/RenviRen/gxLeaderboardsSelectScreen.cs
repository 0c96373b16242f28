/*
 * Menu that lists the leaderboards as text buttons, each with a caption below it. Triggering a
 * button writes the chosen type into gxLeaderboardsScreen.Type and goes to "leaderboards", which
 * reads that field when it previews activation. Both the hardware Back button and the on-screen
 * back button return to "main". PreviewActivate fades in the background shade, and the leaderboard
 * screen fades it out again.
 */
using System.Collections.Generic;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace RenviRen
{
    public class gxLeaderboardsSelectScreen : xScreen
    {
        public gxLeaderboardsSelectScreen()
            : base("leaderboardsselect")
        {
            _assetManifest.Add("ss_common", "SSXML", xAssetType.Spritesheet);
        }

        public override void Update()
        {
        }

        public override void Draw(SpriteBatch sb)
        {
            // With FrontToBack sorting, the Layer values decide overlap; the captions use layer
            // 0.9.
            sb.Begin(SpriteSortMode.FrontToBack, BlendState.NonPremultiplied, null, null, null, null, xCore.Resolution.ScaleMatrix);

            for (int i = 0; i < _textSprites.Count; i++)
            {
                _textSprites[i].Draw(sb);
            }

            for (int i = 0; i < _buttons.Count; i++)
			{
                _buttons[i].Draw(sb);
			}

            sb.End();
        }

        public override void HandleInput()
        {
            if (xCore.Input.IsButtonTriggered(Buttons.Back))
            {
                xCore.Screens.Goto("main");
                // The click sound plays only for the hardware Back button and only when the game
                // is not muted.
                if (!xCore.Settings.IsMuted)
                {
                    gxSoundManager.Instance.PlayButton();
                }
            }
        }

        protected override void onBackButtonReleased(object sender, System.EventArgs e)
        {
            xCore.Screens.Goto("main");
        }

        private void onDistanceButtonTriggered(object sender, System.EventArgs e)
        {
            // Type must be set before Goto, because the leaderboard screen reads it during
            // activation to choose the cache entry or the request.
            gxLeaderboardsScreen.Type = gxLeaderboardsType.Distance_Single;
            xCore.Screens.Goto("leaderboards");
        }

        private void onOverallDistanceButtonTriggered(object sender, System.EventArgs e)
        {
            gxLeaderboardsScreen.Type = gxLeaderboardsType.Distance_Overall;
            xCore.Screens.Goto("leaderboards");
        }

        private void onCashButtonTriggered(object sender, System.EventArgs e)
        {
            gxLeaderboardsScreen.Type = gxLeaderboardsType.Cash_Single;
            xCore.Screens.Goto("leaderboards");
        }

        private void onOverallCashButtonTriggered(object sender, System.EventArgs e)
        {
            gxLeaderboardsScreen.Type = gxLeaderboardsType.Cash_Overall;
            xCore.Screens.Goto("leaderboards");
        }

        private void onJumpButtonTriggered(object sender, System.EventArgs e)
        {
            gxLeaderboardsScreen.Type = gxLeaderboardsType.LongestJump;
            xCore.Screens.Goto("leaderboards");
        }
        public override void Load()
        {
            _assetManifest.Load(_sharedAssetManager);

            int width = xCore.Settings.BackBufferWidth;

            // Each button gets a caption sprite at the same index inside the loop below.
            _buttons.Add(new xTextTouchButton("mainfont_36", gxAssets.Common, this));
            _buttons.Add(new xTextTouchButton("mainfont_36", gxAssets.Common, this));
            _buttons.Add(new xTextTouchButton("mainfont_36", gxAssets.Common, this));
            _buttons.Add(new xTextTouchButton("mainfont_36", gxAssets.Common, this));
            _buttons.Add(new xTextTouchButton("mainfont_36", gxAssets.Common, this));
            _buttons.Add(new xTextTouchButton("mainfont_36", gxAssets.Common, this));
            _buttons.Add(new xTextTouchButton("mainfont_36", gxAssets.Common, this));

            for (int i = 0; i < _buttons.Count; i++)
            {
                _buttons[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _buttons[i].VerticalAlignment = xVerticalAlignment.Middle;
                _buttons[i].Enable(Color.White);
                // Buttons are centred horizontally and stacked 110 units apart starting at y=60.
                // For example, i=2 sits at y=280 and its caption 30 units lower at y=310.
                _buttons[i].Position = new Vector2(width * 0.5f, 60 + (i*110));

                // The caption is added inside the loop, so _textSprites[i] pairs with _buttons[i].
                // This holds only because Unload empties the list before the next Load.
                _textSprites.Add(new xTextSprite("mainfont_24", gxAssets.Common));
                _textSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _textSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _textSprites[i].Color = Color.Yellow;
                _textSprites[i].Layer = 0.9f;
                _textSprites[i].Scale = 0.8f;
                _textSprites[i].Position.X = _buttons[i].Position.X;
                _textSprites[i].Position.Y = _buttons[i].Position.Y + 30;
            }

            _buttons[0].Text = "Single-Run Distance";
            _buttons[1].Text = "Total Distance";
            _buttons[2].Text = "Most Cash";
            _buttons[3].Text = "Longest Jump";

            _textSprites[0].Text = "The greatest distance travelled in a single run";
            _textSprites[1].Text = "The greatest total distance travelled of all time";
            _textSprites[2].Text = "The greatest amount of cash earned in a single run";
            _textSprites[3].Text = "The greatest distance travelled in a single jump";

            // The handlers are attached to the new button instances created by this Load. Unload
            // drops the old buttons, so handlers are not attached twice to the same button.
            _buttons[0].Triggered += onDistanceButtonTriggered;
            _buttons[1].Triggered += onOverallDistanceButtonTriggered;
            _buttons[2].Triggered += onCashButtonTriggered;
            _buttons[3].Triggered += onJumpButtonTriggered;
        }

        public override void Unload()
        {
            base.Unload();

            _buttons.Clear();
            _textSprites.Clear();
        }

        private List<xTextSprite> _textSprites = new List<xTextSprite>();
        private List<xTextTouchButton> _buttons = new List<xTextTouchButton>();

        public override void PreviewActivate()
        {
            gxBackgroundScreen background = xCore.Screens.BackgroundScreen as gxBackgroundScreen;
            // Dims the background behind the menu.
            background.Shade.FadeIn();

            base.PreviewActivate();
        }
    }
}
