using System;
using System.Reflection;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace Dragonfly
{
	/// <summary>
	/// Static engine state. InitGraphics must run before InitEngine, because InitEngine reads
	/// Game.GraphicsDevice. Update and Draw need InitEngine (or InitEngineSL) first. Toasts and the
	/// FPS counter are optional and null-checked.
	/// </summary>
	public class xCore
	{
		/// <summary>
		/// Screen manager for game play
		/// </summary>
		public static xScreenManager Screens;

		/// <summary>
		/// Resolution manager - set device and game resolutions
		/// </summary>
		public static xResolution Resolution;

		/// <summary>
		/// Input manager for keyboard / mouse / gamepad
		/// </summary>
		public static xInputManager Input;

		/// <summary>
		/// Input manager for touch-screen
		/// </summary>
		public static xTouchInputManager TouchInput;

		/// <summary>
		/// Toast manager for onscreen notifications
		/// </summary>
		public static xToast Toast;

		/// <summary>
		/// Timer manager
		/// </summary>
		public static xTimerManager Timers;

		/// <summary>
		/// Game instance created by the framework
		/// </summary>
		public static Game Game;

		/// <summary>
		/// Core content manager used for core assets
		/// </summary>
		public static ContentManager CoreContent;

		/// <summary>
		/// Core asset manager used for core assets
		/// </summary>
		public static xAssetManager CoreAssets;

		/// <summary>
		/// SpriteBatch used for rendering
		/// </summary>
		public static SpriteBatch SpriteBatch;

		public static bool IsFPSCounterEnabled;

		public static GraphicsDevice GraphicsDevice;
		public static GameTime GameTime;
		public static Version Version;
		public static float ElapsedGameTime;
		/// <summary>
		/// Ratio of the frame time to 5 ms. At 60 fps, 0.01667 / 0.005 = 3.33. At the default 5 ms
		/// target step it is 1.
		/// </summary>
		public static float AdjustedElapsedGameTime; // Based on a TargetElapsedTime fixed at 200 fps
		public static float TotalGameTime;

		// Core settings from external source
		public static xSettings Settings = new xSettings();

		public static bool IsTrialMode;
		public static bool IsKeyboardAvailable;
		public static bool IsMouseAvailable;
		public static bool IsTouchAvailable;
		public static xPlatformType Platform;
		public static xPurchaseType PurchaseType;
		public static string UserID;

		#region Private Variables
		private static xFPSCounter _fpsCounter;
		#endregion


		#region Init
		/// <summary>
		/// Initialize graphics
		/// </summary>
		/// <param name="game">Game</param>
		/// <param name="content">Core Content Manager</param>
		/// <param name="graphics">Graphics Device Manager</param>
		public static void InitGraphics(
			Game game,
			ContentManager content, ref GraphicsDeviceManager graphics)
		{
			Game = game;
			CoreContent = content;
			// The caller's manager is replaced through the ref parameter. Settings are read here,
			// so change them before this call.
			graphics = new GraphicsDeviceManager(game);
			graphics.PreferredBackBufferWidth = Settings.BackBufferWidth;
			graphics.PreferredBackBufferHeight = Settings.BackBufferHeight;
			graphics.PreferMultiSampling = false;
			graphics.IsFullScreen = Settings.IsFullscreen;
			UserID = "not_set_android"; // temporary unique ID for IAP
			game.IsFixedTimeStep = Settings.IsFixedTimestep;
			game.TargetElapsedTime = Settings.TargetElapsedTime;
		}

		/// <summary>
		/// Initialize resolution scaling
		/// </summary>
		/// <param name="device">Graphics Device Manager</param>
		/// <param name="deviceWidth">Physical device width</param>
		/// <param name="deviceHeight">Physical device height</param>
		/// <param name="isFullscreen">Fullscreen status</param>
		/// <param name="gameWidth">Virtual game width</param>
		/// <param name="gameHeight">Virtual game height</param>
		public static void InitResolution(
			ref GraphicsDeviceManager device,
			int deviceWidth,
			int deviceHeight,
			bool isFullscreen,
			int gameWidth,
			int gameHeight)
		{
			Resolution = new xResolution(ref device);
			Resolution.SetDeviceResolution(deviceWidth, deviceHeight, isFullscreen);
			Resolution.SetVirtualResolution(gameWidth, gameHeight);
		}

		/// <summary>
		/// Initialize engine (v1.0); use this or Xna init at a minimum
		/// </summary>
		/// <param name="spriteBatch">SpriteBatch for rendering</param>
		public static void InitEngine(SpriteBatch spriteBatch)
		{
			// The version comes from the assembly that calls this overload, so call it from the
			// game assembly.
			InitEngine(spriteBatch, Assembly.GetCallingAssembly().GetName().Version, true);
		}

		/// <summary>
		/// Initialize engine (v1.0); use this or Xna init at a minimum
		/// </summary>
		/// <param name="spriteBatch">SpriteBatch for rendering</param>
		/// <param name="isTransitionEnabled"></param>
		public static void InitEngine(SpriteBatch spriteBatch, bool isTransitionEnabled)
		{
			string assemblyFullName = Assembly.GetCallingAssembly().FullName;
			// Assembly.FullName is "Name, Version=a.b.c.d, Culture=..., PublicKeyToken=...", so
			// the second comma field holds the version.
			string assemblyVersion = assemblyFullName.Split(',')[1].Replace("Version=", string.Empty);
			Version version = new Version(assemblyVersion);

			InitEngine(spriteBatch, version, isTransitionEnabled);
		}

		/// <summary>
		/// Initialize engine (v1.1; deprecated); use this or Xna init at a minimum
		/// </summary>
		/// <param name="spriteBatch">SpriteBatch for rendering</param>
		/// <param name="version">Game version</param>
		public static void InitEngine(SpriteBatch spriteBatch, Version version)
		{
			InitEngine(spriteBatch, version, true);
		}

		/// <summary>
		/// Initialize engine (v1.1; deprecated, use Settings instead); use this or Xna init at a minimum
		/// </summary>
		/// <param name="spriteBatch">SpriteBatch for rendering</param>
		/// <param name="version">Game version</param>
		/// <param name="isTransitionEnabled">Transitions enabled</param>
		public static void InitEngine(SpriteBatch spriteBatch, Version version, bool isTransitionEnabled)
		{
			Version = version;
			// The full InitEngine always sets WP7. InitEngineSL leaves Platform unchanged.
			Platform = xPlatformType.WP7;

			spriteBatch = new SpriteBatch(Game.GraphicsDevice);
			SpriteBatch = spriteBatch;
			GraphicsDevice = Game.GraphicsDevice;

			Timers = new xTimerManager();
			Input = new xInputManager();
			TouchInput = new xTouchInputManager();
			Screens = new xScreenManager(isTransitionEnabled);
			CoreAssets = new xAssetManager(CoreContent);
			// Core assets load through CoreContent, so InitGraphics must have supplied it.
			CoreAssets.AddTex("x_null", "Graphics");
		}

		/// <summary>
		/// This variant does not create a SpriteBatch or set GraphicsDevice or Platform. It also
		/// loads two core fonts.
		/// </summary>
		public static void InitEngineSL(Version version, bool isTransitionEnabled)
		{
			Version = version;

			Timers = new xTimerManager();
			Input = new xInputManager();
			TouchInput = new xTouchInputManager();
			Screens = new xScreenManager(isTransitionEnabled);
			CoreAssets = new xAssetManager(CoreContent);
			CoreAssets.AddFont("x_arial_12");
			CoreAssets.AddFont("x_arial_12b");
			CoreAssets.AddTex("x_null", "Graphics");
		}

		/// <summary>
		/// Initialize libraries for local save/load
		/// </summary>
		/// <param name="folderName">App-specific storage folder name; may be any user-defined name - shown in device storage settings panel</param>
		public static void InitStorage(string folderName)
		{

		}

		/// <summary>
		/// Initialize FPS display
		/// </summary>
		public static void InitFPSCounter()
		{
			_fpsCounter = new xFPSCounter();
		}

		/// <summary>
		/// Initialize Toasts
		/// </summary>
		/// <param name="fontName">Font name</param>
		/// <param name="assets">Asset manager with font</param>
		/// <param name="fontScale">Scale applied to font</param>
		public static void InitToasts(string fontName, xAssetManager assets, float fontScale)
		{
			SpriteFont font = assets.GetFont(fontName);
			Toast = new xToast(font, fontScale);
		}

		/// <summary>
		/// Initialize Toasts
		/// </summary>
		/// <param name="fontName">Font name</param>
		/// <param name="assets">Asset manager with font</param>
		public static void InitToasts(string fontName, xAssetManager assets)
		{
			InitToasts(fontName, assets, 1.0f);
		}

		/// <summary>
		/// Initialize Toasts
		/// </summary>
		/// <param name="font">Font</param>
		public static void InitToasts(SpriteFont font)
		{
			Toast = new xToast(font, 1.0f);
		}
		#endregion


		#region Update
		/// <summary>
		/// Update engine
		/// </summary>
		/// <param name="gt">Game timer</param>
		public static void Update(GameTime gt)
		{
			// Input is refreshed before Screens.Update so screens read this frame's state.
			GameTime = gt;
			ElapsedGameTime = (float)(gt.ElapsedGameTime.TotalSeconds);
			TotalGameTime = (float)(gt.TotalGameTime.TotalSeconds);
			// The 0.005 divisor matches the 5 ms default of xSettings.TargetElapsedTime.
			AdjustedElapsedGameTime = ElapsedGameTime / 0.005f; // 200 fps

			Timers.Update();
			Input.Update();
			TouchInput.Update();
			if (Toast != null)
				Toast.Update();
			Screens.Update();
			if (_fpsCounter != null)
				_fpsCounter.Update();
		}

		/// <summary>
		/// Unlike Update, this leaves GameTime unchanged. Only the float timings are set.
		/// </summary>
		public static void UpdateSL(float elapsed, float total)
		{
			ElapsedGameTime = elapsed;
			TotalGameTime = total;
			AdjustedElapsedGameTime = ElapsedGameTime / 0.005f; // 200 fps

			Timers.Update();
			Input.Update();
			TouchInput.Update();
			if (Toast != null)
				Toast.Update();
			Screens.Update();
			if (_fpsCounter != null)
				_fpsCounter.Update();
		}

		/// <summary>
		/// Draw engine
		/// </summary>
		public static void Draw()
		{
			Screens.Draw();
			if (IsFPSCounterEnabled && _fpsCounter != null)
				_fpsCounter.Draw();
		}

		/// <summary>
		/// Event handler for when device changed orientation
		/// </summary>
		public static event EventHandler OrientationChanged;

		public static void OnOrientationChanged()
		{
			// Raised with null sender and null args. Nothing happens when no handler is attached.
			if (OrientationChanged != null)
				OrientationChanged(null, null);
		}
		#endregion


		#region Utility
		public static System.Globalization.CultureInfo Culture
		{
			// Invariant culture keeps number formatting and parsing the same on every device
			// locale.
			get { return System.Globalization.CultureInfo.InvariantCulture; }
		}

		/// <summary>
		/// Called when player leaves the game
		/// </summary>
		public static void BeginExit()
		{
			// The focused screen is suspended before the game is asked to exit.
			Screens.FocusedScreen.Suspend();
			Game.Exit();
		}

		/// <summary>
		/// Returns the full version string
		/// </summary>
		/// <returns>String</returns>
		public static string GetVersionInfoFull()
		{
			return Version.ToString();
		}

		/// <summary>
		/// Returns Major.Minor Build RRevision, prefixed by given string
		/// </summary>
		/// <returns>String</returns>
		public static string GetVersionInfoVerbose(string prefix)
		{
			return prefix + Version.Major + "." + Version.Minor + " Build " + Version.Build + " R" + Version.Revision;
		}

		/// <summary>
		/// Returns Major.Minor Build RRevision
		/// </summary>
		/// <returns>String</returns>
		public static string GetVersionInfoVerbose()
		{
			return GetVersionInfoVerbose("ver. ");
		}

		/// <summary>
		/// Returns major/minor strings
		/// </summary>
		/// <returns>String</returns>
		public static string GetVersionInfoSuccinct(string prefix)
		{
			return prefix + Version.Major + "." + Version.Minor;
		}

		/// <summary>
		/// Returns major/minor strings
		/// </summary>
		/// <returns>String</returns>
		public static string GetVersionInfoSuccinct()
		{
			return GetVersionInfoSuccinct("ver. ");
		}
		#endregion
	}

	/// <summary>
	/// Used for collision measurements and gravity calcs (which require meters)
	/// </summary>
	public class xGlobals
	{
		/// <summary>
		/// 100 pixels make one meter. Divide pixel distances by this before physics.
		/// </summary>
		public const int PixelsToMeters = 100;
		public static Rectangle ScreenDimensions =
			new Rectangle();
	}

	/// <summary>
	/// Core settings for all platforms
	/// </summary>
	public class xSettings
	{
		/// <summary>
		/// Resolution of the screen on which game is running
		/// </summary>
		public int ScreenResolutionX;

		/// <summary>
		/// Resolution of the screen on which game is running
		/// </summary>
		public int ScreenResolutionY;

		/// <summary>
		/// Preferred back buffer width applied at startup
		/// </summary>
		public int BackBufferWidth = 1280;

		/// <summary>
		/// Preferred back buffer height applied at startup
		/// </summary>
		public int BackBufferHeight = 720;

		/// <summary>
		/// Resolution against which game is designed to run
		/// </summary>
		public int BaseResolutionX = 800;

		/// <summary>
		/// Resolution against which game is designed to run
		/// </summary>
		public int BaseResolutionY = 480;

		/// <summary>
		/// Applied to game at startup to fix the timestep
		/// </summary>
		public bool IsFixedTimestep = true;

		/// <summary>
		/// Applied to game at startup to control framerate
		/// </summary>
		public TimeSpan TargetElapsedTime = TimeSpan.FromMilliseconds(5.0);

		/// <summary>
		/// Show game in fullscreen or windowed mode
		/// </summary>
		public bool IsFullscreen = true;

		/// <summary>
		/// True means platform requires saving data
		/// </summary>
		public bool IsStorageRequired;

		/// <summary>
		/// Auto mute music and sfx for dev
		/// </summary>
		public bool IsMuted;
	}
}
