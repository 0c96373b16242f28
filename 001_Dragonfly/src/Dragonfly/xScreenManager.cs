/*
 * Keeps the ordered list of screens and runs it each frame. Update walks the list in order. For
 * each screen it advances time, and for a force-activated screen it only consumes input until that
 * screen has been active for over 0.1 seconds. Otherwise Active and Paused screens update,
 * handling input first when they are not transitioning (Paused ones only if allowed). Screens
 * whose State became Remove are dropped and the stored indices are shifted. Draw paints the
 * background screen, visible non-transitioning screens, the transition screen and finally the
 * toast. With transitions enabled, Goto hands screens to the transition screen, which sets the
 * focused index when it raises TransitionCompleted; GotoNow switches at once.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Dragonfly.Utilities;
#endregion

namespace Dragonfly
{
    public class xScreenManager
    {
#region Public Variables
        /// <summary>
        /// Static and set only by the constructor from InitRenderTargets; while it is false, Goto
        /// and ExitScreen act immediately without the transition screen.
        /// </summary>
        public static bool IsTransitionEnabled;
#endregion

#region Protected Variables

    private xTransitionScreen _transitionScreen;
    private xBackgroundScreen _backgroundScreen;
    private xScreen _activeScreen;
    private xScreenTransitionType _screenTransitionType;
    public Color BackgroundColor = Color.CornflowerBlue;

    private List<xScreen> _screens = new List<xScreen>();
    /// <summary>
    /// Indices into _screens, with -1 for none; Update shifts them down when an earlier screen is
    /// removed so that they keep pointing at the same screen.
    /// </summary>
    private int _focusedScreenIndex = -1;
    private int _enteringScreenIndex = -1;
    private int _exitingScreenIndex = -1;

#endregion

#region Events

    public event EventHandler<xScreenChangedEventArgs> ActiveScreenChanged;

#endregion

#region Public Functions

    /// <summary>
    /// Must run after the graphics device exists, because render targets are created on it when
    /// transitions are enabled; the shared content manager is created either way.
    /// </summary>
    public xScreenManager(bool isTransitionEnabled)
    {
      if (isTransitionEnabled)
      {
        IsTransitionEnabled = xScreen.InitRenderTargets(xCore.GraphicsDevice);
      }
      
      xScreen.InitContentManager();
    }

    public void Update()
    {
      int listLength = _screens.Count;
      
      for (int i = 0; i < listLength;++i)
      {

        _activeScreen = _screens[i];
        _activeScreen.InnerUpdate();

        if (_activeScreen.IsForceActivated)
        {
          // A screen can be activated in the update cycle.
          // Therefore, it could receive input in the same
          // cycle that it was activated.  To avoid this
          // We set a 'force activate' flag and consume input
          // for the first update cycle of every new screen

          // We reset the flag after the time accumulator hits
          // a threshold.  Since update and draw can enqueue more input
          // we are consuming 2+ cycles of input whereas we need 1 cycle
          if (_activeScreen.CurrentActiveTime > 0.1f)
          {
            _activeScreen.IsForceActivated = false;
          }
          else
          {
            // During this window only the touch state is read: the screen's own Update and the
            // Remove check below do not run.
            _activeScreen.ConsumeInput();
          }
        
        }
        else
        { 

          // Active screen should handle input and updating individual components
          if (_activeScreen.State == xScreenState.Active)
          {
            // Handle input only if we are not transition into or out of screen
            if (_activeScreen.IsTransitioning == false)
            {
              _activeScreen.HandleButtonInput();
              _activeScreen.HandleInput();
            }
            
            _activeScreen.Update();

          }
          else if(_activeScreen.State == xScreenState.Paused)
          {
            // Debug log-type screens will have input support while game is in a paused state
            if (_activeScreen.IsTransitioning == false && _activeScreen.IsInputEnabledWhilePaused)
            {
              _activeScreen.HandleButtonInput();
              _activeScreen.HandleInput();
            }

            _activeScreen.Update();
          }

          // The last thing that should happen in an update cycle, before drawing, is
          // to remove screens that are exiting
          // If screen cycles itself into removal, then clean it up.
          if (_activeScreen.State == xScreenState.Remove)
          {
            _activeScreen.OnRemoved();
            _screens.Remove(_activeScreen);
            // Example: with [A, B, C] and B removed at i = 1, the list becomes [A, C] and
            // listLength drops to 2. A focused index of 2 becomes 1, and the decrement below makes
            // the next pass visit C at index 1.
            listLength = _screens.Count;

            // The stored indexes of screens after the removed one move down with them
            if (_focusedScreenIndex > i) --_focusedScreenIndex;
            if (_enteringScreenIndex > i) --_enteringScreenIndex;
            if (_exitingScreenIndex > i) --_exitingScreenIndex;

            // Update the current index after screen removal so we don't update a screen twice 
            --i;
          }
        }

      }

      // The background and transition screens sit outside _screens, so they update after the list
      // and skip its input and removal handling.
      if (_backgroundScreen != null && _backgroundScreen.State == xScreenState.Active)
      {
          _backgroundScreen.Update();
      }

      if (_transitionScreen != null)
      {
          _transitionScreen.Update();
      }
    }

    public void Draw()
    {
      xCore.GraphicsDevice.Clear(BackgroundColor);

      if (_backgroundScreen != null && _backgroundScreen.Visibility == xVisibility.Visible)
      {
          _backgroundScreen.Draw(xCore.SpriteBatch);
      }

      int listLength = _screens.Count;
      for (int i = 0; i < listLength; ++i)
      {
        _activeScreen = _screens[i];
        // Screens that are mid-transition are skipped here; the transition screen draws after this
        // loop.
        if (_activeScreen.Visibility == xVisibility.Visible && _activeScreen.IsTransitioning == false)
        {
          _activeScreen.Draw(xCore.SpriteBatch);
        }
      }

      if (_transitionScreen != null)
      {
          _transitionScreen.Draw(xCore.SpriteBatch);
      }

      // Draw toast on the uppermost layer possible.
      // This means no screen transition should occur on top of this because we draw toast at the end
      if (xCore.Toast != null)
      {
        // The toast gets its own Begin and End, so every screen's Draw must have ended its batch
        // by this point.
        xCore.SpriteBatch.Begin( SpriteSortMode.BackToFront, BlendState.NonPremultiplied );
        xCore.Toast.Draw( xCore.SpriteBatch );
        xCore.SpriteBatch.End();
      }
    }

#endregion

#region Protected Functions

    private void onStartupScreenExited(object sender, EventArgs args)
    {
    }

    private void onTransitionCompleted(object sender, xScreenTransitionEventArgs e)
    {
        // An Exiting transition focuses the screen stored as exiting, and any other direction
        // focuses the entering one. The event carries the focused ID, or an empty string when the
        // index is out of range.
        _focusedScreenIndex = (e.Direction == xTransitionDirection.Exiting) ? _exitingScreenIndex : _enteringScreenIndex;

        if ( ActiveScreenChanged != null )
        {
          ActiveScreenChanged( this, new xScreenChangedEventArgs() { ActiveScreenID = (FocusedScreen != null) ? FocusedScreen.ID : String.Empty } );
        }
    }

#endregion

#region xGame Interface calls

    public void AddScreen( xScreen screen )
    {
      _screens.Add(screen);
    }

    /// <summary>
    /// Loads the target and clears its transition texture, then starts the transition with the
    /// currently focused screen as the exiting one; the focused index changes only when the
    /// transition completes. Nothing happens when the looked-up index equals the focused index,
    /// including when both are -1.
    /// </summary>
    public void Goto(string screenName)
    {
        if (IsTransitionEnabled == false)
        {
            GotoNow(screenName);
            return;
        }

        _enteringScreenIndex = getIndexOf(screenName);
        _exitingScreenIndex = _focusedScreenIndex;

        if (_enteringScreenIndex == _exitingScreenIndex)
        {
            return;
        }

        xScreen entering = _screens[_enteringScreenIndex];
        xScreen exiting = (_exitingScreenIndex > -1) ? _screens[_exitingScreenIndex] : null;
        entering.Load();

        entering.PreviewActivate();
        _transitionScreen.Activate(entering, exiting);
    }

    /// <summary>
    /// Same as Goto, except that when exitCurrentScreen is false the transition gets null as the
    /// exiting screen; _exitingScreenIndex still records the focused screen.
    /// </summary>
    public void Goto(string screenName, bool exitCurrentScreen)
    {
        if (IsTransitionEnabled == false)
        {
            GotoNow(screenName, exitCurrentScreen);
            return;
        }

        _enteringScreenIndex = getIndexOf(screenName);
        _exitingScreenIndex = _focusedScreenIndex;

        if (_enteringScreenIndex == _exitingScreenIndex)
        {
            return;
        }

        xScreen entering = _screens[_enteringScreenIndex];
        xScreen exiting = (exitCurrentScreen && _exitingScreenIndex > -1) ? _screens[_exitingScreenIndex] : null;
        entering.Load();

        entering.PreviewActivate();
        _transitionScreen.Activate(entering, exiting);
    }

    public List<xScreen> GetScreens()
    {
      return _screens;
    }

    /// <summary>
    /// Without transitions, the screen is unloaded and suspended at once and the focused index is
    /// left as it was. With transitions, the transition screen receives it as the exiting screen,
    /// with no entering one.
    /// </summary>
    public void ExitScreen( xScreen screen ) 
    {
      if (IsTransitionEnabled == false)
      {
          screen.Unload();
          screen.Suspend();
          
          return;
      }

      _transitionScreen.Activate( null, screen );
    }

    /// <summary>
    /// An unknown ID sets the index to -1, which makes FocusedScreen return null.
    /// </summary>
    public void SetFocusedScreen(xScreen screen)
    {
      _focusedScreenIndex = getIndexOf(screen.ID);
    }

#endregion

    public xBackgroundScreen BackgroundScreen
    {
        get { return _backgroundScreen; }
        set 
        {
            _backgroundScreen = value;
            if (_backgroundScreen != null && _backgroundScreen.State != xScreenState.Active)
            {
                _backgroundScreen.Activate();
            }
        }
    }

    public xScreen FocusedScreen
    {
      get
      {
        if (_focusedScreenIndex < _screens.Count && _focusedScreenIndex > -1)
        {
          return _screens[_focusedScreenIndex];
        }

        return null;
      }
    }

    public xScreenTransitionType ScreenTransitionType
    {
        get { return _screenTransitionType; }
        private set { _screenTransitionType = value; }
    }

    public xScreen this[string id]
    {
      get
      {
        for (int i = 0; i < _screens.Count; ++i)
        {
          if (_screens[i].ID == id)
          {
            return _screens[i];
          }
        }

        return null;
      }
    }

    public void GotoNow(string screenName) { GotoNow(screenName, true); }
    /// <summary>
    /// Switches immediately. If asked, the current screen is unloaded and suspended first; then the
    /// target is loaded, previewed and activated in that order. It is then flagged force-activated,
    /// so Update consumes its input for its first 0.1 seconds of active time.
    /// </summary>
    public void GotoNow(string screenName, bool exitCurrentScreen)
    {
        if (exitCurrentScreen && _focusedScreenIndex > -1)
        {
            _screens[_focusedScreenIndex].Unload();
            _screens[_focusedScreenIndex].Suspend();
        }

        _focusedScreenIndex = getIndexOf(screenName);
        _screens[_focusedScreenIndex].Load();
        _screens[_focusedScreenIndex].PreviewActivate();
        _screens[_focusedScreenIndex].Activate();

        _screens[_focusedScreenIndex].IsForceActivated = true;

        // Fire delegation to notify listeners of change to active screen.
        if (ActiveScreenChanged != null)
        {    
          ActiveScreenChanged(this, new xScreenChangedEventArgs() { ActiveScreenID = (FocusedScreen != null) ? FocusedScreen.ID : String.Empty });
        }
    }

    /// <summary>
    /// Sets State and Visibility directly, so Activate's texture reset and the Activated event do
    /// not run.
    /// </summary>
    public void UnpauseAll()
    {
      for (int i = 0;i < _screens.Count; ++i)
      {
        if (_screens[i].State == xScreenState.Paused)
        {
          _screens[i].State = xScreenState.Active;
          _screens[i].Visibility = xVisibility.Visible;
        }
      }
    }

    /// <summary>
    /// The startup screen is only appended to the list; nothing here focuses or activates it.
    /// </summary>
    public void ShowStartupScreen()
    {
      xStartScreen startScreen = new xStartScreen();
      startScreen.Removed += onStartupScreenExited;
      AddScreen(startScreen);
    }

    /// <summary>
    /// Must be called before Goto or ExitScreen when transitions are enabled, since both use
    /// _transitionScreen.
    /// </summary>
    public void InitTransitionScreen( xScreenTransitionType transitionType ) 
    {
        ScreenTransitionType = transitionType;
        _transitionScreen = new xTransitionScreen( transitionType );
        _transitionScreen.TransitionCompleted += onTransitionCompleted;
    }

    /// <summary>
    /// The screen whose ID is main gets the opposite of dir, and every other screen gets dir
    /// itself.
    /// </summary>
    public void ResetTransitionOrder(xSwipeTransitionDirection dir)
    {
        foreach (xScreen s in _screens)
        {
            if (s.ID == "main")
            {
                s.ResetTransitionOrder(xSwipeTransition.GetOpposite(dir));
            }
            else
            {
                s.ResetTransitionOrder(dir);
            }
        }
    }

    private int getIndexOf(string screenName)
    {
        for (int i = 0; i < _screens.Count; ++i)
        {
            if (_screens[i].ID == screenName)
            {
                return i;
            }
        }

        return -1;
    }
  }

  public class xScreenChangedEventArgs : EventArgs 
  {
    public string ActiveScreenID = String.Empty;
  }
}
