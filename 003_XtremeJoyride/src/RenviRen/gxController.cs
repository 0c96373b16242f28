/*
 * Turns player input into vehicle rotation, nitro and pause actions, and draws the dashboard:
 * speed, nitro and fuel needles, a speed readout, health icons and fuel warnings. Create picks a
 * HUD description and a derived controller by vehicle type. The base constructor builds the
 * buttons, text, health icons and either touch rotate buttons or an accelerometer, and the derived
 * constructor then adds the HUD graphic and needles. Each frame, Update calls updateCommon to
 * advance the damage, heartbeat, fuel-blink and rotate-ramp state before setting needle angles,
 * and Draw renders the result. Input arrives through button and sensor events, which act only
 * while the screen is active and the level is in play.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Devices.Sensors;
using Dragonfly;
using RenviRenContentData;

namespace RenviRen
{
	#region gxController

	/// <summary>
	/// The default controller for a vehicle for this game.  The controller handles touch
	/// actions, accelerometer inputs, head-up display drawing and needle updating,
	/// as well as user feedback such as damage absorption.
	/// </summary>
	public class gxController : IController
	{
		#region Fields (25)

		protected gxGameScreen _gameScreen;

		// we need these since the gyroscope is not available on the Zune --
		// the accelerometer is used intead
		private Accelerometer _accelerometer;
		/// <summary>
		/// Only the sign changes after construction, in adjustOrientation, and the magnitude is
		/// kept. It scales the raw Y reading, while the torque's own sign comes from
		/// _maxRotateTorque.
		/// </summary>
		private float _accelerometerMod = -0.01f;

		// we need to modulate the touch when trying to rotate to smooth out
		// player actions so they're not too sensitive
		private float _touchMod = 1.25f;

		// Buttons
		protected xSpriteTouchButton _menuButton;

		// Damage sprites
		protected xSprite[] _healthSprites;

		// HUD sprites & displayed values
		protected xSprite _hudBaseSprite;
		protected xSprite _hudSprite;
		/// <summary>
		/// Index 0 is the speed needle, 1 the nitro needle and 2 the regular fuel needle, matching
		/// Update. The derived constructors must fill all three, because Draw and Update use them
		/// unchecked.
		/// </summary>
		protected xSprite[] _needleSprites = new xSprite[3];
		protected xTextSprite _speedSprite;
		/// <summary>
		/// Index 0 is the low-fuel line, which updateCommon later retexts as the disabled notice.
		/// Index 1 is the empty-tank line.
		/// </summary>
		protected xTextSprite[] _gasSprites = new xTextSprite[2];
		protected xTouchButton _nitroButton;

		// main body of the hud, full hud display is only this size
		// in the middle of landscape mode
		protected Vector2 _halfDims;
		/// <summary>
		/// Speed needle angle, in radians, at zero speed.
		/// </summary>
		protected const float _needleStart = 2.2f;
		protected const float _nitroScale = 1f;

		// torque factor applied to touch and accelerometer input; basically
		// this controls how rapidly the player is able to apply a rotation to
		// their vehicle.  The higher the value, the faster the vehicle will
		// rotate, so this value inversely corresponds to how forgiving the
		// controls are (and likewise what type of player they are best suited for).
		protected float _maxRotateTorque = -2.5f;

		// the rotation buttons( left & right) ramp up to full rotation
		// after being held down for a certain amount of time
		protected float[] _rotateMod = new float[2];

		// for calculating rotation
		protected xSpriteTouchButton[] _rotateButtons = new xSpriteTouchButton[2];

		// for calculating input scaling
		protected float _referenceMass = 1f;

		// Positioning
		protected Vector2 _nitroSpritePosition = new Vector2( 300, 470 );

		/// <summary>
		/// Unit vector from the screen centre to the last touch handled by onNitroButtonTriggered.
		/// </summary>
		protected Vector2 _touchDirection;

		// vehicle
		protected gxVehicle _vehicle;
		/// <summary>
		/// Speed at which the speed needle has swept three quarters of a turn; see Update.
		/// </summary>
		protected float _vehicleSpeedDivisor = 25f;

		// Damage
		protected xTimer _damageTimer;
		protected xTimer _heartbeatTimer;
		/// <summary>
		/// Alternates between 0, the pulse phase in which the last icon swells, and 1, the rest
		/// phase at normal size.
		/// </summary>
		protected int _heartbeatMode;
		/// <summary>
		/// _targetHealth is the health being animated toward; _activeHealth is what the icons show
		/// until the damage timer completes; _maxHealth bounds the icon loops.
		/// </summary>
		protected int _targetHealth;
		protected int _activeHealth;
		protected int _maxHealth;
		/// <summary>
		/// Seconds gathered for the low-fuel blink, reset after each full second.
		/// </summary>
		protected float _gasSpriteFlickerTime;
		#endregion Fields

		#region Properties (2)

		/// <summary>
		/// Gets the name of the Head-Up Display spritesheet
		/// </summary>
		public static string GetHUDSpriteName()
		{
			return "ss_huds";
		}

		/// <summary>
		/// Gets the folder of the HUD descriptions
		/// </summary>
		public static string GetHUDFolder()
		{
			string str = String.Empty;

			// Create combines this fixed folder into paths such as HUDs/800/hud_0.
			str = "800/";

			return str;
		}
		#endregion Properties

		#region Methods (25)

		// Constructors (1) 

		/// <summary>
		/// Creates the controller for the given vehicle, setting up the buttons,
		/// HUD sprites, health display and the rotation input.
		/// </summary>
		public gxController( gxVehicle vehicle, xScreen screen )
		{
			// The cast throws for any screen that is not a gxGameScreen; the input handlers read
			// State from it and call Pause on it.
			_gameScreen = (gxGameScreen)screen;

			xSpritesheet commonSheet = screen.SharedAssets.GetSpritesheet( "ss_common" );

			_menuButton = new xSpriteTouchButton( "button_pause", commonSheet, screen );
			_menuButton.ConvertToTouch();
			_menuButton.HorizontalAlignment = xHorizontalAlignment.Left;
			_menuButton.VerticalAlignment = xVerticalAlignment.Top;
			_menuButton.Enable( Color.White );
			_menuButton.Position = new Vector2( 20f, 20f );
			_menuButton.Released += new EventHandler( onMenuButtonReleased );

			int width = xCore.Settings.BackBufferWidth;
			int height = xCore.Settings.BackBufferHeight;

			_halfDims = new Vector2( width * 0.5f, height * 0.5f );

			// extend the pause hit area to the screen corner
			int hitWidth = _menuButton.Sprite.SourceRectangle.Width + 20;
			int hitHeight = _menuButton.Sprite.SourceRectangle.Height + 20;
			int menuX = (int)_menuButton.Position.X;
			int menuY = (int)_menuButton.Position.Y;
			// Stretches the pause hit area from the screen corner to 20 pixels past the sprite, so
			// it is easier to hit; e.g. a 60-pixel sprite at 20 gives 100 on both axes.
			_menuButton.SetHitRect( 0, 0, menuX + hitWidth, menuY + hitHeight );

			_vehicle = vehicle;

			_hudBaseSprite = xSprite.CreateFromSpritesheet( "ui_hud_base", GetHUDSpriteName(), screen.LocalAssets );
			_hudBaseSprite.HorizontalAlignment = xHorizontalAlignment.Center;
			_hudBaseSprite.VerticalAlignment = xVerticalAlignment.Bottom;
			_hudBaseSprite.Layer = 0.95f;
			_hudBaseSprite.Position = new Vector2( width * 0.5f, height + 5f );

			_speedSprite = new xTextSprite( "mainfont_24", gxAssets.Common );
			_speedSprite.HorizontalAlignment = xHorizontalAlignment.Center;
			_speedSprite.VerticalAlignment = xVerticalAlignment.Bottom;
			_speedSprite.Layer = 0.7f;
			_speedSprite.Scale = 0.8f;
			_speedSprite.Color = Color.Black;
			_speedSprite.Text = "0";
			// Fixed coordinates are converted by TransformForResolution; the derived controllers
			// move this sprite again.
			_speedSprite.Position = new Vector2( 400f, 470f );
			_speedSprite.TransformForResolution();

			// Both fuel warnings share a position; drawHealthSprites decides which ones appear,
			// and updateCommon decides their colours.
			for ( int i = 0; i < 2; i++ )
			{
				_gasSprites[i] = new xTextSprite( "mainfont_36", gxAssets.Common );
				_gasSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
				_gasSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
				_gasSprites[i].Layer = 0.7f;
				_gasSprites[i].Color = Color.DarkRed;
				_gasSprites[i].Text = ( i == 0 ) ? "low gas" : "out of gas!";
				_gasSprites[i].Position = new Vector2( 400f, 140f );
				_gasSprites[i].TransformForResolution();
			}

			// Touch mode gets two on-screen rotate buttons, and any other control type uses tilt,
			// so only one of _rotateButtons and _accelerometer is created. Other code checks the
			// control type or null before using them.
			if ( gxLevelManager.Control == gxControlType.Touch )
			{
				for ( int i = 0; i < 2; i++ )
				{
					_rotateButtons[i] = new xSpriteTouchButton( "button_rotate", commonSheet, screen );
					_rotateButtons[i].ConvertToTouch();
					_rotateButtons[i].HorizontalAlignment = ( i == 0 ) ? xHorizontalAlignment.Left : xHorizontalAlignment.Right;
					_rotateButtons[i].VerticalAlignment = xVerticalAlignment.Bottom;
					_rotateButtons[i].PressedColor = Color.OrangeRed;
					_rotateButtons[i].Sprite.Effects = ( i == 0 ) ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
					// Index 0 sits bottom-left unflipped and index 1 bottom-right mirrored. Both
					// feed onRotateButtonPressed, which tells them apart by their state, not by
					// sender.
					_rotateButtons[i].Position = new Vector2( ( i == 0 ) ? 20 : width - 20, height - 20 );
					_rotateButtons[i].Pressed += new EventHandler( onRotateButtonPressed );
				}
			}
			else
			{
				_accelerometer = new Accelerometer();
				// Readings arrive every 20 ms in onAccelerometerValueChanged.
				_accelerometer.TimeBetweenUpdates = TimeSpan.FromMilliseconds( 20 );
				_accelerometer.CurrentValueChanged += new EventHandler<SensorReadingEventArgs<AccelerometerReading>>( onAccelerometerValueChanged );
				_accelerometer.Start();
			}

			// The nitro button is never drawn, and its hit area covers the whole screen, so any
			// touch can reach onNitroButtonTriggered. That handler ignores touches while the pause
			// or rotate buttons are held.
			_nitroButton = new xSpriteTouchButton( "button_nitro", commonSheet, screen );
			_nitroButton.IsSoundEnabled = false;
			_nitroButton.ConvertToTouch();
			_nitroButton.SetHitRect( 0, 0, width, height );
			_nitroButton.Triggered += new EventHandler( onNitroButtonTriggered );

			// health icons, centered at the top of the screen
			_healthSprites = new xSprite[_vehicle.Health];

			// The array is sized from the current health, while the draw and damage loops run to
			// _maxHealth, so these two values must agree when the controller is built.
			int health = _vehicle.Health;
			float spacing = 40f;
			float centerX = xCore.Settings.BackBufferWidth * 0.5f;
			// Icons are laid out right to left, 40 pixels apart, centred on the screen, so index 0
			// is rightmost; e.g. health 3 on an 800-wide buffer gives x values of 440, 400 and
			// 360.
			float healthX = centerX + spacing * ( health - 1 ) * 0.5f;

			for ( int i = 0; i < health; i++ )
			{
				_healthSprites[i] = xSprite.CreateFromSpritesheet( "ui_health", "ss_objects", screen.LocalAssets );
				_healthSprites[i].HorizontalAlignment = xHorizontalAlignment.Center;
				_healthSprites[i].VerticalAlignment = xVerticalAlignment.Middle;
				_healthSprites[i].Layer = 0.5f;
				_healthSprites[i].Position = new Vector2( healthX, 35f );
				healthX -= spacing;
			}

			// The default length is 0.25 s, but TriggerHealthLoss restarts the timer with 0.5 s,
			// which is the length of the icon burst animation in updateCommon.
			_damageTimer = new xTimer( 0.25f );
			_damageTimer.Completed += new EventHandler( onDamageTimerCompleted );

			_heartbeatTimer = new xTimer( 1f );
			_heartbeatTimer.Completed += new EventHandler( onHeartbeatTimerCompleted );

			// Game over disables nitro, and an orientation change re-signs the tilt factor.
			gxLevelManager.Gameover += new EventHandler( onGameover );
			xCore.OrientationChanged += new EventHandler( onOrientationChanged );

			// Sets the tilt sign for the orientation the game starts in.
			adjustOrientation();

			gxVehicleBaseSpecs specs = vehicle.GetBaseSpecs();

			// Replaces the field's initial value. Strength rises 0.4 per control point from 0.8 at
			// control 1 and scales with body mass over _referenceMass; e.g. control 3 and mass 2
			// give 1.6 * 2 = 3.2, doubled to 6.4 for the three listed types.
			_maxRotateTorque = 0.8f + 0.4f * ( specs.Control - 1 );
			_maxRotateTorque = _maxRotateTorque * _vehicle.MainBody.Mass / _referenceMass;

			if ( _vehicle.Type == (int)gxVehicleTypes.Buggy ||
					_vehicle.Type == (int)gxVehicleTypes.Stinger ||
					_vehicle.Type == (int)gxVehicleTypes.Rugged )
			{
				_maxRotateTorque *= 2f;
			}

			_maxHealth = _vehicle.GetMaxHealth();
			_activeHealth = _vehicle.Health;
		}

		// Public Methods (7) 

		/// <summary>
		/// Creates the default controller for a vehicle using the given
		/// screen information.  The screen is used to get the assets being
		/// loaded by the screen through LocalAssets or SharedAssets.
		/// </summary>
		public static gxController Create( gxVehicle vehicle, xScreen screen )
		{
			// Maps the vehicle type to one of six HUD layouts and loads HUDs/800/hud_N through the
			// screen's content manager. It then builds the matching derived controller, which
			// completes the HUD. An unlisted type returns null, so callers must check.
			string assetName = string.Empty;
			string folderName = GetHUDFolder();
			gxHudDescription desc = null;

			switch ( vehicle.Type )
			{
				case ( (int)gxVehicleTypes.Truck ):
				case ( (int)gxVehicleTypes.Hatchback ):
				case ( (int)gxVehicleTypes.Buggy ):
				case ( (int)gxVehicleTypes.Stinger ):
				case ( (int)gxVehicleTypes.Sunflower ):
				case ( (int)gxVehicleTypes.Rugged ):
				case ( (int)gxVehicleTypes.Elegant ):
					{
						assetName = folderName + "hud_0";
						desc = screen.Content.Load<gxHudDescription>( "HUDs/" + assetName );
						return new gxControllerType0( desc, vehicle, screen );
					}
				case ( (int)gxVehicleTypes.Cheetah ):
				case ( (int)gxVehicleTypes.Bullet ):
				case ( (int)gxVehicleTypes.Charger ):
				case ( (int)gxVehicleTypes.Cruiser ):
					{
						assetName = folderName + "hud_1";
						desc = screen.Content.Load<gxHudDescription>( "HUDs/" + assetName );
						return new gxControllerType1( desc, vehicle, screen );
					}
				case ( (int)gxVehicleTypes.Meadow ):
				case ( (int)gxVehicleTypes.Micro ):
					{
						assetName = folderName + "hud_2";
						desc = screen.Content.Load<gxHudDescription>( "HUDs/" + assetName );
						return new gxControllerType2( desc, vehicle, screen );
					}
				case ( (int)gxVehicleTypes.Minibus ):
				case ( (int)gxVehicleTypes.Nano ):
					{
						assetName = folderName + "hud_3";
						desc = screen.Content.Load<gxHudDescription>( "HUDs/" + assetName );
						return new gxControllerType3( desc, vehicle, screen );
					}
				case ( (int)gxVehicleTypes.Regal ):
				case ( (int)gxVehicleTypes.Storm ):
					{
						assetName = folderName + "hud_4";
						desc = screen.Content.Load<gxHudDescription>( "HUDs/" + assetName );
						return new gxControllerType4( desc, vehicle, screen );
					}
				case ( (int)gxVehicleTypes.Veteran ):
				case ( (int)gxVehicleTypes.Lightning ):
					{
						assetName = folderName + "hud_5";
						desc = screen.Content.Load<gxHudDescription>( "HUDs/" + assetName );
						return new gxControllerType5( desc, vehicle, screen );
					}
				default:
					{
						return null;
					}
			}
		}

		/// <summary>
		/// Draw the controller for the given time.
		/// </summary>
		public virtual void Draw( SpriteBatch sb )
		{
			// Rotate buttons are drawn only in touch mode because only then do they exist. Health
			// icons and fuel warnings come last, through drawHealthSprites.
			_menuButton.Draw( sb );
			_hudBaseSprite.Draw( sb );
			_hudSprite.Draw( sb );
			_needleSprites[0].Draw( sb );
			_needleSprites[1].Draw( sb );
			_needleSprites[2].Draw( sb );
			_speedSprite.Draw( sb );

			if ( gxLevelManager.Control == gxControlType.Touch )
			{
				_rotateButtons[0].Draw( sb );
				_rotateButtons[1].Draw( sb );
			}

			drawHealthSprites( sb );
		}

		/// <summary>
		/// Trigger a health loss, displaying damage to the player.  This
		/// method is normally invoked when a vehicle takes damage.
		/// </summary>
		public void TriggerHealthLoss()
		{
			// Aims one heart below the shown health and starts a 0.5 s burst for the lost icon;
			// e.g. from 3 the target is 2, icon 2 animates, and onDamageTimerCompleted then shows
			// 2. At 0 the target becomes -1 and no timer starts.
			_targetHealth = _activeHealth - 1;

			if ( _targetHealth > -1 )
			{
				_damageTimer.Start( 0.5f );
			}
		}

		/// <summary>
		/// Update the controller to the current time.
		/// </summary>
		public virtual void Update()
		{
			// Timers and ramps advance first, so the needles and icons drawn this frame use the
			// current state.
			updateCommon();

			// Sweeps 1.5π from 2.2 rad as speed goes from 0 to 25, and keeps turning past that;
			// e.g. speed 12.5 gives 2.2 + 2.36 = 4.56 rad.
			_needleSprites[0].Rotation = _needleStart + 1.5f * MathHelper.Pi * _vehicle.Speed / _vehicleSpeedDivisor;

			// nitro difficulty
			if ( _vehicle.NitroFuel >= 0f )
			{
				// Runs from π/2 at empty to 3π/2 at full, for fuel between 0 and 1.
				_needleSprites[1].Rotation = MathHelper.PiOver2 +
						( MathHelper.Pi * _vehicle.NitroFuel * _nitroScale );

				if ( !_nitroButton.IsEnabled )
				{
					_nitroButton.IsEnabled = true;
				}
			}
			else
			{
				// Negative nitro fuel disables the button; after game over, the button is left as
				// onGameover set it.
				if ( !gxLevelManager.Instance.IsGameOver && _nitroButton.IsEnabled )
				{
					_nitroButton.IsEnabled = false;
				}
			}

			// The fuel needle turns the other way, from π/2 at 0 to -π/2 at 1.
			_needleSprites[2].Rotation = MathHelper.PiOver2 -
					( MathHelper.Pi * _vehicle.RegularFuel );

			// Shows speed times ten, truncated and formatted with the game's culture; e.g. 12.34
			// becomes 123.
			_speedSprite.Text = ( (int)( _vehicle.Speed * 10f ) ).ToString( xCore.Culture );
		}
		// Protected Methods (8) 

		protected void adjustOrientation()
		{
			// Keeps the magnitude and only chooses the sign, negative for LandscapeLeft and
			// positive for LandscapeRight, so the same physical tilt still rotates the same way
			// after the device is turned round. Other orientations keep the previous sign.
			if ( xCore.Game.Window.CurrentOrientation == DisplayOrientation.LandscapeLeft )
			{
				_accelerometerMod = Math.Abs( _accelerometerMod ) * -1f;
			}
			else if ( xCore.Game.Window.CurrentOrientation == DisplayOrientation.LandscapeRight )
			{
				_accelerometerMod = Math.Abs( _accelerometerMod );
			}
		}

		/// <summary>
		/// Draws every icon up to the maximum, spent ones included, since onDamageTimerCompleted
		/// only dims them.
		/// </summary>
		protected void drawHealthSprites( SpriteBatch sb )
		{
			for ( int i = 0; i < _maxHealth; i++ )
			{
				_healthSprites[i].Draw( sb );
			}

			// At 15% fuel or below the low-fuel line appears, and at zero the out-of-gas line is
			// added; the colours set in updateCommon produce the blinking.
			if ( _vehicle.RegularFuel <= 0.15f )
			{
				if ( _vehicle.RegularFuel <= 0f )
				{
					_gasSprites[1].Draw( sb );
				}

				_gasSprites[0].Draw( sb );
			}
		}

		protected void initBaseHudSprite( xAssetManager assets )
		{
			_hudBaseSprite = xSprite.CreateFromSpritesheet( "ui_hud_base", "ss_huds", assets );
			_hudBaseSprite.HorizontalAlignment = xHorizontalAlignment.Center;
			_hudBaseSprite.VerticalAlignment = xVerticalAlignment.Middle;
			_hudBaseSprite.Position = new Vector2( 400f, 240f );
			_hudBaseSprite.Layer = 0.95f;
		}

		/// <summary>
		/// Tilt steers only while the screen is active, the level manager exists and play is
		/// running. It also acts only when no wheel touches the ground, so it never spins a
		/// grounded vehicle.
		/// </summary>
		protected void onAccelerometerValueChanged( object sender, SensorReadingEventArgs<AccelerometerReading> e )
		{
			if ( _gameScreen.State != xScreenState.Active )
			{
				return;
			}

			if ( !gxLevelManager.IsInitialized || !gxLevelManager.Instance.IsGameActive )
			{
				return;
			}

			if ( !_vehicle.IsWheelOnGround )
			{
				// Y acceleration in g is multiplied by ±0.01, and the 0.0025 dead zone ignores
				// tilts under 0.25 g; e.g. Y = 0.5 in LandscapeLeft gives -0.005, and with torque
				// 1.6 that is an impulse of 0.008.
				float value = e.SensorReading.Acceleration.Y * _accelerometerMod;

				if ( Math.Abs( value ) > 0.0025f )
				{
					_vehicle.ApplyAngularImpulse( value * -_maxRotateTorque );
				}
			}
		}

		/// <summary>
		/// Commits the lost heart and resets each icon from the new health to the maximum to normal
		/// size at 30% black, ending the burst from updateCommon.
		/// </summary>
		protected void onDamageTimerCompleted( object sender, EventArgs e )
		{
			// into the active set health
			_activeHealth = _targetHealth;

			// stop all blinking effects
			for ( int i = _activeHealth; i < _maxHealth; i++ )
			{
				_healthSprites[i].Scale = 1f;
				_healthSprites[i].Color = Color.Black * 0.3f;
			}

			if ( _activeHealth > 1 )
			{
				_healthSprites[1].Scale = _healthSprites[0].Scale;
				_healthSprites[1].Color = _healthSprites[0].Color;
			}
		}

		protected void onGameover( object sender, EventArgs e )
		{
			_nitroButton.IsEnabled = false;
		}

		private void onHeartbeatTimerCompleted( object sender, EventArgs e )
		{
			// Toggles the phase: the increment gives 1 or 2, and 2 maps to 0. Phase 0 runs a 0.5 s
			// pulse and phase 1 a 0.75 s rest, so the heart beats about every 1.25 s.
			_heartbeatMode++;
			_heartbeatMode = _heartbeatMode > 1 ? 0 : 1;

			if ( _heartbeatMode == 0 )
			{
				_heartbeatTimer.Start( 0.5f );
			}
			else
			{
				_heartbeatTimer.Start( 0.75f );
			}
		}

		protected static TimeSpan _vibrateDuration = TimeSpan.FromMilliseconds( 100 );

		private void onMenuButtonReleased( object sender, EventArgs e )
		{
			// Ignored when the screen is inactive or the level is over or not running, so a pause
			// happens only during play.
			if ( _gameScreen.State != xScreenState.Active ||
					gxLevelManager.Instance.IsGameOver ||
					!gxLevelManager.Instance.IsGameActive )
			{
				return;
			}

			// will pause the game and display the pause UI for this game
			// level type
			_gameScreen.Pause();
		}

		protected void onNitroButtonTriggered( object sender, EventArgs e )
		{
			if ( _gameScreen.State != xScreenState.Active ||
					gxLevelManager.Instance.IsGameOver ||
					!gxLevelManager.Instance.IsGameActive )
			{
				return;
			}

			// The full-screen nitro area overlaps the other buttons, so a touch while pause or
			// either rotate button is held is not nitro. The rotate buttons are null outside touch
			// mode, hence the null checks.
			if ( _menuButton.CurrentState == xButtonState.Pressed ||
					( _rotateButtons[0] != null &&
					_rotateButtons[0].CurrentState == xButtonState.Pressed ) ||
					( _rotateButtons[1] != null &&
					_rotateButtons[1].CurrentState == xButtonState.Pressed ) )
			{
				return;
			}

			_touchDirection.X = _nitroButton.TouchPosition.X - _halfDims.X;
			_touchDirection.Y = _nitroButton.TouchPosition.Y - _halfDims.Y;
			_touchDirection.Normalize();

			// In traffic mode a touch moves the vehicle between level 0 and the level above it; in
			// other modes a burst needs more than a quarter of the nitro tank.
			if ( gxLevelManager.Mode == gxGameModes.Traffic )
			{
				if ( _vehicle.Level == 0 )
				{
					_vehicle.IncreaseLevel();
				}
				else
				{
					_vehicle.DecreaseLevel();
				}
			}
			else
			{
				if ( _vehicle.NitroFuel > 0.25f )
				{
					_vehicle.TriggerNitroBurst();
				}
			}
		}

		protected void onOrientationChanged( object sender, EventArgs e )
		{
			adjustOrientation();
		}

		private void onRotateButtonPressed( object sender, EventArgs e )
		{
			if ( _gameScreen.State != xScreenState.Active )
			{
				return;
			}

			bool isLeftPressed =
					( _rotateButtons[0].CurrentState == xButtonState.Pressed );
			bool isRightPressed =
					( _rotateButtons[1].CurrentState == xButtonState.Pressed );

			// Holding both buttons at once applies no torque.
			if ( !isLeftPressed || !isRightPressed )
			{
				if ( isLeftPressed )
				{
					// The first frame of a press restarts the ramp at 0, so torque builds up from
					// nothing as updateCommon raises it.
					if ( _rotateButtons[0].PreviousState == xButtonState.Released )
					{
						_rotateMod[0] = 0f;
					}

					// Left uses the negated torque and right the positive one, scaled by 1.25 and
					// the ramp; e.g. torque 1.6 at ramp 1 gives 2.0.
					_vehicle.ApplyTorque( _touchMod * -_maxRotateTorque * _rotateMod[0] );
				}

				if ( isRightPressed )
				{
					if ( _rotateButtons[1].PreviousState == xButtonState.Released )
					{
						_rotateMod[1] = 0f;
					}

					_vehicle.ApplyTorque( _touchMod * _maxRotateTorque * _rotateMod[1] );
				}
			}
		}

		protected void setNitroPosition()
		{
		}

		protected void updateCommon()
		{
			_damageTimer.Update();

			// While the damage timer runs, icons from the target up to the shown health grow from
			// 1x to 2x and fade from white to transparent as progress goes from 0 to 1.
			if ( _damageTimer.IsActive )
			{
				for ( int i = 0; i < _activeHealth; i++ )
				{
					if ( i >= _targetHealth )
					{
						_healthSprites[i].Scale = 1f + 1f * _damageTimer.Progress;
						_healthSprites[i].Color = Color.White * ( 1f - _damageTimer.Progress );
					}
				}
			}
			else
			{
				// With one heart left and no damage running, the heartbeat starts in the rest
				// phase. During a pulse the scale is 1 + 0.2|sin(2πp)|, peaking at 1.2 when p is
				// 0.25 and 0.75, which gives a double beat.
				if ( _activeHealth == 1 )
				{
					if ( !_heartbeatTimer.IsActive )
					{
						_heartbeatMode = 1;
						_heartbeatTimer.Start( 0.5f );
					}

					_heartbeatTimer.Update();

					if ( _heartbeatMode == 0 )
					{
						_healthSprites[0].Scale = 1f + 0.2f * (float)Math.Abs( Math.Sin( MathHelper.TwoPi * _heartbeatTimer.Progress ) );
					}
					else
					{
						_healthSprites[0].Scale = 1f;
					}
				}
			}

			if ( _vehicle.RegularFuel <= 0f )
			{
				_gasSprites[0].Color = Color.Transparent;
				_gasSprites[1].Color = Color.DarkRed;

				if ( _gasSprites[0].Color != Color.Gray )
				{
					_gasSprites[0].Color = Color.Gray;
					_gasSprites[0].Text = "vehicle disabled";
					_gasSprites[0].Scale = 0.8f;

					_gasSprites[0].Position.Y = _gasSprites[1].Position.Y + 40;
				}
			}
			else if ( _vehicle.RegularFuel <= 0.15f )
			{
				// Low fuel blinks both lines: visible until 0.5 s has gathered, transparent until
				// 1 s, then dark red again with the count reset, so each cycle lasts one second.
				_gasSpriteFlickerTime += xCore.ElapsedGameTime;

				if ( _gasSpriteFlickerTime >= 1f )
				{
					_gasSprites[0].Color = Color.DarkRed;
					_gasSprites[1].Color = Color.DarkRed;
					_gasSpriteFlickerTime = 0f;
				}
				else if ( _gasSpriteFlickerTime >= 0.5f )
				{
					_gasSprites[0].Color = Color.Transparent;
					_gasSprites[1].Color = Color.Transparent;
				}
			}

			// Each update while a button is held adds 0.05 to its ramp, and the check stops it
			// once it reaches about 2, after some 40 updates.
			if ( gxLevelManager.Control == gxControlType.Touch )
			{
				// acceleration ramps up for rotate buttons
				if ( _rotateButtons[0].CurrentState == xButtonState.Pressed &&
						_rotateMod[0] < 2f )
				{
					_rotateMod[0] += 0.05f;
				}

				if ( _rotateButtons[1].CurrentState == xButtonState.Pressed &&
						_rotateMod[1] < 2f )
				{
					_rotateMod[1] += 0.05f;
				}
			}
		}
		#endregion Methods
	}
	#endregion gxController
}
