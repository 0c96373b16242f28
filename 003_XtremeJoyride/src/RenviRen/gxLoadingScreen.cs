/*
 * Interstitial screen shown before gameplay, with control hints and an animated "loading..."
 * label. The label's Entered event loads the "game" screen, and its Exited event turns the label
 * into "tap to start" and sets _isLoadingComplete. After that, a full-screen touch button moves to
 * "game". Back goes to the garage and unloads the game screen. PreviewActivate resets the label
 * and the flag on every visit, and Activate starts the animation.
 */
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RenviRen
{
    public class gxLoadingScreen : xScreen
    {
        private xTextList _hints;
        private xAnimatedTextSprite _loadingSprite;
        private xTouchButton _button;
        /// <summary>
        /// Guards against loading the game twice and ignores taps until the label has switched to
        /// "tap to start".
        /// </summary>
        private bool _isLoadingComplete;

        public gxLoadingScreen()
            : base("loading")
        {
            _assetManifest.Add("ss_common", "SSXML", xAssetType.Spritesheet);
        }

        public override void Update()
        {
            _loadingSprite.Update();
        }

        public override void Draw(SpriteBatch sb)
        {
            sb.Begin(SpriteSortMode.FrontToBack, BlendState.NonPremultiplied, null, null, null, null, xCore.Resolution.ScaleMatrix);

            _hints.Draw(sb);
            _loadingSprite.Draw(sb);

            sb.End();
        }

        public override void HandleInput()
        {
            if (xCore.Input.IsButtonTriggered(Buttons.Back))
            {
                xCore.Screens.Goto("garage");
                // Unloads whatever the game screen loaded while this screen was showing, so the
                // next visit loads it from scratch.
                xCore.Screens["game"].Unload();

                if (!xCore.Settings.IsMuted)
                {
                    gxSoundManager.Instance.PlayButton();
                }
            }
        }

        private void onBackButtonTriggered(object sender, System.EventArgs e)
        {
            xCore.Screens["game"].Unload();
            xCore.Screens.Goto("garage");
        }

        private void onButtonReleased(object sender, System.EventArgs e)
        {
            // Taps made while the label still reads "loading..." are ignored.
            if (_isLoadingComplete)
            {
                xCore.Screens.Goto("game");
            }
        }

        public override void Load()
        {
            _assetManifest.Load(_sharedAssetManager);

            int width = xCore.Settings.BackBufferWidth;
            int height = xCore.Settings.BackBufferHeight;

            _button = new xTouchButton(this);
            // The hit rectangle covers the whole back buffer, so a tap anywhere counts.
            _button.SetHitRect(0, 0, width, height);
            _button.Released += onButtonReleased;

            _hints = new xTextList("mainfont_48", gxAssets.Common, 5);
            _hints.HorizontalAlignment = xHorizontalAlignment.Left;
            _hints.VerticalAlignment = xVerticalAlignment.Middle;
            // Consecutive hint lines are placed 70 units apart vertically.
            _hints.Spacing = new Vector2(0, 70);
            _hints.Color = new Color(200, 200, 200);
            _hints.Layer = 0.7f;
            _hints.Scale = 0.7f;
            _hints.Position = xEntity.TransformForResolution(new Vector2(20, 60));

            _hints[0].Scale = 1;
            _hints[0].Color = Color.White;
            // Index 0 is the heading. It is full size, white and raised 25 units above its slot.
            _hints[0].Position.Y -= 25;

            _hints[0].Text = "how to play";
            _hints[2].Text = "2. tap the screen for a nitro burst";
            _hints[3].Text = "3. do flips in the air to restore gas";
            _hints[4].Text = "4. do jumps and flips to earn cash";

            // The first hint is chosen from the control mode in effect when Load runs.
            if (gxLevelManager.Control == gxControlType.Tilt)
            {
                _hints[1].Text = "1. tilt the phone to rotate the vehicle";
            }
            else
            {
                _hints[1].Text = "1. touch the arrow buttons to rotate";
            }

            _loadingSprite = new xAnimatedTextSprite("mainfont_48", gxAssets.Common, xBezier2D.EaseIn, 0.5f);
            _loadingSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _loadingSprite.VerticalAlignment = xVerticalAlignment.Bottom;
            _loadingSprite.Layer = 0.8f;
            _loadingSprite.Color = Color.Orange;
            _loadingSprite.Text = "loading...";
            _loadingSprite.IsAutoReverseEnabled = true;
            _loadingSprite.ReverseDelay = 1.0f;
            _loadingSprite.StartPosition = xEntity.TransformForResolution(new Vector2(400, 570));
            _loadingSprite.EndPosition = xEntity.TransformForResolution(new Vector2(400, 470));

            // The game screen is loaded from the label's Entered event, once the label is showing.
            // The flag prevents loading it again after the label has switched.
            _loadingSprite.Entered += (object o, System.EventArgs e) =>
            {
                if (!_isLoadingComplete)
                {
                    xCore.Screens["game"].Load();
                }
            };

            // Restarts the label as "tap to start" from the same start and end positions.
            // Auto-reverse is turned off, so this second animation does not exit back out. The
            // flag is set last, so later Exited events change nothing.
            _loadingSprite.Exited += (object o, System.EventArgs e) =>
            {
                if (!_isLoadingComplete)
                {
                    _loadingSprite.Text = "tap to start";
                    _loadingSprite.IsAutoReverseEnabled = false;
                    _loadingSprite.Position = xEntity.TransformForResolution(new Vector2(400, 570));
                    _loadingSprite.StartPosition = xEntity.TransformForResolution(new Vector2(400, 570));
                    _loadingSprite.EndPosition = xEntity.TransformForResolution(new Vector2(400, 470));
                    _loadingSprite.BeginAnimation();

                    _isLoadingComplete = true;
                }
            };
        }

        public override void Unload()
        {
            base.Unload();
        }

        public override void PreviewActivate()
        {
            gxBackgroundScreen background = xCore.Screens.BackgroundScreen as gxBackgroundScreen;
            background.Shade.FadeIn();

            // Resetting the flag and label on every visit makes the Entered handler load the game
            // again after an earlier run or a Back.
            _isLoadingComplete = false;
            _loadingSprite.Text = "loading...";
            _loadingSprite.IsAutoReverseEnabled = true;
            _loadingSprite.Position = xEntity.TransformForResolution(new Vector2(400, 570));
            _loadingSprite.StartPosition = xEntity.TransformForResolution(new Vector2(400, 570));
            _loadingSprite.EndPosition = xEntity.TransformForResolution(new Vector2(400, 470));

            base.PreviewActivate();
        }

        public override void Activate()
        {
            _loadingSprite.BeginAnimation();
            base.Activate();
        }

        /// <summary>
        /// Navigates to this screen by its registered name, "loading".
        /// </summary>
        public static void Show()
        {
            xCore.Screens.Goto("loading");
        }
    }
}
