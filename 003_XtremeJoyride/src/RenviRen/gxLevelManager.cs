/*
 * Wraps one active game mode and forwards update, drawing, activation and disposal to it. Init
 * builds the singleton and picks the mode from the static Mode. Init flushes pending graphics and
 * disposes any previous manager before building the next, so Mode must be set before calling it.
 * The mode's game-over event is raised again as the static Gameover event. After the nickname
 * prompt, the profile is saved and the mode sends its score.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using Dragonfly;
using FarseerPhysics.Dynamics;
using FarseerPhysics;



namespace RenviRen
{
	public class gxLevelManager
	{
		private static gxLevelManager _singleton;
		
		/// <summary>
		/// Read only during construction, so a change takes effect at the next Init and not in the
		/// running mode.
		/// </summary>
		public static gxGameModes Mode = gxGameModes.Classic;
		private gxGameMode _gameMode;

		public static gxControlType Control = gxControlType.Tilt;
		
		public static gxLevelManager Instance
		{
			get { return _singleton; }
		}
		
		public static bool IsInitialized
		{
			get { return _singleton != null; }
		}
		
		public World World
		{
			get { return _gameMode.World; }
		}

		public gxVehicle Vehicle
		{
			get { return _gameMode.Vehicle; }
		}

		public gxController Controller
		{
			get { return _gameMode.Controller; }
		}

		public float VehicleHeight
		{
			get { return _gameMode.VehicleHeight; }
		}
		
		public float ViewLimit
		{
			get { return _gameMode.ViewLimit; }
		}

		public bool IsGameOver
		{
			get { return _gameMode.IsGameOver; }
		}
		
		/// <summary>
		/// Set to true by Activate; nothing in this class sets it back to false.
		/// </summary>
		public bool IsGameActive { get; private set; }

		public static event EventHandler Gameover;

		private gxLevelManager(xCamera2D camera, xScreen screen)
		{
			// These are Farseer's global static settings, so they apply to the whole process and
			// not just to this level.
			Settings.ContinuousPhysics = true;
			Settings.EnableWarmstarting = true;
			Settings.VelocityIterations = 10;
			Settings.PositionIterations = 5;
			Settings.UseAlternateRestitutionMix = true;
			
			switch(Mode)
			{
				case gxGameModes.Menu:
				{
					_gameMode = new gxMenuMode(camera, screen.LocalAssets);
					break;
				}
					
				case gxGameModes.Race:
				{
					_gameMode = new gxRaceMode(camera, screen.LocalAssets);
					break;
				}
				
				// Traffic builds the same gxRaceMode as Race; its own behaviour depends on Mode
				// elsewhere, as when the camera ignores vertical motion.
				case gxGameModes.Traffic:
				{
					_gameMode = new gxRaceMode(camera, screen.LocalAssets);
					break;
				}

				case gxGameModes.Level:
				{
					// Level mode receives the whole screen, while the other modes receive only its
					// local assets.
					_gameMode = new gxLevelMode(camera, screen);
					break;
				}

				case gxGameModes.Cruise:
				{
					_gameMode = new gxCruiseMode(camera, screen.LocalAssets);
					break;
				}

				// Classic and any mode not listed above fall through to classic mode.
				default:
				{
					_gameMode = new gxClassicMode(camera, screen.LocalAssets);
					break;
				}
			}
			
			_gameMode.Gameover += onGameOver;
		}
		
		public static void Init(xCamera2D camera, xScreen screen)
		{
			xGraphics.Instance.Flush();
			
			if(_singleton != null)
			{
				_singleton.Dispose();
			}
			
			_singleton = new gxLevelManager(camera, screen);
		}

		public void Update()
		{
			_gameMode.Update();
		}

		public void DrawBackground(SpriteBatch sb)
		{
			_gameMode.DrawBackground(sb);
		}
		
		public void DrawVehicle(SpriteBatch sb)
		{
			_gameMode.DrawVehicle(sb);
		}

		public void DrawDebug(SpriteBatch sb)
		{
			_gameMode.DrawDebug(sb);
		}
		
		public void DrawControllerUI(SpriteBatch sb)
		{
			_gameMode.DrawControllerUI(sb);
		}

		public void DrawControllerGraphics(ref Matrix proj, ref Matrix view)
		{
			_gameMode.DrawControllerGraphics(ref proj, ref view);
		}

		public void DrawOverlay(SpriteBatch sb)
		{
			_gameMode.DrawOverlay(sb);
		}

		public void DrawBroken()
		{
			_gameMode.DrawBroken();
		}
		
		public void DrawTerrain()
		{
			_gameMode.DrawTerrain();
		}
		
		private void onGameOver(object sender, EventArgs e)
		{
			if(Gameover != null)
			{
				// Raised with this manager as the sender and null event args, so handlers must not
				// read e.
				Gameover(this, null);
			}
		}

		public void RequestNickname()
		{
			// Guide allows only one dialog at a time, so the prompt is skipped while one is
			// already open.
			if(!Guide.IsVisible)
			{
				Guide.BeginShowKeyboardInput(PlayerIndex.One, "Choose a nickname", "Specify your epic nickname", "anonymous", setNicknameCallback, null);
			}
		}

		public void Activate()
		{
			_gameMode.Activate();

			IsGameActive = true;
		}

		public void Dispose()
		{
			_gameMode.Dispose();
		}

		private void setNicknameCallback(IAsyncResult result)
		{
			string text = Guide.EndShowKeyboardInput(result);
			
			// Cancelling gives null, which is treated like an empty name or the unchanged default
			// and becomes "anonymous1". A 25-character name is cut to its first 20 characters.
			if(string.IsNullOrEmpty(text) || text == "anonymous")
			{
				text = "anonymous1";
			}
			else if(text.Length > 20)
			{
				text = text.Substring(0, 20);
			}
			
			gxProfile.Instance.Nickname = text;
			gxProfile.Instance.SaveProfile();

			_gameMode.SendScoreToServer();
		}

	}
}
