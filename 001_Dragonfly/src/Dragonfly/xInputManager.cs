using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Dragonfly
{
	/// <summary>
	/// Holds four gamepad states per frame plus the previous frame's, indexed by PlayerIndex cast
	/// to int (0..3).
	/// </summary>
	public class xInputManager
	{
		/// <summary>
		/// Defaults to PlayerIndex.One until SetActiveController is called.
		/// </summary>
		private PlayerIndex _activeController;
		public PlayerIndex ActiveController
		{
			get { return _activeController; }
		}

		/// <summary>
		/// True if controller is signed into a local user profile
		/// </summary>
		public bool IsActiveControllerSignedIn
		{
			get
			{
				// Scans every signed-in profile; with none signed in this is false.
				foreach (SignedInGamer gamer in Gamer.SignedInGamers)
					if (gamer.PlayerIndex == _activeController)
						return true;
				return false;
			}
		}

		/// <summary>
		/// True if controller is signed into a XBL user profile
		/// </summary>
		public bool IsActiveControllerSignedIntoLive
		{
			get
			{
				foreach (SignedInGamer gamer in Gamer.SignedInGamers)
					if (gamer.PlayerIndex == _activeController && gamer.IsSignedInToLive == true)
						return true;
				return false;
			}
		}


		// Gamepad
		private GamePadState[] _currentGamePadStates = new GamePadState[4];
		/// <summary>
		/// Before the first Update both arrays hold default states, so every button reads as
		/// released.
		/// </summary>
		private GamePadState[] _previousGamePadStates = new GamePadState[4];


		private bool[] _controllerIsActive = new bool[4];


		public xInputManager()
		{

		}


		/// <summary>
		/// Event handler for disconnection OR controller becoming active
		/// </summary>
		public event EventHandler<xDisconnectEventArgs> Disconnected;


		/// <summary>
		/// Saves previous gamepad states and reads the current ones
		/// </summary>
		public void Update()
		{
			// Save previous states
			for (int i = 0; i < 4; i++)
				_previousGamePadStates[i] = _currentGamePadStates[i];

			// Read currents
			for (PlayerIndex pIndex = PlayerIndex.One; pIndex <= PlayerIndex.Four; pIndex += 1)
				_currentGamePadStates[(int)pIndex] = GamePad.GetState(pIndex);

			// Escape is the phone's Back key on the desktop
			if (Keyboard.GetState().IsKeyDown(Keys.Escape))
				_currentGamePadStates[(int)_activeController] = new GamePadState(Vector2.Zero, Vector2.Zero, 0f, 0f, Buttons.Back);
		}

		public void SetActiveController(PlayerIndex Controller)
		{
			_activeController = Controller;
		}

		/// <summary>
		/// True if specified controller is signed in to a local user profile
		/// </summary>
		/// <returns>bool</returns>
		public bool IsControllerSignedIn(PlayerIndex Controller)
		{
			foreach (SignedInGamer gamer in Gamer.SignedInGamers)
				if (gamer.PlayerIndex == Controller)
					return true;
			return false;
		}

		/// <summary>
		/// True if specified controller is signed in to a XBL user profile
		/// </summary>
		/// <returns>bool</returns>
		public bool IsControllerSignedIntoLive(PlayerIndex Controller)
		{
			foreach (SignedInGamer gamer in Gamer.SignedInGamers)
				if (gamer.PlayerIndex == Controller && gamer.IsSignedInToLive == true)
					return true;
			return false;
		}


		/// <summary>
		/// True if provided my button is pressed on active gamepad
		/// </summary>
		/// <returns>bool</returns>
		public bool IsButtonPressed(Buttons button)
		{
			// Reads only the state captured by the last Update, not the live pad.
			return _currentGamePadStates[(int)_activeController].IsButtonDown(button);
		}

		/// <summary>
		/// True if provided my button is pressed on given controller
		/// </summary>
		/// <returns>bool</returns>
		public bool IsButtonPressed(Buttons button, PlayerIndex controller)
		{
			return _currentGamePadStates[(int)controller].IsButtonDown(button);
		}

		/// <summary>
		/// True if provided my button was pressed since previous update
		/// </summary>
		/// <returns>bool</returns>
		public bool IsButtonTriggered(Buttons button)
		{
			// True only on the update where the button goes from up to down; a held button reports
			// false from the next update on.
			return (_previousGamePadStates[(int)_activeController].IsButtonDown(button) == false &&
				_currentGamePadStates[(int)_activeController].IsButtonDown(button) == true);
		}

		/// <summary>
		/// True if provided my button was pressed since previous update
		/// </summary>
		/// <returns>bool</returns>
		public bool IsButtonTriggered(Buttons button, PlayerIndex controller)
		{
			// Needs Update called exactly once per frame; calling it twice in one frame copies
			// current into previous and hides the press.
			return (_previousGamePadStates[(int)controller].IsButtonDown(button) == false &&
				_currentGamePadStates[(int)controller].IsButtonDown(button) == true);
		}

		/// <summary>
		/// Return draw value of the left thumbstick
		/// </summary>
		/// <returns>Vector2</returns>
		public Vector2 GetLeftThumbstick()
		{
			// Raw stick value as delivered in the captured state.
			return _currentGamePadStates[(int)_activeController].ThumbSticks.Left;
		}

		/// <summary>
		/// Return draw value of the right thumbstick
		/// </summary>
		/// <returns>Vector2</returns>
		public Vector2 GetRightThumbstick()
		{
			return _currentGamePadStates[(int)_activeController].ThumbSticks.Right;
		}

		/// <summary>
		/// Return draw value of the left thumbstick
		/// </summary>
		/// <returns>Vector2</returns>
		public Vector2 GetLeftThumbstick(PlayerIndex controller)
		{
			return _currentGamePadStates[(int)controller].ThumbSticks.Left;
		}

		/// <summary>
		/// Return draw value of the right thumbstick
		/// </summary>
		/// <returns>Vector2</returns>
		public Vector2 GetRightThumbstick(PlayerIndex controller)
		{
			return _currentGamePadStates[(int)controller].ThumbSticks.Right;
		}

		public float GetLeftTrigger()
		{
			return _currentGamePadStates[(int)_activeController].Triggers.Left;
		}

		public float GetRightTrigger()
		{
			return _currentGamePadStates[(int)_activeController].Triggers.Right;
		}

		public float GetLeftTrigger(PlayerIndex controller)
		{
			return _currentGamePadStates[(int)controller].Triggers.Left;
		}

		public float GetRightTrigger(PlayerIndex controller)
		{
			return _currentGamePadStates[(int)controller].Triggers.Right;
		}

		public GamePadState GetCurrentGamePadState()
		{
			return _currentGamePadStates[(int)_activeController];
		}

		public GamePadState GetCurrentGamePadState(PlayerIndex controller)
		{
			return _currentGamePadStates[(int)controller];
		}
	}

	public class xDisconnectEventArgs : EventArgs
	{
	}
}
