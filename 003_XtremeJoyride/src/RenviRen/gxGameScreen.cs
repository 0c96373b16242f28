/*
 * Runs the in-game screen. It owns a private content manager and asset manager for gameplay
 * assets, a 2D camera and a pause widget, and hands per-frame work to the level and camera
 * managers. Load fills the asset manager, gives the sound manager its assets, sets up the level
 * and camera managers with the camera and this screen, and creates the pause widget, so Update and
 * Draw depend on Load having run. While paused, Update drives only the pause widget and Draw adds
 * it over the HUD. Unload releases the gameplay assets and clears the loaded flag so the next Load
 * rebuilds everything.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using FarseerPhysics.DebugViews;
using Microsoft.Xna.Framework.Media;
using Dragonfly;

namespace RenviRen
{
    public class gxGameScreen : xScreen
    {
        //fields
        private ContentManager _contentManager;
        /// <summary>
        /// Hides the base class's asset manager with one built on this screen's own content
        /// manager, so gameplay assets can be unloaded on their own; LocalAssets returns this one.
        /// </summary>
        private new xAssetManager _assetManager;

        /// <summary>
        /// Shared with the level and camera managers through loadLevel; its zoom range and viewport
        /// are fixed in the constructor.
        /// </summary>
        private xCamera2D _camera;

        /// <summary>
        /// Created only in Load; Update, Draw, Pause and UnPause use it without a null check, so
        /// Load must run first.
        /// </summary>
        private gxPauseWidget _pauseWidget;
        private DebugViewXNA _debugView;

        /// <summary>
        /// Built once in the constructor from the camera viewport and passed by reference to the
        /// controller graphics drawing.
        /// </summary>
        private Matrix _projMatrix;
        private Matrix _viewMatrix;

        /// <summary>
        /// Guards Load so a second call, such as after StartInstant has already loaded, does not
        /// add the assets again; Unload resets it.
        /// </summary>
        private bool _isLoaded;

        //properties
        public override xAssetManager LocalAssets
        {
            get { return _assetManager; }
        }

        public bool IsAdShowing { get; private set; }

        //methods
        public gxGameScreen()
            :base("game")
        {
            // A separate ContentManager rooted at Content lets this screen unload its gameplay
            // assets without touching content loaded elsewhere.
            _contentManager = new ContentManager(xCore.Game.Services, "Content");
            _assetManager = new xAssetManager(_contentManager);

            //setup asset manifest
            _assetManifest.Add("ss_common", "SSXML", xAssetType.Spritesheet);
            _assetManifest.Add("ss_shop", "SSXML", xAssetType.Spritesheet);

            //other setup
            this.IsInputEnabledWhilePaused = true;

            _camera = new xCamera2D();
            _camera.IsPositionRoundingEnabled = true;
            _camera.LinearSpeed = 0.5f;
            // The viewport is the virtual resolution, and the scale matrix below maps the camera
            // transform into the same scaled space as the screen-space batches.
            _camera.Viewport = new Vector2(xCore.Resolution.VirtualWidth, xCore.Resolution.VirtualHeight);
            // Zoom is kept between 0.35 and 0.8 and starts aimed at 0.5; ZoomSpeed sets how fast
            // the current zoom moves toward TargetZoom.
            _camera.MinimumZoom = 0.35f;
            _camera.MaximumZoom = 0.8f;
            _camera.ZoomSpeed = 0.0004f;
            _camera.TargetZoom = 0.5f;
            _camera.TargetPosition = Vector2.Zero;
            _camera.ScaleMatrix = xCore.Resolution.ScaleMatrix;
            _camera.IsScaleMatrixEnabled = true;

            // Shifts coordinates by half the viewport; for example, with an 800 by 480 viewport
            // the point (400, 240) moves to (0, 0).
            Matrix.CreateTranslation(-_camera.Viewport.X / 2, -_camera.Viewport.Y / 2, 0, out _viewMatrix);
            // Bottom is +height/2 and top is -height/2, so y grows downward; with the translation
            // above, (0, 0) lands at the top-left corner and (width, height) at the bottom-right,
            // as in pixel coordinates.
            Matrix.CreateOrthographicOffCenter(-_camera.Viewport.X / 2, _camera.Viewport.X / 2,
                                     _camera.Viewport.Y / 2, -_camera.Viewport.Y / 2,
                                     0, 1, out _projMatrix);
            

            //events
            gxLevelManager.Gameover += onGameover;
        }

        public override void Update()
        {
            // While paused only the pause widget is updated, so the level and camera stay frozen.
            if(this.State  == xScreenState.Paused)
            {
                _pauseWidget.Update();
            }
            else
            {
                gxLevelManager.Instance.Update();
                gxCameraManager.Instance.Update();
            }
        }

        public override void Draw(SpriteBatch sb)
        {
            // The order of calls sets the layering: background, terrain, vehicle, broken pieces,
            // controller graphics, controller UI, then the HUD with the pause widget on top. Each
            // batch is ended before the level manager calls that take no SpriteBatch.
            sb.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, xCore.Resolution.ScaleMatrix);
            gxLevelManager.Instance.DrawBackground(sb);
            sb.End();

            gxLevelManager.Instance.DrawTerrain();

            // Only the vehicle batch uses the camera transform, so it follows camera pan and zoom
            // while the screen-space batches around it do not.
            sb.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, _camera.Transform);
            gxLevelManager.Instance.DrawVehicle(sb);
            sb.End();

            
            gxLevelManager.Instance.DrawBroken();

            gxLevelManager.Instance.DrawControllerGraphics(ref _projMatrix, ref _viewMatrix);
            
            //other sprites
            sb.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, xCore.Resolution.ScaleMatrix);
            gxLevelManager.Instance.DrawControllerUI(sb);
            sb.End();
            
            //hud
            sb.Begin(SpriteSortMode.BackToFront, BlendState.NonPremultiplied, null, null, null, null, xCore.Resolution.ScaleMatrix);
            gxLevelManager.Instance.DrawOverlay(sb);

            if(State == xScreenState.Paused)
            {
                _pauseWidget.Draw(sb);
            }

            sb.End();
        }

        public override void HandleInput()
        {
            //pause/unpause
            if(xCore.Input.IsButtonTriggered(Buttons.Back))
            {
                // After game over, Back leaves for the main screen instead of toggling pause.
                if(gxLevelManager.Instance.IsGameOver)
                {
                    xCore.Screens.Goto("main");
                }
                else
                {
                    //pause
                    if(this.State == xScreenState.Paused)
                    {
                        //unpause
                        UnPause();
                    }
                    else
                    {
                        this.Pause();
                    }
                }
            }
        }

        private void onGameover(object sender, EventArgs e)
        {
            if (this.State == xScreenState.Active)
            {
            }
        }

        public void Pause()
        {
            _pauseWidget.Show();
        }

        public void UnPause()
        {
            _pauseWidget.Hide();
        }

        public void RestoreAd()
        {
        }

        public override void Load()
        {
            if(!_isLoaded)
            {
                _assetManager.AddSpritesheet("ss_objects", "SSXML");
                _assetManager.AddSpritesheet("ss_desert", "SSXML");                

                // The HUD spritesheet name comes from the controller, so which sheet is loaded is
                // decided at load time.
                string hudName = gxController.GetHUDSpriteName();
                _assetManager.AddSpritesheet(hudName, "SSXML");

                _assetManager.AddTex("dots", "FarseerPhysics/Materials");
                _assetManager.AddTex("pavement", "FarseerPhysics/Materials");

                _assetManager.AddSoundFx("cash_fail", "Sounds");
                _assetManager.AddSoundFx("engine", "Sounds");
                _assetManager.AddSoundFx("explosion", "Sounds");
                _assetManager.AddSoundFx("whoosh", "Sounds");

                //gameplay theme
                Song theme = _contentManager.Load<Song>("Sounds/game_theme_0");
                _assetManager.Add("game_theme", theme);

                gxSoundManager.Instance.LoadAssets(_assetManager);

                // Level and camera setup comes after all assets are added, and the pause widget is
                // created after that.
                loadLevel();

                _pauseWidget = new gxPauseWidget();
                _isLoaded = true;
            }

        }

        public override void Unload()
        {
            base.Unload();

            // Releases the assets loaded through this screen's own content manager, then clears
            // the flag so the next Load reloads them.
            _assetManager.Unload();
            _isLoaded = false;

            gxSoundManager.Instance.UnloadGameTheme();
        }

        public void DoReplay()
        {
            // Replay only after game over: it reruns level and camera setup with the same camera,
            // then activates the level again.
            if(gxLevelManager.Instance.IsGameOver)
            {
                loadLevel();
                gxLevelManager.Instance.Activate();
            }
        }

        public override void PreviewActivate()
        {
            //fade out the background shade
            gxBackgroundScreen bg = xCore.Screens.BackgroundScreen as gxBackgroundScreen;
            // The shade is faded out only if it is fully faded in.
            if(bg.Shade.IsFadedIn)
            {
                bg.Shade.FadeOut();
            }

            base.PreviewActivate();
        }

        public override void Activate()
        {
            base.Activate();

            gxSoundManager.Instance.PlayGameTheme();

            gxLevelManager.Instance.Activate();
            gxAnalyticsManager.Instance.LogGameStarted();

        }

        public override void Suspend()
        {
            // Music is stopped only when the game owns the media player and it is playing, so
            // music the user started elsewhere is left alone.
            if (MediaPlayer.GameHasControl && MediaPlayer.State == MediaState.Playing)
            {
                MediaPlayer.Stop();
            }
            
            gxAnalyticsManager.Instance.LogGameFinished();

            base.Suspend();
        }

        private void loadLevel()
        {
            // Pending graphics are flushed before the level manager is set up again; both Load and
            // DoReplay come through here.
            xGraphics.Instance.Flush();
            gxLevelManager.Init(_camera, this);
            gxCameraManager.Init(_camera);
        }

        /// <summary>
        /// Sets the mode, forces Load on the registered game screen, then switches to it at once;
        /// if Load runs again, the loaded flag keeps assets from loading twice.
        /// </summary>
        public static void StartInstant(gxGameModes mode)
        {
            gxLevelManager.Mode = mode;

            var screen = (xCore.Screens["game"] as gxGameScreen);
            screen.Load();
            xCore.Screens.GotoNow("game");

        }
    }
}
