/*
 * Runs one play session of a side-scrolling vehicle game on a Farseer physics world. The
 * constructor builds the world with weak gravity and fewer solver iterations, and sets up the HUD
 * text sprites. Update steps the world, updates the vehicle and controller, and measures any jump
 * in progress. Jump state moves through three flags. The start callback records the body position,
 * Update turns the distance travelled into metres, and the success or fail callbacks score the
 * jump, animate sprites and clear the flags. When the vehicle is immobilized, the totals are
 * scaled, recorded, saved and sent, and Gameover is raised.
 */
using System;
using System.Collections.Generic;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using System.Net;

namespace RenviRen
{
    /// <summary>
    /// Update dereferences _vehicle and _controller without null checks, so both must be assigned
    /// before the first Update call.
    /// </summary>
    public class gxGameMode
    {
        // assets
        protected Texture2D _terrainTex;
        /// <summary>
        /// Both sound instances stay null when the level manager is in Menu mode, because the
        /// constructor only creates them outside that mode.
        /// </summary>
        protected SoundEffectInstance _cashSuccessSoundEffect;
        protected SoundEffectInstance _cashFailSoundEffect;
        /// <summary>
        /// Six sprites are created, but this class only gives text to and draws index 1, which
        /// holds the running cash total.
        /// </summary>
        protected List<xTextSprite> _miscSprites = new List<xTextSprite>();
        /// <summary>
        /// Index 0 is the large black headline and index 1 the smaller gray line beneath it; both
        /// slide in from the left and reverse automatically.
        /// </summary>
        protected xAnimatedTextSprite[] _levelSprites = new xAnimatedTextSprite[2];
        /// <summary>
        /// Indices 0 and 1 hold the live jump distance and its "jump" label, which slide in from
        /// the right. Index 2 holds the cash or fail result and index 3 the flip bonus, which both
        /// slide in from the left.
        /// </summary>
        protected xAnimatedTextSprite[] _jumpSprites = new xAnimatedTextSprite[4];

        // core mechanics
        protected World _world;
        protected gxVehicle _vehicle;
        protected gxController _controller;

        // score
        protected xTextSprite _distSprite;
        protected gxGameoverWidget _gameoverWidget;
        protected gxGameMetrics _metrics;

        // game process
        protected bool _isGameOver;
        protected bool _isJumpStarted;
        protected bool _isJumpActive;
        protected bool _isJumpMessageVisible;
        /// <summary>
        /// Game-over distance is measured from this X value and divided by 10.
        /// </summary>
        protected float _vehicleStartPoint;
        /// <summary>
        /// Read once from the profile at construction and applied only to the totals at game over.
        /// </summary>
        protected float _cashMultiplier;

        // jump
        protected int _jumpDistance;
        protected int _totalCashEarned;
        protected int _totalBonusCashEarned;
        /// <summary>
        /// Gravity points along positive Y, so +Y is downward in this world.
        /// </summary>
        protected const float _gravityAmount = 4.5f; // normal gravity = 9.8
        protected const float _jumpCashMultiplier = 0.25f;
        protected Vector2 _jumpStartPosition;
        protected Vector2 _v1;
        protected Vector2 _v2;

        // camera
        protected xCamera2D _camera;

        // ui overlay
        protected xNullSprite _heightSprite;

        /// <summary>
        /// Raised once from onVehicleImmobilized, with null event args.
        /// </summary>
        public event System.EventHandler Gameover;
        public World World { get { return _world; } }
        public gxVehicle Vehicle { get { return _vehicle; } }
        public gxController Controller { get { return _controller; } }
        public bool IsGameActive { get; set; }
        public bool IsGameOver { get { return _isGameOver; } }
        /// <summary>
        /// Sits 1200 units behind the vehicle's X position.
        /// </summary>
        public float ViewLimit { get { return _vehicle.Position.X - 1200.0f; } }
        public virtual float VehicleHeight { get { return 0.0f; } }
        public virtual float CameraHeight { get { return 0.0f; } }

        public gxGameMode(xCamera2D camera, xAssetManager assets)
        {
            _camera = camera;

            // Static terrain-segment state is reset before the new world and its terrain are
            // built.
            gxTerrainSegment.Reset();

            // Reduced iterations because it seems sufficient for this game
            Settings.PositionIterations = 3;
            Settings.VelocityIterations = 4;
            Settings.TOIPositionIterations = 1;
            Settings.TOIVelocityIterations = 1;

            // physics world
            _world = new World(new Vector2(0.0f, _gravityAmount));

            // reserve sprite placements
            float right = xCore.Settings.BackBufferWidth;

            // ui
            _distSprite = new xTextSprite("mainfont_48", gxAssets.Common);
            _distSprite.HorizontalAlignment = xHorizontalAlignment.Right;
            _distSprite.VerticalAlignment = xVerticalAlignment.Top;
            _distSprite.Layer = 0.5f;
            _distSprite.Scale = 0.8f;
            _distSprite.Color = Color.Black;
            _distSprite.Position = new Vector2(right - 20, 10.0f);

            _miscSprites.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            _miscSprites.Add(new xTextSprite("mainfont_24", gxAssets.Common));
            _miscSprites.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            _miscSprites.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            _miscSprites.Add(new xTextSprite("mainfont_36", gxAssets.Common));
            _miscSprites.Add(new xTextSprite("mainfont_36", gxAssets.Common));

            for (int i = 0; i < _levelSprites.Length; i++)
            {
                if (i == 0) { _levelSprites[i] = new xAnimatedTextSprite("mainfont_48", gxAssets.Common, xBezier2D.EaseIn, 0.25f); }
                else { _levelSprites[i] = new xAnimatedTextSprite("mainfont_36", gxAssets.Common, xBezier2D.EaseIn, 0.25f); }

                _levelSprites[i].HorizontalAlignment = xHorizontalAlignment.Left;
                _levelSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _levelSprites[i].Color = (i == 0) ? Color.Black : Color.Gray;
                _levelSprites[i].Layer = 0.8f;
                _levelSprites[i].Scale = 1.0f;
                // With auto-reverse on, each level sprite slides back out 3 seconds after
                // arriving.
                _levelSprites[i].ReverseDelay = 3.0f;
                _levelSprites[i].IsAutoReverseEnabled = true;
            }

            for (int i = 0; i < _jumpSprites.Length; i++)
            {
                if (i == 0)
                {
                    _jumpSprites[i] = new xAnimatedTextSprite("mainfont_48", gxAssets.Common, xBezier2D.EaseIn, 0.25f);
                    // Only sprite 0 subscribes to Entered, so its position alone decides whether
                    // the jump message counts as visible.
                    _jumpSprites[i].Entered += onJumpSpriteAnimationCompleted;
                }
                else
                {
                    _jumpSprites[i] = new xAnimatedTextSprite("mainfont_36", gxAssets.Common, xBezier2D.EaseIn, 0.25f);
                }

                _jumpSprites[i].HorizontalAlignment = xHorizontalAlignment.Right;
                _jumpSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
                _jumpSprites[i].Color = (i == 0) ? Color.Black : Color.Gray;
                _jumpSprites[i].Layer = 0.8f;
                _jumpSprites[i].Scale = 1.0f;
                // Sprite 1 is the fixed "jump" label. The others get text later: the distance, the
                // cash result or the bonus.
                _jumpSprites[i].Text = (i == 1) ? "jump" : string.Empty;
            }

            // These settings override the loop's right alignment and colours for the two
            // left-entering result sprites, and set a 1-second auto-reverse.
            _jumpSprites[2].HorizontalAlignment = xHorizontalAlignment.Left;
            _jumpSprites[2].Color = Color.Gray;
            _jumpSprites[2].IsAutoReverseEnabled = true;
            _jumpSprites[2].ReverseDelay = 1.0f;

            _jumpSprites[3].HorizontalAlignment = xHorizontalAlignment.Left;
            _jumpSprites[3].Color = Color.OrangeRed;
            _jumpSprites[3].IsAutoReverseEnabled = true;
            _jumpSprites[3].ReverseDelay = 1.0f;

            _miscSprites[1].Text = "$0";

            if (gxLevelManager.Mode != gxGameModes.Menu)
            {
                _cashSuccessSoundEffect = ((SoundEffect)assets.Get("whoosh")).CreateInstance();
                _cashFailSoundEffect = ((SoundEffect)assets.Get("cash_fail")).CreateInstance();
            }

            // marker used for debug rendering of the vehicle position
            _heightSprite = new xNullSprite();
            _heightSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _heightSprite.VerticalAlignment = xVerticalAlignment.Top;
            _heightSprite.Width = 5;
            _heightSprite.Height = 10;
            _heightSprite.Layer = 0.1f;
            _heightSprite.Color = Color.Red;

            // Outside Menu mode these objects are created here. In Menu mode they stay null, yet
            // the jump callbacks, onVehicleImmobilized and the game-over branch of Update all use
            // them.
            if (gxLevelManager.Mode != gxGameModes.Menu)
            {
                _metrics = new gxGameMetrics();
                _gameoverWidget = new gxGameoverWidget(_metrics);
            }

            _cashMultiplier = gxProfile.Instance.GetCashMultiplier();
        }

        public virtual void Update()
        {
            // The world is stepped first so the vehicle, controller and jump measurement all read
            // this frame's physics state.
            _world.Step(xCore.ElapsedGameTime);

            _vehicle.Update();

            // The debug marker follows the vehicle, drawn 50 units to its left.
            _heightSprite.Position = _vehicle.Position;
            _heightSprite.Position.X -= 50;

            _controller.Update();

            if (_isJumpStarted)
            {
                _v1 = _vehicle.MainBody.Position;
                // The result is start minus current; only its length is used, so the direction
                // does not matter.
                Vector2.Subtract(ref _jumpStartPosition, ref _v1, out _v1);

                _jumpDistance = (int)(_v1.Length() * 10.0f);

                // The assignment runs on every frame of a started jump, so _isJumpActive turns
                // true only after more than 25 metres (2.5 physics units). The success and fail
                // callbacks score a jump only when this flag is set.
                if (_isJumpActive = (_jumpDistance > 25.0f))
                {
                    // The slide-in starts once per jump, and only while the vehicle is more than 2
                    // high. The base VehicleHeight always returns 0, so the slide-in never starts
                    // unless an override returns more.
                    if (!_isJumpMessageVisible && VehicleHeight > 2.0f)
                    {
                        startJumpSpriteEnterAnimation();
                    }

                    // For example, 1234 displays as "1,234m" with a comma-grouping culture;
                    // distances here are always above 25, so the text is never empty.
                    _jumpSprites[0].Text = _jumpDistance.ToString("#,###m", xCore.Culture);
                }
            }

            _levelSprites[0].Update();
            _levelSprites[1].Update();
            _jumpSprites[0].Update();
            _jumpSprites[1].Update();
            _jumpSprites[2].Update();
            _jumpSprites[3].Update();

            // The widget only exists outside Menu mode, so game over must not be reached in Menu
            // mode.
            if (_isGameOver) { _gameoverWidget.Update(); }
        }

        public virtual void DrawBackground(SpriteBatch sb)
        {
        }

        public virtual void DrawVehicle(SpriteBatch sb)
        {
            _vehicle.Draw(sb);
        }

        public virtual void DrawDebug(SpriteBatch sb)
        {
            _heightSprite.Draw(sb);
        }

        public virtual void DrawControllerUI(SpriteBatch sb)
        {
            if (_controller != null)
            {
                _controller.Draw(sb);
            }
        }

        public virtual void DrawControllerGraphics(ref Matrix proj, ref Matrix view)
        {
        }

        public virtual void DrawOverlay(SpriteBatch sb)
        {
            // Distance and cash total are drawn every frame; the game-over widget sits between
            // them and the animated sprites.
            _distSprite.Draw(sb);
            _miscSprites[1].Draw(sb);

            if (_isGameOver) { _gameoverWidget.Draw(sb); }

            _levelSprites[0].Draw(sb);
            _levelSprites[1].Draw(sb);

            // The distance and label sprites are drawn only while the message flag is set. The
            // result sprites 2 and 3 are always drawn and rely on their animation positions for
            // visibility.
            if (_isJumpMessageVisible)
            {
                _jumpSprites[0].Draw(sb);
                _jumpSprites[1].Draw(sb);
            }

            _jumpSprites[2].Draw(sb);
            _jumpSprites[3].Draw(sb);
        }

        public virtual void DrawBroken()
        {
            if (_vehicle.IsBroken)
            {
                _vehicle.DrawBrokenParts();
            }

            // Line elements are drawn with the camera matrices after any broken-part geometry has
            // been queued.
            xGraphics.Instance.DrawLineElements(ref _camera.ProjMatrix, ref _camera.ViewMatrix);
        }

        public virtual void DrawTerrain()
        {
            // Solid elements are drawn before the textured terrain elements.
            xGraphics.Instance.DrawSolidElements(ref _camera.ProjMatrix, ref _camera.ViewMatrix);
            xGraphics.Instance.DrawTextureElements(ref _camera.ProjMatrix, ref _camera.ViewMatrix, _terrainTex);
        }

        protected void onJumpSpriteAnimationCompleted(object sender, EventArgs e)
        {
            // Entered fires when an animation finishes. After the exit animation the sprite sits
            // at X 1200, so the flag clears. After the enter animation it sits at back-buffer
            // width minus 20, so the flag stays set only when that is below 1100.
            _isJumpMessageVisible = _jumpSprites[0].Position.X < 1100.0f;
        }

        protected void onVehicleJumpStarted(object sender, EventArgs e)
        {
            // The jump is measured from the main body's position at this moment.
            _jumpStartPosition = _vehicle.MainBody.Position;
            _isJumpStarted = true;
        }

        protected void onVehicleJumpFailed(object sender, EventArgs e)
        {
            // While the cash sprite is still animating, the callback returns at once and leaves
            // _isJumpStarted set, so distance keeps accumulating from the old start.
            if (_jumpSprites[2].IsActive) { return; }

            // A failure is logged and announced only for a jump that passed the 25-metre threshold
            // and whose message was shown.
            if (_isJumpActive && _isJumpMessageVisible)
            {
                _metrics.LogFail();
                _jumpSprites[2].Text = "jump fail!";
                startJumpCashSpriteEnterAnimation();
                startJumpSpriteExitAnimation();

                if (gxSoundManager.Instance.IsSoundFxEnabled)
                {
                    // Effect volume is half the current media player volume.
                    _cashFailSoundEffect.Volume = 0.5f * MediaPlayer.Volume;
                    _cashFailSoundEffect.Play();
                }
            }

            // Resetting the start position and both flags ends the jump, so the next one starts
            // fresh from the start callback.
            _jumpStartPosition = _vehicle.MainBody.Position;
            _isJumpStarted = false;
            _isJumpActive = false;
        }

        protected void onVehicleJumpSuccess(object sender, EventArgs e)
        {
            if (_jumpSprites[2].IsActive) { return; }

            if (_isJumpActive && _isJumpMessageVisible)
            {
                // Example: 430 m × 0.25 = 107, and 107 % 25 = 7, so the award is 100. Any jump
                // under 100 m earns 0.
                int cash = (int)(_jumpDistance * _jumpCashMultiplier);
                cash -= (cash % 25);   // truncate to the nearest 25

                _totalCashEarned += cash;
                _metrics.LogJump(_jumpDistance);

                _jumpSprites[2].Text = cash.ToString("$#,###", xCore.Culture) + " earned";
                startJumpCashSpriteEnterAnimation();
                startJumpSpriteExitAnimation();

                // Bonus is 100 per flip with the count clamped to 1–20, so at most 2000 per jump;
                // metrics still receive the unclamped rotation count.
                if (_vehicle.NumRotations > 0)
                {
                    int flips = _vehicle.NumRotations;
                    flips = MathHelper.Clamp(flips, 1, 20);

                    int bonusCash = 100 * flips;
                    _totalBonusCashEarned += bonusCash;
                    _metrics.LogFlip(_vehicle.NumRotations);

                    _vehicle.RegisterSuccessfulFlip();

                    _jumpSprites[3].Text = bonusCash.ToString("$#,###", xCore.Culture) + " bonus!";
                    startJumpBonusSpriteEnterAnimation();
                }

                // The HUD total is base plus bonus cash, before the profile multiplier is applied.
                _miscSprites[1].Text = (_totalCashEarned + _totalBonusCashEarned).ToString("$#,###", xCore.Culture);

                if (gxSoundManager.Instance.IsSoundFxEnabled)
                {
                    _cashSuccessSoundEffect.Volume = 0.5f * MediaPlayer.Volume;
                    _cashSuccessSoundEffect.Play();
                }
            }

            _jumpStartPosition = _vehicle.MainBody.Position;
            _isJumpStarted = false;
            _isJumpActive = false;
        }

        protected virtual void onVehicleImmobilized(object sender, EventArgs e)
        {
            _isGameOver = true;
            // Example: start at X 100, stopped at X 5100, gives a distance of 500.
            _metrics.Distance = (int)((_vehicle.Position.X - _vehicleStartPoint) / 10.0f);
            _metrics.SetCash(_totalCashEarned, _totalBonusCashEarned);

            // Example: 300 base cash, 200 bonus and a multiplier of 1.5 give updatedCash 750 and
            // updatedBonus 300, so the metrics receive 450 and 300. Integer casts truncate each
            // product separately.
            int updatedCash = (int)((_totalCashEarned + _totalBonusCashEarned) * _cashMultiplier);
            int updatedBonus = (int)(_totalBonusCashEarned * _cashMultiplier);
            _gameoverWidget.TriggerAnimation(_vehicle.GameoverReason, updatedCash);
            _metrics.SetCash(updatedCash - updatedBonus, updatedBonus);

            // Metrics are recorded and saved locally before the network submission, so a failed
            // send does not lose the score.
            gxProfile.Instance.RecordMetrics(_vehicle.Type, _metrics);
            gxProfile.Instance.SaveScore(_metrics);
            SendScoreToServer();

            if (Gameover != null) { Gameover(this, null); }
        }

        public virtual void Activate()
        {
        }

        public virtual void Dispose()
        {
            if (_gameoverWidget != null) { _gameoverWidget.Dispose(); }
        }

        public virtual void SendScoreToServer()
        {
            // When the nickname is still "anonymous", the player is asked for one and this call
            // sends nothing.
            if (gxProfile.Instance.Nickname == "anonymous")
            {
                gxLevelManager.Instance.RequestNickname();
            }
            else
            {
                gxWeb.Instance.SendScore(_metrics, new AsyncCallback(sendScoreCallback));
            }
        }

        /// <summary>
        /// Assumes the async state is the HttpWebRequest that started the call. The response is
        /// disposed at once and unread, and any exception from ending the request is swallowed.
        /// </summary>
        private void sendScoreCallback(IAsyncResult result)
        {
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)result.AsyncState;

                using HttpWebResponse webResponse = (HttpWebResponse)webRequest.EndGetResponse(result);
            }
            catch (Exception)
            {
            }
        }

        protected virtual void physicsPreSolve(Contact contact, ref FarseerPhysics.Collision.Manifold oldManifold)
        {
        }

        protected void startJumpCashSpriteEnterAnimation()
        {
            // The cash result slides from off-screen left (X -400) to X 20 at height 240; the
            // bonus uses 290, just below it.
            _jumpSprites[2].StartPosition = new Vector2(-400.0f, 240.0f);
            _jumpSprites[2].EndPosition = new Vector2(20.0f, 240.0f);
            _jumpSprites[2].BeginAnimation();
        }

        protected void startJumpBonusSpriteEnterAnimation()
        {
            _jumpSprites[3].StartPosition = new Vector2(-400.0f, 290.0f);
            _jumpSprites[3].EndPosition = new Vector2(20.0f, 290.0f);
            _jumpSprites[3].BeginAnimation();
        }

        protected void startJumpSpriteEnterAnimation()
        {
            int right = xCore.Settings.BackBufferWidth;
            int bottom = xCore.Settings.BackBufferHeight;

            // Both sprites start just off the right side at X 1200 and stop 20 pixels from the
            // right edge, 50 pixels apart vertically.
            _jumpSprites[0].StartPosition = new Vector2(1200.0f, 200.0f);
            _jumpSprites[1].StartPosition = new Vector2(1200.0f, 250.0f);

            _jumpSprites[0].EndPosition = new Vector2(right - 20, 200.0f);
            _jumpSprites[1].EndPosition = new Vector2(right - 20, 250.0f);

            _jumpSprites[0].BeginAnimation();
            _jumpSprites[1].BeginAnimation();

            // The flag is set immediately so that Update does not restart this animation on the
            // next frame.
            _isJumpMessageVisible = true;
        }

        protected void startJumpSpriteExitAnimation()
        {
            int right = xCore.Settings.BackBufferWidth;
            int bottom = xCore.Settings.BackBufferHeight;

            // These are the enter positions reversed. The visibility flag is cleared only when the
            // Entered callback later sees sprite 0 back at X 1200.
            _jumpSprites[0].EndPosition = new Vector2(1200.0f, 200.0f);
            _jumpSprites[1].EndPosition = new Vector2(1200.0f, 250.0f);

            _jumpSprites[0].StartPosition = new Vector2(right - 20, 200.0f);
            _jumpSprites[1].StartPosition = new Vector2(right - 20, 250.0f);

            _jumpSprites[0].BeginAnimation();
            _jumpSprites[1].BeginAnimation();
        }

        protected void startLevelSpriteEnterAnimation()
        {
            // The level lines slide from X -400 to X 20 at heights 120 and 180; auto-reverse later
            // returns them.
            _levelSprites[0].StartPosition = new Vector2(-400.0f, 120.0f);
            _levelSprites[1].StartPosition = new Vector2(-400.0f, 180.0f);

            _levelSprites[0].EndPosition = new Vector2(20.0f, 120.0f);
            _levelSprites[1].EndPosition = new Vector2(20.0f, 180.0f);

            _levelSprites[0].BeginAnimation();
            _levelSprites[1].BeginAnimation();
        }

        protected void startLevelSpriteExitAnimation()
        {
            // This swaps the enter positions so both lines slide back off-screen to the left.
            _levelSprites[0].EndPosition = new Vector2(-400.0f, 120.0f);
            _levelSprites[1].EndPosition = new Vector2(-400.0f, 180.0f);

            _levelSprites[0].StartPosition = new Vector2(20.0f, 120.0f);
            _levelSprites[1].StartPosition = new Vector2(20.0f, 180.0f);

            _levelSprites[0].BeginAnimation();
            _levelSprites[1].BeginAnimation();
        }
    }
}
