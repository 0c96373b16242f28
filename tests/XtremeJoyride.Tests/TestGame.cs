using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;
using Dragonfly;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using RenviRen;
using Xunit;

namespace XtremeJoyride.Tests
{
    // Tests that run the game share xCore's statics: they run one after the other.
    [CollectionDefinition("xCore")]
    public class xCoreCollection
    {
    }

    /// <summary>
    /// The game, built as Program.Main builds it (a ProjectGame with the mouse as its touch screen), running on a
    /// thread of its own one frame at a time, as a test asks: the graphics context stays on that thread.
    /// Needs a display (Xvfb in CI) and the content the game's build makes (copied beside the tests).
    /// Each frame is one of the game's fixed 5 ms steps, however fast the machine runs, so a test sees the same game
    /// on every machine, and its deadlines count game time.
    /// </summary>
    public static class TestGame
    {
        /// <summary>
        /// Every call into the game goes through this queue and runs on the game's thread, in the
        /// order it was added.
        /// </summary>
        private static readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        private static ProjectGame _game;
        private static Exception _startError;
        private static int _frame;
        /// <summary>
        /// The overload is picked by its parameter types.
        /// </summary>
        private static readonly MethodInfo _addTouchEvent = typeof(TouchPanel).GetMethod("AddEvent", BindingFlags.Static | BindingFlags.NonPublic,
            null, new Type[] { typeof(int), typeof(TouchLocationState), typeof(Vector2), typeof(bool) }, null);
        // MonoGame's own loop runs the graphics work other threads queue (textures made from a download) after each frame
        private static readonly MethodInfo _runQueuedGraphicsWork = typeof(Microsoft.Xna.Framework.Game).Assembly
            .GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        /// <summary>
        /// Replaces the whole set of pressed keys.
        /// </summary>
        private static readonly MethodInfo _setKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.Static | BindingFlags.NonPublic);

        public static ProjectGame Game
        {
            get { start(); return _game; }
        }

        private static void start()
        {
            // One thread is started even when the first calls come together. A failed start is
            // never retried: its error is thrown again at every later call.
            lock (_work)
            {
                if (_game == null && _startError == null)
                {
                    ManualResetEventSlim started = new ManualResetEventSlim();
                    Thread thread = new Thread(() =>
                    {
                        try
                        {
                            _game = new ProjectGame();
                            // MonoGame catches up on time lost to a slow frame with extra steps; a test's frame makes one
                            _game.MaxElapsedTime = _game.TargetElapsedTime;
                            TouchPanel.EnableMouseTouchPoint = true;
                            TouchPanel.EnableMouseGestures = true;
                            _game.RunOneFrame();
                        }
                        catch (Exception e)
                        {
                            _startError = e;
                        }
                        // Set even when the start failed, so that start's Wait returns.
                        started.Set();
                        foreach (Action action in _work.GetConsumingEnumerable())
                            action();
                    });
                    // A background thread, so the test process can exit while it waits on the
                    // queue.
                    thread.IsBackground = true;
                    thread.Start();
                    started.Wait();
                }
                if (_startError != null)
                    throw new InvalidOperationException("the game did not start", _startError);
            }
        }

        /// <summary>Runs f on the game's thread, between frames.</summary>
        public static T Run<T>(Func<T> f)
        {
            // Must not be called from the game's thread: the action would wait on itself there.
            start();
            T result = default(T);
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            _work.Add(() =>
            {
                // Caught here and thrown again on the caller's thread, so the game thread keeps
                // serving the queue. The inner exception holds the failed assertion.
                try { result = f(); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            done.Wait();
            if (error != null)
                throw new InvalidOperationException("on the game's thread", error);
            return result;
        }

        public static void Run(Action action)
        {
            Run(() => { action(); return true; });
        }

        /// <summary>The value of a private field of the owner, declared by its type or by a base type.</summary>
        public static T Field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            // A name that no type declares ends in a NullReferenceException once the base types
            // run out.
            while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) == null)
            {
                type = type.BaseType;
            }
            return (T)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>Runs n frames (game steps) of the game.</summary>
        public static void Frames(int n)
        {
            Run(() =>
            {
                for (int i = 0; i < n; i++)
                {
                    // drawn as often as a slow machine draws: steps cost little, a draw under Xvfb much more
                    if (++_frame % 8 != 0)
                        _game.SuppressDraw();
                    _game.RunOneFrame();
                    _runQueuedGraphicsWork.Invoke(null, null);
                }
            });
        }

        /// <summary>Runs frames until the condition holds on the game's thread, or fails after the given seconds of game time.</summary>
        public static void FramesUntil(Func<bool> condition, float seconds = 10f, string failure = "the game did not get there in time")
        {
            // The default 10 s is 2000 frames at 5 ms. A condition that already holds runs no
            // frame.
            for (int frames = Run(() => (int)(seconds / _game.TargetElapsedTime.TotalSeconds)); !Run(condition); frames--)
            {
                Assert.True(frames > 0, failure);
                Frames(1);
            }
        }

        public static string ActiveScreen
        {
            get { return Run(() => xCore.Screens.FocusedScreen.ID); }
        }

        /// <summary>A finger (the mouse) pressed at a point of the window, held for a few frames, then lifted.</summary>
        public static void Tap(float x, float y)
        {
            touch(TouchLocationState.Pressed, x, y);
            // Held for 2 steps (10 ms), then 3 steps after the lift (15 ms).
            Frames(2);
            touch(TouchLocationState.Released, x, y);
            Frames(3);
        }

        /// <summary>Taps until the screen shows (a screen takes taps once it has loaded and come in).</summary>
        public static void TapUntil(float x, float y, string screen)
        {
            // At most 40 taps, each followed by 10 frames: about 600 frames, or 3 s of game time.
            for (int i = 0; i < 40 && ActiveScreen != screen; i++)
            {
                Tap(x, y);
                Frames(10);
            }

            Assert.Equal(screen, ActiveScreen);
        }

        private static void touch(TouchLocationState state, float x, float y)
        {
            Run(() => _addTouchEvent.Invoke(null, new object[] { 0, state, new Vector2(x, y), true }));
        }

        /// <summary>A key of the keyboard pressed for a frame (Escape is the phone's Back key).</summary>
        public static void Press(Keys key)
        {
            // One frame with the key down and one with none, so the game sees a press and then a
            // release.
            Run(() => _setKeys.Invoke(null, new object[] { new System.Collections.Generic.List<Keys> { key } }));
            Frames(1);
            Run(() => _setKeys.Invoke(null, new object[] { new System.Collections.Generic.List<Keys>() }));
            Frames(1);
        }
    }
}
