/*
 * Screen shown when a save has been lost. It draws a title, a message and a third sprite kept
 * transparent, plus a gift button. Releasing the gift button starts a short timer if none is
 * running, and when the timer completes it issues a free gift through gxProfile. Update drives the
 * timer, and the hardware Back button goes to the settings screen.
 */
using System.Collections.Generic;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace RenviRen
{
    public class gxLostSaveScreen : xScreen
    {
        private xSpriteTouchButton _giftButton;
        private xTimer _timer;

        private List<xSprite> _sprites = new List<xSprite>();

        public gxLostSaveScreen()
            : base("lostsave")
        {
            _assetManifest.Add("ss_other", "SSXML", xAssetType.Spritesheet);

            // The timer and its Completed handler are set up once in the constructor, so Load and
            // Unload do not add further subscriptions.
            _timer = new xTimer(1);
            _timer.Completed += onGiftDelayTimerCompleted;
        }

        public override void Update()
        {
            _timer.Update();
        }

        public override void Draw(SpriteBatch sb)
        {
            // Begin is called with no scale matrix, so the fixed positions set in Load are used as
            // raw back-buffer coordinates.
            sb.Begin();

            for (int i = 0, l = _sprites.Count; i < l; i++)
            {
                _sprites[i].Draw(sb);
            }

            _giftButton.Draw(sb);

            sb.End();
        }

        public override void HandleInput()
        {
            if (xCore.Input.IsButtonTriggered(Buttons.Back))
            {
                xCore.Screens.Goto("settings");
            }
        }

        private void onGiftButtonReleased(object sender, System.EventArgs e)
        {
            // While the delay is running, further releases are ignored, so rapid taps cannot issue
            // extra gifts.
            if (!_timer.IsActive)
            {
                _timer.Start(0.1f);
            }
        }

        private void onGiftDelayTimerCompleted(object sender, System.EventArgs e)
        {
            gxProfile.Instance.IssueFreeGift();
        }

        public override void Load()
        {
            _assetManifest.Load(_sharedAssetManager);

            _sprites.Add(xSprite.CreateFromSpritesheet("misc_lost_title", "ss_other", _sharedAssetManager));
            _sprites[0].HorizontalAlignment = xHorizontalAlignment.Center;
            _sprites[0].VerticalAlignment = xVerticalAlignment.Middle;
            _sprites[0].Layer = 0.9f;
            _sprites[0].Position = new Vector2(400, 40);

            _sprites.Add(xSprite.CreateFromSpritesheet("misc_lost_msg", "ss_other", _sharedAssetManager));
            _sprites[1].HorizontalAlignment = xHorizontalAlignment.Center;
            _sprites[1].VerticalAlignment = xVerticalAlignment.Bottom;
            _sprites[1].Layer = 0.9f;
            _sprites[1].Position = new Vector2(400, 100);

            _sprites.Add(xSprite.CreateFromSpritesheet("misc_loading", "ss_other", _sharedAssetManager));
            _sprites[2].HorizontalAlignment = xHorizontalAlignment.Center;
            _sprites[2].VerticalAlignment = xVerticalAlignment.Bottom;
            _sprites[2].Layer = 0.9f;
            _sprites[2].Position = new Vector2(400, 240);

            var spritesheet = _sharedAssetManager.GetSpritesheet("ss_other");

            _giftButton = new xSpriteTouchButton("button_gift", spritesheet, this);
            _giftButton.HorizontalAlignment = xHorizontalAlignment.Center;
            _giftButton.VerticalAlignment = xVerticalAlignment.Top;
            _giftButton.Position = new Vector2(400, 450);
            _giftButton.Released += onGiftButtonReleased;

            _sprites[0].Color = Color.White;
            _sprites[1].Color = Color.White;
            // The third sprite stays in the draw loop but is drawn fully transparent.
            _sprites[2].Color = Color.Transparent;
        }

        public override void Unload()
        {
            base.Unload();

            // Load adds the three sprites at fixed indices and recreates the gift button, so the
            // list must be empty before Load runs again.
            _sprites.Clear();
        }
    }
}
