/*
 * Sets up and runs the game. The constructor fits an 800x480 design resolution to the device's
 * aspect ratio and configures graphics and purchase mode. LoadContent registers asset managers,
 * starts the shared managers and then builds every screen, and each frame Update and Draw hand
 * work to the engine core. The splash fields let a splash take over Update and Draw while it is
 * set and active, and the completion handler releases them. The engine is driven through static
 * state (xCore, gxAssets, singleton managers), so the order of initialization calls matters.
 */
using System;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Android.Util;
using Android.Provider;
using Android.Content;

namespace RenviRen
{
    public class ProjectGame : Game
    {
        GraphicsDeviceManager _graphics;
        SpriteBatch _spriteBatch;
        ContentManager _splashContent;
        xSplashDisplay _splash;

        public ProjectGame()
        {
            Window.OrientationChanged += new EventHandler<EventArgs>(onGameOrientationChanged);

            Content.RootDirectory = "Content";

            int width = Game.Activity.WindowManager.DefaultDisplay.Width;
            int height = Game.Activity.WindowManager.DefaultDisplay.Height;
            float ratio = (float)width / (float)height;
            
            int newWidth = 800;
            int newHeight = 480;

            // if aspect ratio difference is marginal, force
            if (Math.Abs(ratio - 1.6f) < 0.2f)
            {
                // update width to match 480 height
                if (newHeight <= 480 || ratio < 1.6f)
                {
                    // Keeps the height at 480 and widens to the device ratio. A 1280x720 display
                    // gives a ratio of about 1.778, within 0.2 of 1.6, so the width becomes
                    // (int)(480 * 1.778) = 853. A 4:3 display (1.333) is outside the band and
                    // keeps 800x480.
                    newWidth = (int)(newHeight * ratio);
                }
                // else update height to match 800 width
                else
                {
                    newHeight = (int)((float)newWidth / ratio + 0.5f);
                }
            }

            xCore.Settings.BackBufferWidth = newWidth;
            xCore.Settings.BackBufferHeight = newHeight;
            xCore.Settings.IsFullscreen = true;

            xCore.InitGraphics(this, Content, ref _graphics);
            xCore.InitResolution(ref _graphics, width, height, true,
                newWidth, newHeight);

            xCore.PurchaseType = xPurchaseType.AmazonPurchase;
            // Trial mode comes from the XNA Guide; the purchase widgets later use it to send
            // locked vehicles to the upgrade screen.
            xCore.IsTrialMode = Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode;
        }

        protected override void Initialize()
        {
            xCore.InitEngine(_spriteBatch, false);
            // The device's Android ID serves as the user identifier.
            xCore.UserID = Android.Provider.Settings.Secure.GetString(Game.Activity.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
            base.Initialize();
        }

        protected override void LoadContent()
        {
            TouchPanel.EnabledGestures =
                GestureType.Tap | GestureType.HorizontalDrag;

            // Two content managers share one root but track their loads separately, so menu
            // graphics and menu audio can be unloaded independently.
            ContentManager menu = new ContentManager(base.Services);
            menu.RootDirectory = "Content";

            ContentManager sound = new ContentManager(base.Services);
            sound.RootDirectory = "Content";

            xAssetManager commonAssets = new xAssetManager(menu);
            xAssetManager soundAssets = new xAssetManager(sound);

            gxAssets.Register("common", commonAssets);
            gxAssets.Register("menu_audio", soundAssets);

            int dimensions = 3000;
            xGraphics.Initialize(
                false,
                dimensions, dimensions,
                0, 20000,
                0);

            // These managers are started before the screens are built; onSplashBeginLoading reads
            // gxSoundManager.Instance for the button sound.
            gxWeb.Initialize();
            gxAnalyticsManager.Initialize();
            gxProfile.Initialize();
            gxSoundManager.Initialize();
            gxMessageManager.Initialize();

            // Called directly with null arguments rather than as an event, so every screen exists
            // before the first Update.
            onSplashBeginLoading(null, null);

            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            xCore.Update(gameTime);
            gxSoundManager.Instance.Update();

            // While a splash is set and active it is updated alongside the engine, and in Draw it
            // replaces the engine's drawing entirely.
            if (_splash != null && _splash.IsActive)
                _splash.Update();

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            if (_splash != null && _splash.IsActive)
                _splash.Draw();
            else
                xCore.Draw();

            base.Draw(gameTime);
        }

        private void onGameOrientationChanged(object sender, EventArgs e)
        {
            xCore.OnOrientationChanged();
        }

        private void onSplashBeginLoading(object sender, EventArgs e)
        {
            // resources
            gxAssets.Common.AddFont("mainfont_18", "Common/Fonts");
            gxAssets.Common.AddFont("mainfont_24", "Common/Fonts");
            gxAssets.Common.AddFont("mainfont_36", "Common/Fonts");
            gxAssets.Common.AddFont("mainfont_48", "Common/Fonts");
            gxAssets.Common.AddFont("mainfont_64", "Common/Fonts");
            gxAssets.Common.AddFont("mainfont_80", "Common/Fonts");
            gxAssets.Common.AddFont("mainfont_96", "Common/Fonts");

            gxAssets.Common.AddSoundFx("button", "Common/Sounds");

            // setup toast
            xCore.InitToasts("mainfont_48", gxAssets.Common);
            // The toast set up above refers to mainfont_48 from the fonts registered just before
            // it.
            xCore.Toast.BackgroundColor = Color.Black;
            xCore.Toast.TextColor = Color.White;
            
            // setup buttons
            xTouchButton.PlaySound = gxSoundManager.Instance.PlayButton;
            // Together with the hook above, every xTouchButton plays the shared button sound.
            xTouchButton.IsGlobalSoundEnabled = true;
            // Turned on only for the construction of the screens below and reset to false after
            // them, so its effect is limited to whatever reads it during that window.
            xTouchButton.IsGlobalPressScaleEnabled = true;
            
            // global
            xCore.Screens.InitTransitionScreen(xScreenTransitionType.MoveRight);
            xCore.Screens.BackgroundScreen = new gxBackgroundScreen();
            xCore.Screens.BackgroundScreen.Load();

            // add screens
            xCore.Screens.AddScreen(new gxLoadingScreen());
            xCore.Screens.AddScreen(new gxMainScreen());
            xCore.Screens.AddScreen(new gxGameScreen());
            xCore.Screens.AddScreen(new gxLeaderboardsScreen());
            xCore.Screens.AddScreen(new gxSettingsScreen());
            xCore.Screens.AddScreen(new gxShowroomScreen());
            xCore.Screens.AddScreen(new gxGarageScreen());
            xCore.Screens.AddScreen(new gxGameSelectScreen());
            xCore.Screens.AddScreen(new gxCustomizeScreen());
            xCore.Screens.AddScreen(new gxCustomizeShopScreen());
            xCore.Screens.AddScreen(new gxLeaderboardsSelectScreen());
            xCore.Screens.AddScreen(new gxMessageScreen());
            xCore.Screens.AddScreen(new gxMoreCashScreen());
            xCore.Screens.AddScreen(new gxUpgradeScreen());
            xCore.Screens.AddScreen(new gxLostSaveScreen());
            xCore.Screens.AddScreen(new gxGiftAwardedScreen());

            // reset static properties we may have changed
            xTouchButton.IsGlobalPressScaleEnabled = false;

            // load
            xCore.Screens.GotoNow("main");
        }

        private void onSplashLoadingComplete(object sender, EventArgs e)
        {
            // Releases everything the splash content manager loaded, disposes it and drops both
            // references so Update and Draw go back to the engine and the collection below can
            // reclaim the memory.
            _splashContent.Unload();
            _splashContent.Dispose();
            _splashContent = null;
            _splash = null;
            // after splash is over, collect garbage to get ahead of running out of memory
            GC.Collect();
        }
    }
}
