/*
 * Builds and runs the pause overlay for the "game" screen: a dimming shade, a "paused" title, a
 * random gameplay tip, and quit and resume buttons. Show pauses the game screen and starts a 0.35
 * second fade-in, and Hide starts the matching fade-out. Update turns the timer's progress into an
 * alpha value for every element. When the timer completes, the handler flips IsVisible, and after
 * a fade-out it also reactivates the game screen. The quit button switches to the "main" screen
 * without fading out first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Dragonfly;
using Dragonfly.Physics;

namespace RenviRen
{
    public class gxPauseWidget
    {
        #region properties

        private xSprite _titleSprite;
        private xBackShade _shade;
        private xTimer _animTimer;
        /// <summary>
        /// Direction of the current fade. Update reads it to decide whether alpha rises or falls.
        /// The completion handler reads it to decide whether to resume the game.
        /// </summary>
        private gxPauseAnimDirection _animDir;

        /// <summary>
        /// Becomes true only after the fade-in completes. It stays true through the whole fade-out
        /// and becomes false only when the fade-out completes.
        /// </summary>
        public bool IsVisible { get; private set; }

        #endregion
        #region creation
        /// <summary>
        /// The order matters: index 0 is quit and index 1 is resume. The constructor, Show and Hide
        /// all rely on these indices.
        /// </summary>
        private List<xSpriteTouchButton> _buttons = new List<xSpriteTouchButton>();
        private List<xTextSprite> _textSprites = new List<xTextSprite>();
        /// <summary>
        /// Show picks one of these at random each time the overlay opens. With 18 entries,
        /// Random.Next returns an index from 0 to 17.
        /// </summary>
        private string[] _hints = new string[]
        {
            "Use Nitro as much as you can, it recharges for free!",
            "You can upgrade your engine power in the customize shop",
            "Upgrade your nitro boost in the shop",
            "Start your 360 flip early on in a jump for a safe landing!",
            "Successful flips refill your gas tank!",
            "Show off your car with customizable decals from the customize shop!",
            "Multiply your cash when jumping by doing flips mid-air!",
            "Use nitro when climbing hills for an awesome launch!",
            "If you do not land safely on your wheels, you may lose health!",
            "Try getting amazing jumps to top the Global Highscores!",
            "Add more health hearts to any car by purchasing them in the customize shop!",
            "Be careful! The terrain gets steeper and steeper the farther you go!",
            "Every decal is unique, get them all for the best collection!",
            "Once you buy a rim pack, you can use them on any car!",
            "Like us on Facebook to motivate us to make more cars and more courses!",
            "Follow us on Twitter for all the latest news and updates!",
            "See where you stand on the Global Highscores!",
            "Check out our other amazing games! Pocket Golf and Blockbuster!",
        };

        public gxPauseWidget()
        {
            // The screen is looked up by name, so a screen registered as "game" must exist before
            // this widget is constructed.
            xScreen screen = xCore.Screens["game"];
            string spritesheetName = gxController.GetHUDSpriteName();
            _titleSprite = xSprite.CreateFromSpritesheet("misc_paused", spritesheetName, screen.LocalAssets);
            _titleSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _titleSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _titleSprite.Layer = 0.25f;
            _titleSprite.Color = Color.White;
            // Coordinates are written in a reference layout and converted by
            // TransformForResolution, so placement scales with the display.
            _titleSprite.Position = xEntity.TransformForResolution(new Vector2(400, 100));

            _shade = new xBackShade();
            _shade.Layer = 0.29f;
            _shade.BlendMode = xBlendMode.HighAlphaOnly;
            _shade.TintAmount = 0.85f;

            xSpritesheet ss = screen.SharedAssets.GetSpritesheet("ss_common");

            _buttons.Add(new xSpriteTouchButton("button_pause_quit", ss, screen));
            _buttons.Add(new xSpriteTouchButton("button_pause_resume", ss, screen));

            for (int i = 0; i < _buttons.Count; ++i)
            {
                _buttons[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _buttons[i].VerticalAlignment = xVerticalAlignment.Middle;
                // Quit sits left at x 250 and resume sits right at x 550, both on the same row at
                // y 420.
                _buttons[i].Position = xEntity.TransformForResolution(new Vector2 { X = (i == 0)? 250 : 550, Y = 420 });
                // Both buttons start disabled so they cannot be pressed while the overlay is
                // hidden. Show enables them.
                _buttons[i].Disable();
            }

            _buttons[0].Released += new EventHandler(onQuitButtonReleased);
            _buttons[1].Released += new EventHandler(onResumeButtonReleased);

            _textSprites.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            _textSprites.Add(new xTextSprite("mainfont_36", gxAssets.Common));

            for (int i = 0; i < _textSprites.Count; ++i)
            {
                _textSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _textSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _textSprites[i].Layer = 0.25f;
                _textSprites[i].Scale = 0.8f;
                _textSprites[i].Color = Color.White;
            }

            // The label is right-aligned at x 130 and the tip text is left-aligned at x 140, which
            // leaves a 10-unit gap between them on the same line.
            _textSprites[0].HorizontalAlignment = xHorizontalAlignment.Right;
            _textSprites[0].VerticalAlignment = xVerticalAlignment.Top;
            _textSprites[0].Color = Color.Orange;
            _textSprites[0].Text = "Tip:";
            _textSprites[0].Position = xEntity.TransformForResolution(new Vector2(130, 190));

            _textSprites[1].HorizontalAlignment = xHorizontalAlignment.Left;
            _textSprites[1].VerticalAlignment = xVerticalAlignment.Top;
            _textSprites[1].Color = new Color(200,200,200);
            // The tip wraps at 700 units, so the longer hints flow onto several lines below the
            // label.
            _textSprites[1].EnableTextWrapping(700);
            _textSprites[1].Position = xEntity.TransformForResolution(new Vector2(140, 190));

            // This single timer drives both the fade-in and the fade-out, and _animDir tells the
            // two apart.
            _animTimer = new xTimer(0.35f);
            _animTimer.ClearOnStop = false;
            _animTimer.Completed += new EventHandler(onAnimTimerCompleted);
        }

        #endregion
        #region usage
        public void Update()
        {
            // The timer advances before alpha is computed, so each frame uses the current
            // progress.
            _animTimer.Update();
            _shade.Update();

            if (_animTimer.IsActive)
            {
                // For example, progress 0.5 gives 255 × 0.5 = 127.5, which the byte cast truncates
                // to 127 in either direction. Entering counts up from transparent and exiting
                // counts down from opaque.
                byte a = (_animDir == gxPauseAnimDirection.Entering) ?
                    (byte)(255f * (_animTimer.Progress)) :
                    (byte)(255f * (1f - _animTimer.Progress));

                for (int i = 0; i < _buttons.Count; ++i)
                {
                    // Only the alpha channel changes, so the colours assigned in the constructor
                    // are kept.
                    _buttons[i].Sprite.Color.A = a;
                }
                for (int i = 0; i < _textSprites.Count; ++i)
                {
                    _textSprites[i].Color.A = a;
                }
                _titleSprite.Color.A = a;
            }
        }

        public void Draw(SpriteBatch sb)
        {
            // The shade is drawn first, so the title, tip text and buttons are submitted after it.
            _shade.Draw(sb);
            _titleSprite.Draw(sb);

            for (int i = 0; i < _textSprites.Count; ++i) _textSprites[i].Draw(sb);
            for (int i = 0; i < _buttons.Count; ++i) _buttons[i].Draw(sb);
        }

        private void onResumeButtonReleased(object sender, EventArgs e)
        {
            Hide();
        }

        private void onQuitButtonReleased(object sender, EventArgs e)
        {
            // The screen switches immediately: no fade-out runs and the game screen is not
            // reactivated here.
            xCore.Screens.Goto("main");
        }

        private void onAnimTimerCompleted(object sender, EventArgs e)
        {
            // Only the completion of a fade-out gives control back to the game. It restores the
            // ad, marks the screen Active and hides the overlay.
            if (_animDir == gxPauseAnimDirection.Exiting)
            {
                gxGameScreen gamescreen = xCore.Screens["game"] as gxGameScreen;
                gamescreen.RestoreAd();
                gamescreen.State = xScreenState.Active;
                IsVisible = false;
            }
            else
            {
                IsVisible = true;
            }
        }

        public void Show()
        {
            xScreen game = xCore.Screens["game"];
            // A game screen in the Inactive state is left alone, so calling Show has no effect
            // there.
            if (game.State != xScreenState.Inactive)
            {
                game.State = xScreenState.Paused;
                _animDir = gxPauseAnimDirection.Entering;
                _animTimer.Start();
                _shade.FadeIn();

                _buttons[0].Enable(Color.White);
                _buttons[1].Enable(Color.White);
                // A fresh Random is created on each call and chooses the hint placed in the tip
                // text sprite.
                Random random = new Random();
                int i = random.Next(_hints.Length);
                _textSprites[1].Text = _hints[i];

            }
        }

        public void Hide()
        {
            // This guard keeps a fade-out that is already running from being restarted. A running
            // fade-in, however, is switched to a fade-out.
            if (!(_animTimer.IsActive && _animDir == gxPauseAnimDirection.Exiting))
            {
                _animDir = gxPauseAnimDirection.Exiting;
                _animTimer.Start();
                _shade.FadeOut();

                // The buttons are disabled right away, so nothing can be pressed during the
                // fade-out.
                _buttons[0].Disable();
                _buttons[1].Disable();
            }
        }

        #endregion
        #region maintenance
        public void Dispose()
        {
            // Only the buttons are disposed here. The sprites, shade and timer are not touched.
            for (int i = 0; i < _buttons.Count; ++i) _buttons[i].Dispose();
        }
        #endregion
    }
}
