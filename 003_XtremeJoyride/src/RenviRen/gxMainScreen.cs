/*
 * Builds and runs the game's main menu. Load pulls in spritesheets and audio, then creates the
 * title text, eight touch buttons and a profile widget and places them by back-buffer size. It
 * wires buttons to handlers that switch screens or open external links, and starts the level
 * manager in menu mode on this screen's camera. Update ticks the profile widget, level manager and
 * camera manager. Draw renders a fixed background, the camera-transformed vehicle and terrain,
 * then the menu on top. Load must run before Update, Draw or PreviewActivate, because they use
 * objects it creates.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Android.Content;
using Android.Net;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Dragonfly;

namespace RenviRen
{
    /// <summary>
    /// Registered under the name "main", the name the message and cash screens pass to Goto to come
    /// back here.
    /// </summary>
    public class gxMainScreen : xScreen
    {
        //-----------------------------------------------------------------
        // Data Members
        //-----------------------------------------------------------------

        private ContentManager _contentManager;
        /// <summary>
        /// Owns this screen's own assets (the object and desert spritesheets and the pavement
        /// texture), while ss_common comes through the shared manifest; Unload releases only these.
        /// </summary>
        private xAssetManager _assetManager;
        /// <summary>
        /// Load creates all three entries before initMenuLayout positions them, so layout must not
        /// run earlier; only indices 0 and 1 get positions.
        /// </summary>
        private xTextSprite[] _title = new xTextSprite[3];
        /// <summary>
        /// Indices are fixed by the Add order in Load and are relied on by initMenuLayout and the
        /// event wiring, e.g. index 0 is the start button and 7 the more-cash button.
        /// </summary>
        private List<xSpriteTouchButton> _buttons = new List<xSpriteTouchButton>();
        /// <summary>
        /// Holds animators for buttons 0, 3 and 6: the start, high-score and showroom buttons in
        /// the right column.
        /// </summary>
        private List<xSpriteButtonAnimator> _animators = new List<xSpriteButtonAnimator>();
        private gxProfileWidget _profileWidget;
        /// <summary>
        /// One camera shared with the level manager and camera manager through their Init calls in
        /// Load; Draw uses its Transform and its projection and view matrices for the moving
        /// layers.
        /// </summary>
        private xCamera2D _camera;
        /// <summary>
        /// Set only inside a successful check-in callback, so a failed request leaves it false and
        /// the next Load sends the request again.
        /// </summary>
        private bool _isCheckedIn;

        //-----------------------------------------------------------------
        // Properties
        //-----------------------------------------------------------------

        public override xAssetManager LocalAssets
        {
            get { return _assetManager; }
        }

        //-----------------------------------------------------------------
        // Methods
        //-----------------------------------------------------------------

        public gxMainScreen() : base("main")
        {
            // The manifest loads ss_common into the shared asset manager in Load, where the button
            // spritesheet is fetched from.
            _assetManifest.Add("ss_common", "SSXML", xAssetType.Spritesheet);

            // A separate ContentManager rooted at Content, so this screen's local assets can be
            // unloaded without unloading shared ones.
            _contentManager = new ContentManager(xCore.Game.Services, "Content");
            _assetManager = new xAssetManager(_contentManager);

            _camera = new xCamera2D();
            _camera.IsPositionRoundingEnabled = true;
            _camera.LinearSpeed = 0.50f;
            // The viewport is in virtual resolution units, and ScaleMatrix below maps them to the
            // real back buffer, as the fixed layers do.
            _camera.Viewport = new Vector2((float)xCore.Resolution.VirtualWidth,
                (float)xCore.Resolution.VirtualHeight);
            _camera.MinimumZoom = 0.35f;
            _camera.MaximumZoom = 0.80f;
            _camera.ZoomSpeed = 0.004f;
            _camera.TargetZoom = 1.0f;
            _camera.TargetPosition = Vector2.Zero;
            _camera.ScaleMatrix = xCore.Resolution.ScaleMatrix;
            _camera.IsScaleMatrixEnabled = true;

            // Both audio channels are switched off once per screen instance at construction, not
            // on every Load.
            gxSoundManager.Instance.IsMusicEnabled = false;
            gxSoundManager.Instance.IsSoundFxEnabled = false;
        }

        //-----------------------------------------------------------------

        private void initMenuLayout()
        {
            // Layout works in back-buffer pixels: the right column sits at width - 170 and the
            // bottom row at height - 50; for an 800×480 buffer that gives x = 630 and y2 = 430.
            float width = (float)xCore.Settings.BackBufferWidth;
            float height = (float)xCore.Settings.BackBufferHeight;
            float x = width - 20 - 150;
            float x2 = 60;
            float y2 = height - 50;

            _title[1].Scale = 0.6f;

            _title[0].Position = new Vector2(width / 2, height - 30);
            _title[1].Position = new Vector2(width / 2, height - 10);

            // Right column from y = 50 in 80-pixel steps: start, high scores, showroom, more cash.
            _buttons[0].Position = new Vector2(x, 50);
            _buttons[3].Position = new Vector2(x, 130);
            _buttons[6].Position = new Vector2(x, 210);
            _buttons[7].Position = new Vector2(x, 290);

            // Bottom row: the facebook and twitter buttons 100 apart from the left, the options
            // and rate buttons 100 apart from the right edge.
            _buttons[1].Position = new Vector2(x2, y2);
            _buttons[4].Position = new Vector2(x2 + 100, y2);
            _buttons[2].Position = new Vector2(width - 160, y2);
            _buttons[5].Position = new Vector2(width - 60, y2);
        }

        //-----------------------------------------------------------------
        // Implementation of the KeyboardInput abstract methods (required)
        //-----------------------------------------------------------------

        public override void Update()
        {
            // All three objects are created or initialised in Load, so Update must not run before
            // it.
            _profileWidget.Update();
            gxLevelManager.Instance.Update();

            gxCameraManager.Instance.Update();
        }

        //-----------------------------------------------------------------

        public override void Draw(SpriteBatch sb)
        {
            // FIXED BACKGROUND-----------------------------------
            sb.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, null, null, null,
                null, xCore.Resolution.ScaleMatrix);

            // First pass uses only the resolution scale matrix, so the background stays put
            // however the camera moves.
            gxLevelManager.Instance.DrawBackground(sb);

            sb.End();

            // MOVING BACKGROUND and VEHICLE ----------------------
            sb.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, null, null, null,
                null, _camera.Transform);

            // Second pass uses the camera transform, so the vehicle scrolls and zooms with the
            // camera.
            gxLevelManager.Instance.DrawVehicle(sb);

            sb.End();

            // RENDER CASH ----------------------------------------
            if (gxLevelManager.Instance.Vehicle.IsBroken)
            {
                // Broken parts go through line elements drawn with the camera's projection and
                // view matrices, outside any SpriteBatch pass.
                gxLevelManager.Instance.Vehicle.DrawBrokenParts();
                xGraphics.Instance.DrawLineElements(ref _camera.ProjMatrix, ref _camera.ViewMatrix);
            }

            // Terrain is drawn between batches, after the vehicle pass has ended and before the
            // menu pass begins.
            gxLevelManager.Instance.DrawTerrain();

            sb.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, null, null, null,
                null, xCore.Resolution.ScaleMatrix);

            // MENU TITLE -----------------------------------------
            for (int i = 0; i < _title.Length; i++)
            {
                _title[i].Draw(sb);
            }

            // MENU CHOICES ---------------------------------------
            for (int i = 0; i < _buttons.Count; i++)
            {
                // Only enabled buttons draw; under FrontToBack sorting their Layer values, not
                // loop order, decide overlap.
                if (_buttons[i].IsEnabled)
                {
                    _buttons[i].Draw(sb);
                }
            }

            _profileWidget.Draw(sb);

            sb.End();            
        }

        //-----------------------------------------------------------------

        public override void HandleInput()
        {
            // Back on this screen exits the game instead of going to another screen.
            if (xCore.Input.IsButtonTriggered(Buttons.Back))
            {
                xCore.BeginExit();
            }
        }

        //-----------------------------------------------------------------

        private void onMoreGamesButtonReleased(object sender, EventArgs e)
        {
            // Every Goto name must match the name a screen was registered with, such as "morecash"
            // for gxMoreCashScreen.
            xCore.Screens.Goto("moregames");
        }

        private void onMoreCashButtonReleased(object sender, EventArgs e)
        {
            xCore.Screens.Goto("morecash");
        }

        private void onUpgradeButtonReleased(object sender, EventArgs e)
        {
            xCore.Screens.Goto("upgrade");
        }

        private void onShowroomButtonReleased(object sender, EventArgs e)
        {
            xCore.Screens.Goto("showroom");
        }

        private void onRateButtonReleased(object sender, EventArgs e)
        {
            // Opens the store listing with an ACTION_VIEW intent started on the game activity;
            // Android picks the app that handles the market scheme.
            string uri = "market://details?id=com.example.xj";
            Android.Net.Uri u = Android.Net.Uri.Parse(uri);
            Intent i = new Intent(Intent.ActionView, u);
            Game.Activity.StartActivity(i);
        }

        private void onLeaderboardsButtonReleased(object sender, EventArgs e)
        {
            xCore.Screens.Goto("leaderboardsselect");
        }

        private void onTwitterButtonReleased(object sender, EventArgs e)
        {
            // Same intent pattern as the rate handler, but with a web address that the browser or
            // a registered app opens.
            string uri = "https://twitter.com/examplestudio";
            Android.Net.Uri u = Android.Net.Uri.Parse(uri);
            Intent i = new Intent(Intent.ActionView, u);
            Game.Activity.StartActivity(i);
        }

        private void onFacebookButtonReleased(object sender, EventArgs e)
        {
            string uri = "https://www.facebook.com/ExampleStudio";
            Android.Net.Uri u = Android.Net.Uri.Parse(uri);
            Intent i = new Intent(Intent.ActionView, u);
            Game.Activity.StartActivity(i);
        }

        private void onSettingsButtonReleased(object sender, EventArgs e)
        {
            xCore.Screens.Goto("settings");
        }

        private void onPlayButtonReleased(object sender, EventArgs e)
        {
            // Switches to Classic mode before leaving, because Load leaves the level manager in
            // Menu mode.
            gxLevelManager.Mode = gxGameModes.Classic;
            xCore.Screens.Goto("garage");
        }

        //-----------------------------------------------------------------
        // Switch screen methods (usually optional)
        //-----------------------------------------------------------------
        public override void Load()
        {
            // Must come before GetSpritesheet below, because it loads ss_common into the shared
            // asset manager.
            _assetManifest.Load(_sharedAssetManager);

            _assetManager.AddSpritesheet("ss_objects", "SSXML");
            _assetManager.AddSpritesheet("ss_desert", "SSXML");
            _assetManager.AddTex("pavement", "FarseerPhysics/Materials");

            gxSoundManager.Instance.LoadMenuAudio();

            // TITLE ------------------------------------------------------

            for (int i = 0; i < _title.Length; i++)
            {
                _title[i] = new xTextSprite("mainfont_24", gxAssets.Common);
                _title[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _title[i].VerticalAlignment = xVerticalAlignment.Bottom;
                _title[i].Color = Color.Black;
                _title[i].Layer = 0.400f;
            }

            // The first line joins the game name with a short version string that takes "v" as its
            // prefix.
            _title[0].Text = "Xtreme Joyride " + xCore.GetVersionInfoSuccinct("v");
            _title[1].Text = "Copyright © 2014 Example Studio Inc.";
            _title[2].Text = string.Empty;

            // BUTTONS ---------------------------------------------------

            xSpritesheet ss = _sharedAssetManager.GetSpritesheet("ss_common");

            // This order defines indices 0 start, 1 facebook, 2 options, 3 high scores, 4 twitter,
            // 5 rate, 6 showroom, 7 more cash.
            _buttons.Add(new xSpriteTouchButton("button_startgame", ss, this));
            _buttons.Add(new xSpriteTouchButton("button_facebook", ss, this));
            _buttons.Add(new xSpriteTouchButton("button_options", ss, this));
            _buttons.Add(new xSpriteTouchButton("button_highscores", ss, this));
            _buttons.Add(new xSpriteTouchButton("button_twitter", ss, this));
            _buttons.Add(new xSpriteTouchButton("button_rate", ss, this));
            _buttons.Add(new xSpriteTouchButton("button_showroom", ss, this));
            _buttons.Add(new xSpriteTouchButton("button_morecash", ss, this));

            for (int i = 0; i < _buttons.Count; i++)
            {
                _buttons[i].ConvertToTouch();
                _buttons[i].HorizontalAlignment = xHorizontalAlignment.Center;
                _buttons[i].VerticalAlignment = xVerticalAlignment.Middle;
            }

            _profileWidget = new gxProfileWidget(this);
            _profileWidget.Position = new Vector2(10, 10);

            // ---------------------------------------------------------

            initMenuLayout();

            // Wiring follows the same indices: button 2 (options) opens settings and button 3
            // (high scores) opens leaderboard selection.
            _buttons[0].Released += new EventHandler(onPlayButtonReleased);
            _buttons[1].Released += new EventHandler(onFacebookButtonReleased);
            _buttons[2].Released += new EventHandler(onSettingsButtonReleased);
            _buttons[3].Released += new EventHandler(onLeaderboardsButtonReleased);
            _buttons[4].Released += new EventHandler(onTwitterButtonReleased);
            _buttons[5].Released += new EventHandler(onRateButtonReleased);
            _buttons[6].Released += new EventHandler(onShowroomButtonReleased);

            // BUTTON ANIMATIONS ----------------------------------------

            _animators.Add(new xSpriteButtonAnimator(_buttons[0], 1.0f));
            _animators.Add(new xSpriteButtonAnimator(_buttons[3], 1.0f));
            _animators.Add(new xSpriteButtonAnimator(_buttons[6], 1.0f));

            if (_buttons.Count > 7)
            {
                _buttons[7].Released += new EventHandler(onMoreCashButtonReleased);
            }

            xGraphics.Instance.Flush();

            // Mode is set to Menu and the level manager is bound to this camera before Activate;
            // the camera manager gets the same camera, so Update and Draw share one view.
            gxLevelManager.Mode = gxGameModes.Menu;
            gxLevelManager.Init(_camera, this);
            gxCameraManager.Init(_camera);
            gxLevelManager.Instance.Activate();

            // The reply comes back asynchronously, so a Load that runs again before it arrives
            // sends another request.
            if (!_isCheckedIn)
            {
                gxWeb.Instance.SendUser(new AsyncCallback(sendUserCallback));
            }
        }

        //-----------------------------------------------------------------

        public override void Unload()
        {
            // Clearing the list lets the next Load rebuild all eight buttons at the same indices,
            // because Load appends with Add.
            base.Unload();

            _assetManager.Unload();
            _buttons.Clear();
        }

        //-----------------------------------------------------------------

        public override void PreviewActivate()
        {
            // Casts the background screen to gxBackgroundScreen and fades its shade out if it is
            // faded in, e.g. after the message screen faded it in.
            gxBackgroundScreen screen = xCore.Screens.BackgroundScreen as gxBackgroundScreen;

            if (screen.Shade.IsFadedIn == true)
            {
                screen.Shade.FadeOut();
            }

            // Resets the zoom target to 1.0 every time the menu returns.
            _camera.TargetZoom = 1.0f;

            _profileWidget.Refresh();

            base.PreviewActivate();
        }

        //-----------------------------------------------------------------

        public override void Activate()
        {
            base.Activate();

            gxSoundManager.Instance.PlayMainTheme();

            // Billing starts the first time the menu activates; the cash screen later reads SKU
            // details from the billing manager.
            if (!gxBillingManager.IsInitialized)
            {
                gxBillingManager.Initialize();
            }

            GC.Collect();
        }

        //-----------------------------------------------------------------

        public override void Suspend()
        {
            base.Suspend();
        }

        //-----------------------------------------------------------------

        private void sendUserCallback(IAsyncResult result)
        {
            try
            {
                // The request is read back from AsyncState to finish the call; the using
                // declaration disposes the response when the block exits.
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;
                using HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(result);

                // The JSON body becomes check-in data that is stored and saved in the profile; the
                // flag is set only after both succeed, so any exception leaves it false.
                gxSendUserData data = xJSON.Deserialize<gxSendUserData>(response.GetResponseStream());
                gxProfile.Instance.SetCheckInData(data);
                gxProfile.Instance.SaveProfile();

                _isCheckedIn = true;
            }
            catch (Exception e)
            {
            }
        }
    }
}
