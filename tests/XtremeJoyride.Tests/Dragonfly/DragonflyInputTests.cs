/*
 * Checks Dragonfly's touch buttons and keyboard mapping without a running game. The constructor
 * swaps xCore's static Resolution, Screens and TouchInput for objects built here, and Dispose puts
 * the game's own back, so every test runs between the two. Each test makes buttons on a TestScreen
 * and feeds one frame of input to the screen's ButtonGroup through UpdateTapButtons or
 * UpdateTouchButtons. It then calls ButtonGroup.Update and counts the Pressed, Triggered and
 * Released events that follow.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace XtremeJoyride.Tests.Dragonfly
{
    // xCore is static: tests that set it up share this collection so they never run side by side.
    [Collection("xCore")]
    public class DragonflyInputTests : IDisposable
    {
        /// <summary>
        /// Screen with no-op overrides that buttons can register with; it also gives
        /// DragonflyScreenTests the static render-target array shared by the screens.
        /// </summary>
        internal class TestScreen : xScreen
        {
            public TestScreen() : base("test") { }
            public override void Update() { }
            public override void Draw(SpriteBatch sb) { }
            public override void HandleInput() { }
            public override void Load() { }

            /// <summary>
            /// Returns the array itself, not a copy, so writing into it changes the shared targets.
            /// </summary>
            public static RenderTarget2D[] RenderTargets
            {
                get { return _renderTargets; }
            }
        }

        private readonly TestScreen _screen;
        /// <summary>
        /// Field initializers run before the constructor body, so these hold the game's own objects
        /// before the constructor replaces them; Dispose restores them.
        /// </summary>
        private readonly xResolution _gameResolution = xCore.Resolution;
        private readonly xScreenManager _gameScreens = xCore.Screens;
        private readonly xTouchInputManager _gameTouchInput = xCore.TouchInput;

        // A 1600x960 device showing the game's 800x480 virtual resolution; no GraphicsDevice is needed.
        public DragonflyInputTests()
        {
            // Made without running its constructor, so no window or graphics device is created for
            // it.
            GraphicsDeviceManager device = (GraphicsDeviceManager)RuntimeHelpers.GetUninitializedObject(typeof(GraphicsDeviceManager));
            xCore.Resolution = new xResolution(ref device);
            // The device is twice the virtual size on both axes, so a raw touch at (250, 250)
            // scales by 800/1600 and 480/960 to (125, 125).
            xCore.Resolution.SetDeviceResolution(1600, 960, false);
            xCore.Resolution.SetVirtualResolution(800, 480);
            // An xScreenManager whose constructor never runs, so all its fields keep their default
            // values.
            xCore.Screens = (xScreenManager)RuntimeHelpers.GetUninitializedObject(typeof(xScreenManager));
            xCore.TouchInput = new xTouchInputManager();
            _screen = new TestScreen();
        }

        // the game the other tests run keeps its own
        public void Dispose()
        {
            xCore.Resolution = _gameResolution;
            xCore.Screens = _gameScreens;
            xCore.TouchInput = _gameTouchInput;
        }

        /// <summary>
        /// One touch with id 1, at raw device pixels.
        /// </summary>
        private static TouchCollection touchAt(TouchLocationState state, float x, float y)
        {
            return new TouchCollection(new[] { new TouchLocation(1, state, new Vector2(x, y)) });
        }

        [Fact]
        public void TapInsideHitRectReleasesTheButtonAndTapOutsideDoesNot()
        {
            xTouchButton button = new xTouchButton(_screen);
            // Covers virtual x and y from 100 to 150, so (300, 300) misses and (120, 120) hits.
            button.SetHitRect(100, 100, 50, 50);
            int released = 0;
            xButtonState stateWhenReleased = xButtonState.Released;
            // Records the state at the moment Released fires, before ButtonGroup.Update runs.
            button.Released += (s, e) => { released++; stateWhenReleased = button.CurrentState; };

            _screen.ButtonGroup.UpdateTapButtons(new Vector2(300, 300));
            Assert.Equal(0, released);

            _screen.ButtonGroup.UpdateTapButtons(new Vector2(120, 120));
            Assert.Equal(1, released);
            // the colour slider tells which of its buttons was tapped by this state
            Assert.Equal(xButtonState.Selected, stateWhenReleased);

            // Update takes a tapped button from Selected back to Released.
            _screen.ButtonGroup.Update();
            Assert.Equal(xButtonState.Released, button.CurrentState);
        }

        [Fact]
        public void HeldTouchPressesEveryFrameTriggersOnceAndReleasesOnLift()
        {
            xTouchButton button = new xTouchButton(_screen);
            // Switches the button to touch handling, where a held finger presses it frame by
            // frame.
            button.ConvertToTouch();
            button.SetHitRect(100, 100, 50, 50);
            int pressed = 0, triggered = 0, released = 0;
            button.Pressed += (s, e) => pressed++;
            button.Triggered += (s, e) => triggered++;
            button.Released += (s, e) => released++;

            // raw device pixels: (250, 250) is (125, 125) in the virtual resolution
            TouchLocationState[] frames = { TouchLocationState.Pressed, TouchLocationState.Moved, TouchLocationState.Moved, TouchLocationState.Released };
            foreach (TouchLocationState state in frames)
            {
                _screen.ButtonGroup.UpdateTouchButtons(touchAt(state, 250, 250));
                _screen.ButtonGroup.Update();
            }

            // Pressed fires on the Pressed frame and on both Moved frames, Triggered once, and
            // Released only on the lift.
            Assert.Equal(3, pressed);
            Assert.Equal(1, triggered);
            Assert.Equal(1, released);
            Assert.Equal(new Vector2(125, 125), button.TouchPosition);
        }

        [Fact]
        public void ADragThatStartsAndEndsOnAButtonReleasesNothing()
        {
            xTouchButton button = new xTouchButton(_screen);
            button.ConvertToTouch();
            // Spans virtual x 100 to 300 and y 100 to 150, and the touch's y of 250 scales to 125,
            // inside it.
            button.SetHitRect(100, 100, 200, 50);
            int released = 0;
            button.Released += (s, e) => released++;

            // the finger slides off the button before the list starts to scroll; the scrolled list brings the button
            // back under the finger, which is lifted there, 230 virtual pixels from where it came down
            float[] xs = { 220, 260, 640, 680, 680 };
            TouchLocationState[] frames = { TouchLocationState.Pressed, TouchLocationState.Moved, TouchLocationState.Moved, TouchLocationState.Moved, TouchLocationState.Released };
            // Virtual x for each frame is 110 and 130 inside the rect, then 320 outside it, then
            // 340 twice inside the rect once it has moved to 300 to 500.
            for (int i = 0; i < frames.Length; i++)
            {
                // Moving the hit rect before the fourth frame plays the list's scroll.
                if (i == 3)
                    button.SetHitRect(300, 100, 200, 50);
                _screen.ButtonGroup.UpdateTouchButtons(touchAt(frames[i], xs[i], 250));
                _screen.ButtonGroup.Update();
            }

            Assert.Equal(0, released);
        }

        [Fact]
        public void DisposedButtonsStopAndAnUnloadedScreenTakesNewButtons()
        {
            xTouchButton disposed = new xTouchButton(_screen);
            xTouchButton unloaded = new xTouchButton(_screen);
            int released = 0;
            // Both buttons cover the whole 800x480 virtual screen, so any tap lands on each.
            disposed.SetHitRect(0, 0, 800, 480);
            unloaded.SetHitRect(0, 0, 800, 480);
            disposed.Released += (s, e) => released++;
            unloaded.Released += (s, e) => released++;

            // One button leaves through its own Dispose and the other through the screen's Unload,
            // so the tap at (10, 10) reaches neither.
            disposed.Dispose();
            _screen.Unload();
            _screen.ButtonGroup.UpdateTapButtons(new Vector2(10, 10));
            Assert.Equal(0, released);

            xTouchButton reloaded = new xTouchButton(_screen);
            reloaded.SetHitRect(0, 0, 800, 480);
            reloaded.Released += (s, e) => released++;
            _screen.ButtonGroup.UpdateTapButtons(new Vector2(10, 10));
            Assert.Equal(1, released);
        }

        [Fact]
        public void ATextButtonGetsItsTextColourBackWhenTheFingerLifts()
        {
            // a font of one 10x20 letter
            SpriteFont font = new SpriteFont(null, new List<Rectangle> { new Rectangle(0, 0, 10, 20) }, new List<Rectangle> { new Rectangle(0, 0, 10, 20) },
                new List<char> { 'A' }, 20, 0f, new List<Vector3> { new Vector3(0, 10, 0) }, null);
            // Four 10 px letters from (100, 100) make a 40x20 box, and the raw touch at (220, 220)
            // scales to (110, 110), inside it.
            xTextTouchButton button = new xTextTouchButton(font, new Vector2(100, 100), _screen);
            button.Text = "AAAA";
            button.IsPressColorEnabled = true;
            button.ConvertToTouch();
            Color textColor = button.TextSprite.Color;

            // A static switch; the finally block turns it off again so it never stays on for other
            // tests.
            xTouchButton.IsGlobalPressColorEnabled = true;
            try
            {
                _screen.ButtonGroup.UpdateTouchButtons(touchAt(TouchLocationState.Pressed, 220, 220));
                _screen.ButtonGroup.Update();
                Assert.Equal(button.PressedColor, button.TextSprite.Color);
                _screen.ButtonGroup.UpdateTouchButtons(touchAt(TouchLocationState.Released, 220, 220));
                _screen.ButtonGroup.Update();
            }
            finally
            {
                xTouchButton.IsGlobalPressColorEnabled = false;
            }
            Assert.Equal(textColor, button.TextSprite.Color);
        }

        [Fact]
        public void EscapeIsTheBackButton()
        {
            // the desktop platform hands its pressed keys to Keyboard this way
            MethodInfo setKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic);
            xInputManager input = new xInputManager();
            try
            {
                // Keyboard then reports Escape as the only key down.
                setKeys.Invoke(null, new object[] { new List<Keys> { Keys.Escape } });
                // The first Update after Escape goes down sees it newly pressed, so Back is
                // triggered; the second still sees it down from the frame before, so Back is not
                // triggered again.
                input.Update();
                Assert.True(input.IsButtonTriggered(Buttons.Back));
                input.Update();
                Assert.False(input.IsButtonTriggered(Buttons.Back));
            }
            finally
            {
                // Clearing the keys in finally keeps Escape from staying down in Keyboard's static
                // state for other tests.
                setKeys.Invoke(null, new object[] { new List<Keys>() });
            }
            input.Update();
            Assert.False(input.IsButtonPressed(Buttons.Back));
        }
    }
}
