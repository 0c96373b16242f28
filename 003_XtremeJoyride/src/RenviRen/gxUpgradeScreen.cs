/*
 * Presents an upgrade screen with a title, tagline images, four sample vehicle icons and a pulsing
 * tap target that covers the whole screen. A tap opens a platform message box. In trial mode the
 * box offers the upgrade; otherwise it offers to copy the profile to the cloud. Either path can
 * then request an upgrade link from gxWeb, and getUpgradeLinkCallback parses the response. Back
 * returns to the screen named in the static PreviousScreen, or to main when that is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Dragonfly;
using Dragonfly.ParticleSystemTypes;
using System.Net;
using RenviRen;

namespace RenviRen
{
    public class gxUpgradeScreen : xScreen
    {
        /// <summary>
        /// Back navigates to this screen name; null or empty is replaced by main.
        /// </summary>
        public static string PreviousScreen;

        private xSprite _titleSprite;
        private xTextSprite _status;

        private List<xSprite> _sprites = new List<xSprite>();
        private List<xSpriteTouchButton> _buttons = new List<xSpriteTouchButton>();
        private List<gxVehicleIconWidget> _icons = new List<gxVehicleIconWidget>();

        public gxUpgradeScreen()
            : base("upgrade")
        {
            _assetManifest.Add("ss_other", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_common", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_shop", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_objects", "SSXML", xAssetType.Spritesheet);
        }

        public override void Update()
        {
            if (_buttons.Count > 0)
            {
                // Pulses the button's scale between 1.0 and 1.1 with a sine of game time; the
                // count check keeps this from running before Load.
                _buttons[0].Sprite.Scale = 1.05f + 0.05f * (float)Math.Sin(xCore.TotalGameTime * 2);
            }
        }

        public override void Draw(SpriteBatch sb)
        {
            // BackToFront sorts by Layer, so depth comes from the Layer values set in Load, not
            // from the order of the draw calls.
            sb.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, null, null, null, null, xCore.Resolution.ScaleMatrix);

            int count = _sprites.Count;

            for (int i = 0; i < count; ++i)
            {
                _sprites[i].Draw(sb);
            }

            count = _buttons.Count;

            for (int i = 0; i < count; ++i)
            {
                _buttons[i].Draw(sb);
            }

            count = _icons.Count;

            for (int i = 0; i < count; ++i)
            {
                _icons[i].Draw(sb);
            }

            // Drawn last, yet the title (Layer 0.25) and status (0.9) are placed by their Layer
            // under BackToFront sorting.
            _titleSprite.Draw(sb);
            _status.Draw(sb);

            sb.End();
        }

        public override void HandleInput()
        {
            if (xCore.Input.IsButtonTriggered(Buttons.Back))
            {
                // Main is stored back into PreviousScreen, so later Back presses use it until it
                // is changed.
                if (string.IsNullOrEmpty(PreviousScreen))
                {
                    PreviousScreen = "main";
                }

                xCore.Screens.Goto(PreviousScreen);

                if (!xCore.Settings.IsMuted)
                {
                    gxSoundManager.Instance.PlayButton();
                }
            }
        }

        private void onUpgradeButtonReleased(object sender, EventArgs e)
        {
            // A tap while a Guide dialog is already up does nothing, so message boxes don't stack.
            if (!Guide.IsVisible)
            {
                // upgrade messagebox
                if ((xCore.IsTrialMode = Guide.IsTrialMode)) // assignment
                {
                    // Button 0 is "yes" and is the default; both callbacks treat choice 0 as
                    // consent.
                    Guide.BeginShowMessageBox("Not available in trial",
                        "Sorry, cloud saves aren't allowed in trial mode. Do you want to upgrade to the full version?",    
                        new string[] { "yes", "no" }, 0,
                        MessageBoxIcon.Alert, upgradeMessageBoxCallback, null);
                }
                else
                {
                    Guide.BeginShowMessageBox("Copy Profile to Cloud",
                    "Would you like to copy your profile to the cloud? You can then download it later from the full version",
                    new string[] { "yes", "no" }, 0,
                    MessageBoxIcon.Warning, saveMessageBoxCallback, null);
                }
            }
        }

        public override void Load()
        {
            // load the shared assets/spritesheets
            _assetManifest.Load(_sharedAssetManager);

            _titleSprite = xSprite.CreateFromSpritesheet("misc_upgrade", "ss_other", _sharedAssetManager);
            _titleSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _titleSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _titleSprite.Layer = 0.25f;
            _titleSprite.Color = Color.White;
            _titleSprite.Position = xEntity.TransformForResolution(new Vector2(400, 60));

            _status = new xTextSprite("mainfont_24", gxAssets.Common);
            _status.HorizontalAlignment = xHorizontalAlignment.Center;
            _status.VerticalAlignment = xVerticalAlignment.Top;
            _status.Color = Color.Gray;
            _status.Layer = 0.9f;
            _status.Position = xEntity.TransformForResolution(new Vector2(400, 480));
            

            // "upgrade to enjoy..."
            xSpritesheet spritesheet = _sharedAssetManager.GetSpritesheet("ss_other");
            _buttons.Add(new xSpriteTouchButton("misc_upgrade_text_4", spritesheet, this));

            for (int i = 0; i < _buttons.Count; ++i)
            {
                _buttons[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _buttons[i].VerticalAlignment = xVerticalAlignment.Middle;
                _buttons[i].Enable(Color.White);
            }

            int backBufferWidth = xCore.Settings.BackBufferWidth;
            int backBufferHeight = xCore.Settings.BackBufferHeight;

            _buttons[0].Position = xEntity.TransformForResolution(new Vector2(400, 415));
            // The hit rect spans the whole back buffer, so a tap anywhere on the screen fires the
            // prompt.
            _buttons[0].SetHitRect(0, 0, backBufferWidth, backBufferHeight);
            _buttons[0].Released += new EventHandler(onUpgradeButtonReleased);

            // Loads misc_upgrade_text_0 and misc_upgrade_text_1 as static lines at design y 140
            // and 190.
            for (int i = 0; i < 2; ++i)
            {               
                _sprites.Add(xSprite.CreateFromSpritesheet("misc_upgrade_text_" + i, "ss_other", _sharedAssetManager));
                _sprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _sprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _sprites[i].Layer = 0.8f;
                _sprites[i].Color = Color.White;
                _sprites[i].Position = xEntity.TransformForResolution(new Vector2(400, 140 + i * 50));
            }

            // Four showcase icons for vehicle types 16, 17, 8 and 18, spaced 180 apart at x 130,
            // 310, 490 and 670 on y 300; the lines below give each its own chassis, decal and
            // colours.
            _icons.Add(new gxVehicleIconWidget(16, _sharedAssetManager));
            _icons.Add(new gxVehicleIconWidget(17, _sharedAssetManager));
            _icons.Add(new gxVehicleIconWidget(8, _sharedAssetManager));
            _icons.Add(new gxVehicleIconWidget(18, _sharedAssetManager));

            for (int i = 0; i < 4; ++i)
            {
                _icons[i].Position = new Vector2(130 + 180 * i, 300);
                _icons[i].WheelBaseColor = new Color(50, 50, 50);
            }

            _icons[0].ChassisColor = Color.Violet;
            _icons[1].ChassisColor = Color.Red;
            _icons[2].ChassisColor = Color.Yellow;
            _icons[3].ChassisColor = Color.Orange;

            _icons[0].SetDecal(1, _sharedAssetManager);
            _icons[1].SetDecal(0, _sharedAssetManager);
            _icons[2].SetDecal(1, _sharedAssetManager);
            _icons[3].SetDecal(2, _sharedAssetManager);

            _icons[0].DecalColor = Color.Gold;
            _icons[1].DecalColor = Color.White;
            _icons[2].DecalColor = Color.LawnGreen;
            _icons[3].DecalColor = Color.White;

            _icons[0].WheelRimColor = Color.Gray;
            _icons[1].WheelRimColor = Color.Gray;
            _icons[2].WheelRimColor = Color.Gray;
            _icons[3].WheelRimColor = Color.Gray;

            _status.Text = "Transfer your profile in the settings screen";
        }

        public override void Unload()
        {
            base.Unload();

            // Load appends to these lists, so they are cleared to keep the fixed indexes valid on
            // reload.
            _buttons.Clear();
            _sprites.Clear();
            _icons.Clear();
        }

        public override void PreviewActivate()
        {
            var background = xCore.Screens.BackgroundScreen as gxBackgroundScreen;
            background.Shade.FadeIn();

            base.PreviewActivate();
        }

        public override void Activate()
        {
            // Logs a view to analytics on every activation, not only the first.
            gxAnalyticsManager.Instance.LogFullVersionView();

            base.Activate();
        }

        #region Callbacks
        private void saveMessageBoxCallback(IAsyncResult result)
        {
            // EndShowMessageBox gives null when the box is dismissed without a choice, and 0 for
            // "yes".
            int? choice = Guide.EndShowMessageBox(result);

            if (choice != null)
            {
                if (choice == 0)
                {
                    gxProfile.Instance.SaveToCloud();
                }
            }

            // The upgrade link is requested whatever the choice, dismissal included.
            gxWeb.Instance.GetUpgradeLink(getUpgradeLinkCallback);
        }

        private void upgradeMessageBoxCallback(IAsyncResult result)
        {
            int? choice = Guide.EndShowMessageBox(result);

            if (choice != null)
            {
                if (choice == 0)
                {
                    // Only "yes" requests the link; "no" or dismissal does nothing.
                    gxWeb.Instance.GetUpgradeLink(getUpgradeLinkCallback);
                }
            }
        }

        private void getUpgradeLinkCallback(IAsyncResult result)
        {
            // Any exception from the cast, the response or the JSON parsing is caught and ignored,
            // so a failed request leaves the screen as it was.
            try
            {
                // The async state has to be the HttpWebRequest that started the call; the response
                // is disposed when the try block ends.
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                using HttpWebResponse webResponse = (HttpWebResponse)request.EndGetResponse(result);

                gxUpgradeLinkData linkData = xJSON.Deserialize<gxUpgradeLinkData>(webResponse.GetResponseStream());
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
