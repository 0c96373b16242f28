/*
 * Abstract base for game screens that holds each screen's lifecycle state, active-time counters,
 * touch buttons and a sprite that shows a captured image of the screen during transitions. The
 * screen manager drives it each frame: InnerUpdate advances time, HandleButtonInput or
 * ConsumeInput reads touches, and subclasses supply Update, Draw, HandleInput and Load. Activate
 * and Suspend set State and Visibility and raise their events, while Exit changes only State. Taps
 * arrive through a gesture event subscribed in the constructor and wait until the next
 * HandleButtonInput. All screens share one content manager, one asset manager and a static pair of
 * render targets, so InitContentManager and InitRenderTargets must run before screens load assets
 * or capture transitions.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Dragonfly.Utilities;
#endregion

namespace Dragonfly
{
  public abstract class xScreen
  {
    #region Public Variables
    public string ID = "Default";
    public xScreenState State = xScreenState.Inactive;
    public xVisibility Visibility = xVisibility.Hidden;
    
    /// <summary>
    /// Both counters advance only in InnerUpdate while State is Active; Suspend and Exit reset
    /// CurrentActiveTime to zero, and no method here resets TotalActiveTime.
    /// </summary>
    public float CurrentActiveTime;
    public float TotalActiveTime;
    public bool HasFocus;
    public bool IsCovered;
    public bool IsTransitioning;
    public bool IsInputEnabledWhilePaused;
    /// <summary>
    /// Set by the manager's GotoNow; while it is set, the manager consumes input instead of
    /// handling it and no taps are queued, until CurrentActiveTime passes 0.1 seconds.
    /// </summary>
    public bool IsForceActivated;
    public object Data;

    #endregion

    #region Protected Variables

    private xSprite _transitionSprite;
    
    private xCamera2D _camera;
    protected xTouchButtonGroup _touchButtonGroup;
    protected static ContentManager _sharedContentManager;
    protected static xAssetManager _sharedAssetManager;
    protected xAssetManifest _assetManifest;
    protected TouchCollection _touchPoints;

    // Queue up taps in the event they happen in the middle of an update cycle
    private Vector2 _tapPosition;
    /// <summary>
    /// Only the last tap before HandleButtonInput is kept, since a later tap overwrites
    /// _tapPosition.
    /// </summary>
    private bool _isTapGestureAvailable;

    protected xSpriteTouchButton _backButton;

    #endregion

    #region Events

    public event EventHandler Activated;

    public event EventHandler Paused;

    public event EventHandler Suspended;

    public event EventHandler Removed;

    #endregion

    #region Public Functions
    public abstract void Update();
    public abstract void Draw(SpriteBatch sb);
    public abstract void HandleInput();
    public abstract void Load();

    #endregion

    #region Properties

    public ContentManager Content
    {
      get { return _sharedContentManager; }
    }

    public xAssetManager SharedAssets
    {
      get { return _sharedAssetManager; }
    }

    public virtual xAssetManager LocalAssets
    {
        get { return null; }
    }

    public xSprite TransitionSprite
    {
        get { return _transitionSprite; }
    }

    public bool IsTransitionTextureSet
    {
        get { return _transitionSprite.Texture != null; }
    }

    public xTouchButtonGroup ButtonGroup
    {
      get { return _touchButtonGroup; }
    }
    #endregion

    #region Private and Protected Functions
    public xScreen(string id)
    {

        ID = id;
        
        // The camera viewport uses the virtual resolution, while its target is the centre of the
        // back buffer, for example (640, 360) for a 1280 by 720 buffer.
        _camera = new xCamera2D();
        _camera.IsPositionRoundingEnabled = true;
        _camera.LinearSpeed = 0.5f;
        _camera.TargetZoom = 1f;
        _camera.Viewport = new Vector2 { 
        X = xCore.Resolution.VirtualWidth, Y = xCore.Resolution.VirtualHeight };

        _camera.TargetPosition = new Vector2 { 
            X = xCore.Settings.BackBufferWidth * 0.5f, 
            Y = xCore.Settings.BackBufferHeight * 0.5f 
        };

        _transitionSprite = new xSprite();
        // Alignment is chosen once, from the manager's transition type at construction time: swipe
        // anchors the captured image at its top-left corner, and every other type centres it on
        // the back buffer.
        if (xCore.Screens.ScreenTransitionType == xScreenTransitionType.Swipe)
        {
            _transitionSprite.HorizontalAlignment = xHorizontalAlignment.Left;
            _transitionSprite.VerticalAlignment = xVerticalAlignment.Top;
        }
        else
        {
            _transitionSprite.HorizontalAlignment = xHorizontalAlignment.Center;
            _transitionSprite.VerticalAlignment = xVerticalAlignment.Middle;
            _transitionSprite.Position.X = xCore.Settings.BackBufferWidth / 2.0f;
            _transitionSprite.Position.Y = xCore.Settings.BackBufferHeight / 2.0f;
        }
        _transitionSprite.Layer = 0.9f;
        _transitionSprite.Name = id;
        
        _assetManifest = new xAssetManifest();
        _touchButtonGroup = new xTouchButtonGroup();

        Data = xSwipeTransitionDirection.Up;

        xCore.TouchInput.TapGestureAvailable += onTapGestureAvailable;
    }

    public void OnActivated()
    {
        if (Activated != null)
        {
            Activated(this, null);
        }
    }

    public void OnPaused()
    {
        if (Paused != null)
        {
            Paused(this, null);
        }
    }

    public void OnSuspended()
    {
        if (Suspended != null)
        {
            Suspended(this, null);
        }
    }

    public void OnRemoved()
    {
        if (Removed != null)
        {
            Removed(this, null);
        }
    }

    /// <summary>
    /// Called by the manager for every listed screen each frame, before input and Update; paused or
    /// inactive screens keep their counts unchanged.
    /// </summary>
    public void InnerUpdate()
    {
      if(State == xScreenState.Active)
      { 
        CurrentActiveTime += xCore.ElapsedGameTime;
        TotalActiveTime += xCore.ElapsedGameTime;
      }
    }

    /// <summary>
    /// Redirects drawing into shared render target 0 or 1 and clears it to transparent. Pair each
    /// call with EndTransitionDraw using the same index, after InitRenderTargets has filled the
    /// array.
    /// </summary>
    public void BeginTransitionDraw(int renderTargetIndex)
    {
        xCore.GraphicsDevice.SetRenderTarget(_renderTargets[renderTargetIndex]);
        xCore.GraphicsDevice.Clear(Color.Transparent);
    }

    public void EndTransitionDraw(int renderTargetIndex)
    {
        _transitionSprite.Texture = _renderTargets[renderTargetIndex];
        _transitionSprite.InitializeFromTexture();
        xCore.GraphicsDevice.SetRenderTarget(null);
    }

    public virtual void DrawTransition(SpriteBatch sb)
    {
        Draw(sb);
    }

    /// <summary>
    /// Reads the touch state and discards it without passing it to the buttons, so touches during
    /// the force-activation window are not acted on.
    /// </summary>
    public void ConsumeInput()
    {
      _touchPoints = TouchPanel.GetState();
    }

    /// <summary>
    /// Touch buttons see the raw touch points on every call. A queued tap goes to the tap buttons
    /// instead of the group's plain Update, and the flag is then cleared so each tap is delivered
    /// once.
    /// </summary>
    public virtual void HandleButtonInput()
    {
      _touchPoints = TouchPanel.GetState();
      _touchButtonGroup.UpdateTouchButtons(_touchPoints);

      if (_isTapGestureAvailable)
      {
        _touchButtonGroup.UpdateTapButtons(_tapPosition);
      }
      else
      {
        _touchButtonGroup.Update();
      }

      _isTapGestureAvailable = false;
    }

    protected virtual void onTapGestureAvailable(object sender, xGestureEventArgs e)
    {
      // A tap event can only occur on an active screen. Therefore, queue up the tap so we can process it
      // properly during the screen update loop.
      if (IsTransitioning == false && IsForceActivated == false)
      {
        // Paused screens queue taps too, but the manager only calls HandleButtonInput on them when
        // IsInputEnabledWhilePaused is set.
        if (State == xScreenState.Active || State == xScreenState.Paused)
        {
          _isTapGestureAvailable = true;
          _tapPosition = xCore.Resolution.Translate(e.Gesture.Position);
        }
      }
    }

    protected virtual void onBackButtonReleased(object sender, EventArgs e)
    {
        
    }

    #endregion

    #region Virtual Functions

        public virtual void Unload()
        {
            _touchButtonGroup.Dispose();
        }

        public virtual void PreviewActivate() 
        {
            _transitionSprite.Texture = null;
        }

        public virtual void Activate()
        {
            State = xScreenState.Active;
            Visibility = xVisibility.Visible;
            _transitionSprite.Texture = null;
            OnActivated();
        }

        public virtual void Suspend()
        {
            State = xScreenState.Inactive;
            Visibility = xVisibility.Hidden;
            _transitionSprite.Texture = null;
            CurrentActiveTime = 0.0f;
            IsForceActivated = false;
            OnSuspended();
        }

        /// <summary>
        /// Unlike Suspend, this leaves Visibility and the transition texture unchanged, and it
        /// raises Suspended before State becomes Inactive, so handlers still see the previous
        /// state.
        /// </summary>
        public virtual void Exit()
        {
            CurrentActiveTime = 0.0f;
            OnSuspended();
            State = xScreenState.Inactive;
        }

        public void AddTouchButton(xTouchButton button)
        {
          _touchButtonGroup.AddTouchButton(button);
        }

        public void AddTapButton(xTouchButton button)
        {
          _touchButtonGroup.AddTapButton(button);
        }

        public void ClearButtons()
        {
          _touchButtonGroup.Clear();
        } 

        public virtual void ResetTransitionOrder()
        {
          ResetTransitionOrder(xSwipeTransitionDirection.Left);
        }

        public virtual void ResetTransitionOrder(xSwipeTransitionDirection dir)
        {
            Data = dir;
        }

        /// <summary>
        /// Builds a touch button from the named spritesheet in the shared asset manager, aligned
        /// bottom-left and placed 10 pixels in from the corner; a 720-pixel-high back buffer gives
        /// (10, 710). Released goes to onBackButtonReleased, which does nothing unless overridden.
        /// </summary>
        protected virtual void loadBackButton(string buttonName, string spritesheetName)
        {
            int height = xCore.Settings.BackBufferHeight;

            xSpritesheet spritesheet = _sharedAssetManager.GetSpritesheet(spritesheetName);
            
            _backButton = new xSpriteTouchButton(buttonName, spritesheet, this);
            _backButton.ConvertToTouch();
            _backButton.HorizontalAlignment = xHorizontalAlignment.Left;
            _backButton.VerticalAlignment = xVerticalAlignment.Bottom;
            _backButton.Position = new Vector2(10.0f, height - 10);
            _backButton.Released += onBackButtonReleased;
        }

    #endregion

    #region Static Functions

        public static void InitContentManager()
        {
            _sharedContentManager = new ContentManager(xCore.Game.Services);
            _sharedContentManager.RootDirectory = "Content";
            _sharedAssetManager = new xAssetManager(_sharedContentManager);
        }

        public static bool InitRenderTargets(GraphicsDevice gd)
        {
            PresentationParameters pp = gd.PresentationParameters;

            // The targets are square, 2048 pixels a side on the HiDef profile and 1024 otherwise.
            // Depth format, multisample count and usage are copied from the presentation
            // parameters, with the colour format fixed at Bgra4444 and no mipmaps.
            int size = gd.GraphicsProfile == GraphicsProfile.HiDef ? 2048 : 1024;

            for (int i = 0; i < _numRenderTargets; ++i)
            {
                _renderTargets[i] = new RenderTarget2D(
                    gd, 
                    size, 
                    size, 
                    false, 
                    SurfaceFormat.Bgra4444, 
                    pp.DepthStencilFormat, 
                    pp.MultiSampleCount,
                    pp.RenderTargetUsage
                );
            }

            return true;
        }

    #endregion

        #region Protected Static Members 

        /// <summary>
        /// Entries stay null until InitRenderTargets runs; the initializer can read
        /// _numRenderTargets declared below because it is a constant.
        /// </summary>
        protected static RenderTarget2D[] _renderTargets = new RenderTarget2D[_numRenderTargets];

        protected const int _numRenderTargets = 2;

        #endregion
  }
}
