/*
 * Shows one pop-up message. Load builds a white-bordered black panel centred on a
 * resolution-transformed (400, 240) with a close button at its top-right corner, takes the next
 * message from the profile and requests its image asynchronously. The image callback scales the
 * downloaded texture to fit the panel width, installs it as the message sprite and records the
 * message as shown. Draw renders the panel and close button each frame, and the image only once it
 * has arrived. Back or the close button returns to the screen named in PreviousScreen, or to
 * "main" when that is empty.
 */
using System;
using System.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Dragonfly;

namespace RenviRen
{
    public class gxMessageScreen : xScreen
    {
        //-----------------------------------------------------------------
        // Data Members
        //-----------------------------------------------------------------
        public static string PreviousScreen;
        public static int MessageID;

        /// <summary>
        /// Stays null until the image callback assigns it, so Draw checks it first.
        /// </summary>
        private xSprite _messageSprite;
        private xNullSprite[] _bgSprites = new xNullSprite[2];
        private xSpriteTouchButton _closeButton;

        /// <summary>
        /// The message taken from the profile in Load; when it is null, no image is requested and
        /// the panel shows empty.
        /// </summary>
        gxSingleMessageData _message;

        /// <summary>
        /// Panel size in pixels; the white backing adds _border to each side length, 710×410, so 5
        /// pixels of it show on every edge when both are centred.
        /// </summary>
        private const int _msgWidth = 700;
        private const int _msgHeight = 400;
        private const int _border = 10;

        //-----------------------------------------------------------------
        // Methods
        //-----------------------------------------------------------------

        public gxMessageScreen() : base("message")
        {
            _assetManifest.Add("ss_common", "SSXML", xAssetType.Spritesheet);
        }

        //-----------------------------------------------------------------
        // Implementation of the KeyboardInput abstract methods (required)
        //-----------------------------------------------------------------

        public override void Update()
        {

        }

        //-----------------------------------------------------------------

        public override void Draw(SpriteBatch sb)
        {
            // With BackToFront, higher Layer values draw first: white 1.00 behind black 0.90,
            // which is behind the image at 0.5.
            sb.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null,
                null, xCore.Resolution.ScaleMatrix);

            _bgSprites[0].Draw(sb);
            _bgSprites[1].Draw(sb);
            if (_messageSprite != null)
            {
                _messageSprite.Draw(sb);
            }

            _closeButton.Draw(sb);

            sb.End();

        }

        //-----------------------------------------------------------------

        public override void HandleInput()
        {
            if ((xCore.Input.IsButtonTriggered(Buttons.Back)))
            {
                if (string.IsNullOrEmpty(PreviousScreen))
                {
                    PreviousScreen = "main";
                }
                xCore.Screens.Goto(PreviousScreen);

                // Plays the click sound unless muted.
                if (!xCore.Settings.IsMuted)
                {
                    gxSoundManager.Instance.PlayButton();
                }
            }
        }

        //-----------------------------------------------------------------

        private void onCloseButtonReleased(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(PreviousScreen))
            {
                PreviousScreen = "main";
            }
            xCore.Screens.Goto(PreviousScreen);
        }

        //-----------------------------------------------------------------
        // Switch screen methods (usually optional)
        //-----------------------------------------------------------------

        public override void Load()
        {
            _assetManifest.Load(_sharedAssetManager);

            for (int i = 0; i < 2; i++)
            {
                _bgSprites[i] = new xNullSprite();
                _bgSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _bgSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                // Index 0 is the larger white border and index 1 the black panel over it.
                _bgSprites[i].Color = i == 0 ? Color.White : Color.Black;
                _bgSprites[i].Width = i == 0 ? _msgWidth + _border : _msgWidth;
                _bgSprites[i].Height = i == 0 ? _msgHeight + _border : _msgHeight;
                _bgSprites[i].Layer = i == 0 ? 1.00f : 0.90f;
                // Both share one centre, the design point (400, 240) mapped through the resolution
                // transform.
                _bgSprites[i].Position = xEntity.TransformForResolution(new Vector2(400, 240));
            }

            xSpritesheet ss = _sharedAssetManager.GetSpritesheet("ss_common");

            _closeButton = new xSpriteTouchButton("button_window_close", ss, this);
            _closeButton.HorizontalAlignment = xHorizontalAlignment.Center;
            _closeButton.VerticalAlignment = xVerticalAlignment.Middle;
            _closeButton.Enable(Color.White);
            // Offsets of +350 and -200 are half the panel's 700×400 size, which puts the button on
            // the panel's top-right corner.
            _closeButton.Position = new Vector2(_bgSprites[0].Position.X + 350, _bgSprites[0].Position.Y - 200);
            _closeButton.Released += new EventHandler(onCloseButtonReleased);

            // Each Load counts one show attempt, whether or not the image arrives later.
            _message = gxProfile.Instance.NextMessage;
            if (_message != null)
            {
                gxWeb.Instance.GetImage(_message.UriAddress, new AsyncCallback(getMessageImageCallback));
                _message.ShowAttempts++;
            }
        }

        //-----------------------------------------------------------------

        public override void PreviewActivate()
        {

            gxBackgroundScreen screen = xCore.Screens.BackgroundScreen as gxBackgroundScreen;
            // Fades the background shade in; the main screen fades it back out in its
            // PreviewActivate.
            screen.Shade.FadeIn();

            base.PreviewActivate();
        }

        //-----------------------------------------------------------------
       
        private void getMessageImageCallback(IAsyncResult result)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                using HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(result);

                // The texture is decoded straight from the response stream onto the graphics
                // device.
                Texture2D texture = Texture2D.FromStream(xCore.GraphicsDevice, response.GetResponseStream());

                int w = texture.Width;
                // Wide images shrink to the panel width, e.g. 1400 wide gives 700 / 1400 = 0.5;
                // images 700 or narrower keep scale 1 and are never enlarged, and height is not
                // checked.
                float scale = (w <= _msgWidth) ? 1.0f : (float)_msgWidth / w;

                xSprite sprite = new xSprite(texture);
                sprite.InitializeFromTexture();
                sprite.HorizontalAlignment = xHorizontalAlignment.Center;
                sprite.VerticalAlignment = xVerticalAlignment.Middle;
                sprite.Layer = 0.500f;
                sprite.Scale = scale;
                sprite.Color = Color.White;
                sprite.Position = xEntity.TransformForResolution(new Vector2(400, 240));
                _messageSprite = sprite;

                // The message is marked shown, timestamped and saved only after the image decodes;
                // an exception anywhere in the callback leaves it unmarked, though ShowAttempts
                // was already raised in Load.
                if (_message != null)
                {
                    _message.HasBeenShown = true;
                    _message.TimeLastShown = DateTime.Now;
                    gxProfile.Instance.SaveMessages();
                }
            }
            catch (Exception e)
            {
            }
        }
    }
}
