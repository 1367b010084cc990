using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace HeadBanger.Tests
{
    /// <summary>
    /// Runs the game as Program.Main does, on a thread of its own, in its real window; tests
    /// drive it with key presses and pad buttons and read its state between two frames.
    /// </summary>
    public sealed class GameDriver : IDisposable
    {
        private readonly ConcurrentQueue<Action> _actions = new ConcurrentQueue<Action>();
        private readonly AutoResetEvent _startRequest = new AutoResetEvent(false);
        private readonly ManualResetEventSlim _running = new ManualResetEventSlim();
        private readonly ManualResetEventSlim _exited = new ManualResetEventSlim();
        private Thread _thread;
        private long _frames;

        /// <summary>
        /// The folder that stands for the user's local application data (the storage device).
        /// </summary>
        public readonly string DataFolder = Directory.CreateTempSubdirectory("headbanger").FullName;

        public GameDriver()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
        }

        public HeadBangerGame Game { get; private set; }

        /// <summary>
        /// Starts the game if it isn't running; it then shows the logo screen. Every game runs on
        /// the same thread, which MonoGame takes for its UI thread.
        /// </summary>
        public void Start()
        {
            if (_thread == null)
            {
                _thread = new Thread(RunGames) { IsBackground = true };
                _thread.Start();
            }
            if (_running.IsSet)
                return;
            _exited.Reset();
            _startRequest.Set();
            _running.Wait();
            WaitFrames(1);
        }

        private void RunGames()
        {
            while (_startRequest.WaitOne())
            {
                // A new process would start with these statics fresh.
                HeadBangerGame.NewGameState = GameState.Quabelor;
                HeadBangerGame.CheckedStorage = false;
                foreach (string name in new[] { "_currentInputState", "_rawInputState" })
                    typeof(InputHelper).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new InputState());
                Game = new HeadBangerGame();
                Game.Components.Add(new Hook(this));
                _running.Set();
                try
                {
                    Game.Run();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
                finally
                {
                    _running.Reset();
                    _exited.Set();
                }
            }
        }

        /// <summary>
        /// Whether the game's loop ends within the time.
        /// </summary>
        public bool Exited(TimeSpan timeout)
        {
            return _exited.Wait(timeout);
        }

        /// <summary>
        /// Runs the function on the game's thread between two frames and gives its result.
        /// </summary>
        public T Invoke<T>(Func<T> function)
        {
            TaskCompletionSource<T> result = new TaskCompletionSource<T>();
            _actions.Enqueue(() =>
            {
                try
                {
                    result.SetResult(function());
                }
                catch (Exception e)
                {
                    result.SetException(e);
                }
            });
            if (WaitHandle.WaitAny(new[] { ((IAsyncResult)result.Task).AsyncWaitHandle, _exited.WaitHandle },
                    TimeSpan.FromSeconds(20)) != 0)
                throw new InvalidOperationException("the game stopped running frames");
            return result.Task.Result;
        }

        public void Invoke(Action action)
        {
            Invoke(() => { action(); return true; });
        }

        /// <summary>
        /// The screen the game shows.
        /// </summary>
        public Screen Screen
        {
            get { return Invoke(() => Game.Components.OfType<Screen>().SingleOrDefault()); }
        }

        /// <summary>
        /// Asks for a screen as the screens themselves do, and waits until it shows.
        /// </summary>
        public TScreen GoTo<TScreen>(GameState state) where TScreen : Screen
        {
            Invoke(() => HeadBangerGame.NewGameState = state);
            WaitFor<TScreen>(TimeSpan.FromSeconds(10));
            return (TScreen)Screen;
        }

        public void WaitFor<TScreen>(TimeSpan timeout)
        {
            Assert.True(WaitUntil(() => Game.Components.OfType<TScreen>().Any(), timeout),
                "the game did not reach " + typeof(TScreen).Name + "; it shows " + Screen);
        }

        /// <summary>
        /// Checks the condition on the game's thread every frame until it holds or time runs out.
        /// </summary>
        public bool WaitUntil(Func<bool> condition, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                if (Invoke(condition))
                    return true;
                Thread.Sleep(5);
            }
            return false;
        }

        /// <summary>
        /// Waits for the game to run the frames, or to end.
        /// </summary>
        public void WaitFrames(int count)
        {
            long target = Interlocked.Read(ref _frames) + count;
            DateTime end = DateTime.UtcNow + TimeSpan.FromSeconds(20);
            while (Interlocked.Read(ref _frames) < target && !_exited.IsSet)
            {
                Assert.True(DateTime.UtcNow < end, "the game stopped running frames");
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// Presses and releases keys together, as a player does.
        /// </summary>
        public void Press(params Keys[] keys)
        {
            Hold(keys);
            Release(keys);
        }

        public void Hold(params Keys[] keys)
        {
            foreach (Keys key in keys)
                SdlInput.Key(key, true);
            WaitFrames(3);
        }

        public void Release(params Keys[] keys)
        {
            foreach (Keys key in keys)
                SdlInput.Key(key, false);
            WaitFrames(3);
        }

        /// <summary>
        /// Presses and releases a button of the virtual pad.
        /// </summary>
        public void Press(SdlInput.PadButton button)
        {
            SdlInput.Button(button, true);
            WaitFrames(3);
            SdlInput.Button(button, false);
            WaitFrames(3);
        }

        /// <summary>
        /// A private field of one of the game's objects.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        public void Dispose()
        {
            if (_running.IsSet)
            {
                Invoke(() => Game.Exit());
                _exited.Wait(TimeSpan.FromSeconds(10));
            }
        }

        /// <summary>
        /// Counts frames and runs the tests' requests on the game's thread before the screen
        /// updates.
        /// </summary>
        private class Hook : GameComponent
        {
            private readonly GameDriver _driver;

            public Hook(GameDriver driver)
                : base(driver.Game)
            {
                _driver = driver;
                UpdateOrder = -1;
            }

            public override void Update(GameTime gameTime)
            {
                Interlocked.Increment(ref _driver._frames);
                Action action;
                while (_driver._actions.TryDequeue(out action))
                    action();
            }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameDriver>
    {
    }
}
