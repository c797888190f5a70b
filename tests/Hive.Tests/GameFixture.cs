using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using AlreVan.GameCommon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

// The game and the rule tests share the program's static pools and army claims, so tests run
// one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlreVan.BoardGames.Hive.Tests
{
    /// <summary>
    /// The program's own Game, built as Program.Main builds it, running on a thread of its own for
    /// the whole test run, with SDL's virtual game controllers as the pads of PlayerIndex.One and Two.
    /// Tests hand it scripts that run inside the game's Update: each yielded step is null (wait one
    /// frame), a Func&lt;bool&gt; (wait until it holds) or a nested IEnumerable (run in place).
    /// Needs a display (Xvfb) and ALSOFT_DRIVERS=null where there is no sound card.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        public HiveController Controller { get; private set; }
        public Game<HiveGameData, HiveGameSettings, HivePlayerData> Game { get; private set; }
        public VirtualPad Pad { get; private set; }
        /// <summary>The pad of PlayerIndex.Two.</summary>
        public VirtualPad Pad2 { get; private set; }

        readonly Thread _thread;
        readonly string _storage = Path.Combine(Path.GetTempPath(), "hive-tests-" + Environment.ProcessId);
        readonly BlockingCollection<Job> _jobs = new BlockingCollection<Job>();
        readonly ManualResetEventSlim _started = new ManualResetEventSlim();
        Exception _crash;

        class Job
        {
            public IEnumerable Script;
            public TimeSpan Timeout;
            public Exception Failure;
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();
        }

        public GameFixture()
        {
            Environment.SetEnvironmentVariable("ALREVAN_STORAGE_DIR", _storage);
            // Online tests meet on ports of this run's own, below the ephemeral range.
            Environment.SetEnvironmentVariable("HIVE_NET_PORT", (20000 + Environment.ProcessId % 1000 * 8).ToString());
            _thread = new Thread(RunGame) { IsBackground = true, Name = "Game" };
            _thread.Start();
            _started.Wait();
        }

        void RunGame()
        {
            try
            {
                Controller = new HiveController();
                Game = new Game<HiveGameData, HiveGameSettings, HivePlayerData>(Controller);
                Pad = new VirtualPad();
                Pad2 = new VirtualPad();
                Game.Components.Add(new ScriptRunner(Game, this));
                _started.Set();
                Game.Run();
            }
            catch (Exception e)
            {
                _crash = e;
            }
            _started.Set();
            foreach (Job job in _jobs)
            {
                job.Failure = new Exception("The game stopped", _crash);
                job.Done.Set();
            }
        }

        /// <summary>
        /// Runs the script on the game thread and waits for it; rethrows what it threw.
        /// </summary>
        public void Run(IEnumerable script, int timeoutSeconds = 60)
        {
            if (_crash != null)
                throw new Exception("The game stopped", _crash);
            Job job = new Job { Script = script, Timeout = TimeSpan.FromSeconds(timeoutSeconds) };
            _jobs.Add(job);
            if (!job.Done.Wait(job.Timeout + TimeSpan.FromSeconds(30)))
                throw new TimeoutException("The game did not answer");
            if (job.Failure != null)
                throw new Exception("Script failed: " + job.Failure.Message, job.Failure);
        }

        /// <summary>
        /// Waits until the given screen is the current one.
        /// </summary>
        public Func<bool> On(ScreenIdentifier screen)
        {
            return () => Game.CurrentScreenIdentifier == screen;
        }

        /// <summary>
        /// Presses a button of the virtual pad (of PlayerIndex.One unless told) and lets go of it.
        /// </summary>
        public IEnumerable Press(Buttons button, PlayerIndex player = PlayerIndex.One)
        {
            // Updates can run several times between two reads of the pad, so each change waits
            // until the game has seen it.
            GamePadHelper pad = InputHelper.GamePads[player];
            VirtualPad device = player == PlayerIndex.One ? Pad : Pad2;
            device.Set(button, true);
            yield return (Func<bool>)(() => pad.IsDown(button));
            device.Set(button, false);
            yield return (Func<bool>)(() => !pad.IsDown(button));
        }

        /// <summary>
        /// Waits for the given number of frames.
        /// </summary>
        public IEnumerable Frames(int count)
        {
            for (int i = 0; i < count; i++)
                yield return null;
        }

        public void Dispose()
        {
            Run(Exit());
            _thread.Join(TimeSpan.FromSeconds(10));
            if (Directory.Exists(_storage))
                Directory.Delete(_storage, true);
        }

        IEnumerable Exit()
        {
            Game.Exit();
            yield break;
        }

        /// <summary>
        /// Runs the scripts one after another, a step a frame, after every other component.
        /// </summary>
        class ScriptRunner : GameComponent
        {
            readonly GameFixture _fixture;
            readonly Stack<IEnumerator> _steps = new Stack<IEnumerator>();
            Job _job;
            Func<bool> _waitFor;
            DateTime _deadline;

            public ScriptRunner(Microsoft.Xna.Framework.Game game, GameFixture fixture)
                : base(game)
            {
                _fixture = fixture;
                UpdateOrder = int.MaxValue;
            }

            public override void Update(GameTime gameTime)
            {
                if (_job == null)
                {
                    if (!_fixture._jobs.TryTake(out _job))
                        return;
                    _steps.Push(_job.Script.GetEnumerator());
                    _deadline = DateTime.Now + _job.Timeout;
                }
                try
                {
                    if (DateTime.Now > _deadline)
                        throw new TimeoutException("Timed out on screen " + _fixture.Game.CurrentScreenIdentifier);
                    if (Step())
                        Finish(null);
                }
                catch (Exception e)
                {
                    Finish(e);
                }
            }

            /// <summary>
            /// Runs the script up to its next wait; true when it has ended.
            /// </summary>
            bool Step()
            {
                if (_waitFor != null)
                {
                    if (!_waitFor())
                        return false;
                    _waitFor = null;
                }
                while (_steps.Count > 0)
                {
                    IEnumerator top = _steps.Peek();
                    if (!top.MoveNext())
                    {
                        _steps.Pop();
                        continue;
                    }
                    if (top.Current == null)
                        return false;
                    if (top.Current is Func<bool> condition)
                    {
                        if (!condition())
                        {
                            _waitFor = condition;
                            return false;
                        }
                    }
                    else if (top.Current is IEnumerable nested)
                        _steps.Push(nested.GetEnumerator());
                }
                return true;
            }

            void Finish(Exception failure)
            {
                _steps.Clear();
                _waitFor = null;
                _job.Failure = failure;
                _job.Done.Set();
                _job = null;
            }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    /// <summary>
    /// SDL's virtual game controller: the device stand-in for a pad that can't be plugged in here.
    /// MonoGame reports it as the connected GamePad of PlayerIndex.One.
    /// </summary>
    public sealed class VirtualPad
    {
        const string SDL = "libSDL2-2.0.so.0";
        [DllImport(SDL)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(SDL)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(SDL)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);

        // SDL_GameControllerButton numbering.
        static readonly Dictionary<Buttons, int> ButtonIndex = new Dictionary<Buttons, int>
        {
            { Buttons.A, 0 }, { Buttons.B, 1 }, { Buttons.X, 2 }, { Buttons.Y, 3 }, { Buttons.Back, 4 },
            { Buttons.BigButton, 5 }, { Buttons.Start, 6 }, { Buttons.LeftStick, 7 }, { Buttons.RightStick, 8 },
            { Buttons.LeftShoulder, 9 }, { Buttons.RightShoulder, 10 }, { Buttons.DPadUp, 11 },
            { Buttons.DPadDown, 12 }, { Buttons.DPadLeft, 13 }, { Buttons.DPadRight, 14 },
        };

        readonly IntPtr _joystick;

        public VirtualPad()
        {
            int index = SDL_JoystickAttachVirtual(1, 6, 15, 0);
            _joystick = SDL_JoystickOpen(index);
            if (index < 0 || _joystick == IntPtr.Zero)
                throw new InvalidOperationException("SDL could not attach a virtual game controller");
        }

        public void Set(Buttons button, bool down)
        {
            SDL_JoystickSetVirtualButton(_joystick, ButtonIndex[button], (byte)(down ? 1 : 0));
        }

        /// <summary>
        /// Sets a stick: 0 left, 1 right; x to the right, y up, each from -1 to 1.
        /// </summary>
        public void SetStick(int stick, Vector2 value)
        {
            SDL_JoystickSetVirtualAxis(_joystick, stick * 2, (short)(value.X * short.MaxValue));
            SDL_JoystickSetVirtualAxis(_joystick, stick * 2 + 1, (short)(-value.Y * short.MaxValue));
        }
    }
}
