// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices Guide (the console's system UI) and
// GamerServicesComponent. A message box is SDL's own (libSDL2 SDL_ShowMessageBox) opened on a worker thread;
// keyboard input is typed into the game window (GameWindow.TextInput) and shown in its title. Results arrive
// through the AsyncCallback, run on the game thread from GamerServicesComponent.Update, and End*.
// Trial: IsTrialMode answers true (unpaid); only a test may change it through SimulateTrialMode.
// The marketplace never sells.
// Test hook: with TestAnswersDialogs set, message boxes are not shown but stay open until TestAnswer
// answers them; TestAnswer also enters text into an open keyboard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon
    {
        Alert, Error
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
            Guide.component = this;
        }

        /// <summary>Runs the callbacks of finished Guide dialogs on the game thread.</summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            Guide.RunFinishedCallbacks();
        }
    }

    public static class Guide
    {
        internal static GamerServicesComponent component;
        private static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        private static int openDialogs;
        private static KeyboardInput keyboard;
        private static GuideResult testBox;
        private static string testBoxTitle;

        /// <summary>Test hook: message boxes wait for TestAnswer instead of being shown.</summary>
        public static bool TestAnswersDialogs { get; set; }

        /// <summary>Test hook: answers the open message box (button index or null) or keyboard input (text or
        /// null); returns the title of the message box answered, or null.</summary>
        public static string TestAnswer(object answer)
        {
            if (keyboard != null)
            {
                keyboard.Close((string)answer);
                return null;
            }
            GuideResult box = Interlocked.Exchange(ref testBox, null);
            if (box != null)
                Finish(box, (int?)answer);
            return box == null ? null : testBoxTitle;
        }

        /// <summary>True while a message box or keyboard input is open.</summary>
        public static bool IsVisible
        {
            get { return Volatile.Read(ref openDialogs) > 0; }
        }

        /// <summary>Unpaid until a test sets this to false.</summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode
        {
            get { return SimulateTrialMode; }
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            string[] labels = buttons.ToArray();
            GuideResult result = Open(callback, state);
            if (TestAnswersDialogs)
            {
                testBoxTitle = title;
                testBox = result;
                return result;
            }
            Thread thread = new Thread(() => Finish(result, SdlMessageBox.Show(title, text, labels, focusButton, icon)));
            thread.IsBackground = true;
            thread.Name = "Guide message box";
            thread.Start();
            return result;
        }

        /// <summary>The chosen button's index, or null when the box was closed without a choice.</summary>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)End(result);
        }

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText,
            AsyncCallback callback, object state)
        {
            if (component == null)
                throw new InvalidOperationException("Keyboard input needs a GamerServicesComponent.");
            if (keyboard != null)
                throw new InvalidOperationException("Keyboard input is already open.");
            GuideResult result = Open(callback, state);
            keyboard = new KeyboardInput(component.Game.Window, title + " - " + description, defaultText, result);
            return result;
        }

        /// <summary>The typed text, or null when cancelled.</summary>
        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)End(result);
        }

        /// <summary>Signs a gamer in on the next pad that has none.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            SignedInGamer gamer = Gamer.SignInNextPad();
            if (gamer != null)
                SignedInGamer.RaiseSignedIn(gamer);
        }

        /// <summary>There is nobody to invite here.</summary>
        public static void ShowGameInvite(PlayerIndex player, IEnumerable<Gamer> recipients)
        {
        }

        /// <summary>The marketplace offer: nothing can be bought here, so the game stays in trial mode.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            BeginShowMessageBox(player, "Marketplace",
                "The full version can't be bought here. The game stays in trial mode.",
                new string[] { "OK" }, 0, MessageBoxIcon.Alert, null, null);
        }

        private static GuideResult Open(AsyncCallback callback, object state)
        {
            Interlocked.Increment(ref openDialogs);
            return new GuideResult(callback, state);
        }

        /// <summary>Closes the dialog (IsVisible drops first), completes the result and queues its callback.</summary>
        private static void Finish(GuideResult result, object value)
        {
            result.Value = value;
            Interlocked.Decrement(ref openDialogs);
            result.Complete();
            if (result.Callback != null)
                RunOnGameThread(() => result.Callback(result));
        }

        internal static void RunFinishedCallbacks()
        {
            Action action;
            while (posted.TryDequeue(out action))
                action();
        }

        /// <summary>For the Guide's and the other stand-ins' callbacks: runs the action on the game thread, or
        /// at once when there is no GamerServicesComponent.</summary>
        internal static void RunOnGameThread(Action action)
        {
            if (component != null)
                posted.Enqueue(action);
            else
                action();
        }

        private static object End(IAsyncResult result)
        {
            GuideResult guideResult = (GuideResult)result;
            guideResult.AsyncWaitHandle.WaitOne();
            return guideResult.Value;
        }

        private sealed class GuideResult : IAsyncResult
        {
            private readonly ManualResetEvent done = new ManualResetEvent(false);
            private volatile bool isCompleted;

            public GuideResult(AsyncCallback callback, object state)
            {
                Callback = callback;
                AsyncState = state;
            }

            public AsyncCallback Callback { get; }
            public object Value { get; set; }
            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle { get { return done; } }
            public bool CompletedSynchronously { get { return false; } }
            public bool IsCompleted { get { return isCompleted; } }

            public void Complete()
            {
                isCompleted = true;
                done.Set();
            }
        }

        /// <summary>Text typed into the game window; the prompt and text show in the window title.
        /// Enter accepts, Escape cancels (null), Backspace deletes.</summary>
        private sealed class KeyboardInput
        {
            private readonly GameWindow window;
            private readonly string prompt;
            private readonly string savedTitle;
            private readonly StringBuilder text;
            private readonly GuideResult result;

            public KeyboardInput(GameWindow window, string prompt, string defaultText, GuideResult result)
            {
                this.window = window;
                this.prompt = prompt;
                this.result = result;
                savedTitle = window.Title;
                text = new StringBuilder(defaultText ?? "");
                window.TextInput += OnTextInput;
                ShowText();
            }

            private void ShowText()
            {
                window.Title = prompt + ": " + text + "_   (Enter = OK, Esc = cancel)";
            }

            private void OnTextInput(object sender, TextInputEventArgs e)
            {
                if (e.Key == Keys.Enter)
                    Close(text.ToString());
                else if (e.Key == Keys.Escape)
                    Close(null);
                else
                {
                    if (e.Key == Keys.Back)
                    {
                        if (text.Length > 0)
                            text.Length--;
                    }
                    else if (!char.IsControl(e.Character))
                        text.Append(e.Character);
                    ShowText();
                }
            }

            public void Close(string value)
            {
                window.TextInput -= OnTextInput;
                window.Title = savedTitle;
                keyboard = null;
                Finish(result, value);
            }
        }

        /// <summary>SDL's own message box (blocks its thread until the player answers).</summary>
        private static class SdlMessageBox
        {
            private const string Lib = "libSDL2-2.0.so.0";
            private const uint ERROR = 0x10, WARNING = 0x20, BUTTONS_LEFT_TO_RIGHT = 0x80;
            private const uint RETURNKEY_DEFAULT = 1;

            [StructLayout(LayoutKind.Sequential)]
            private struct ButtonData
            {
                public uint flags;
                public int buttonid;
                public IntPtr text;
            }

            [StructLayout(LayoutKind.Sequential)]
            private struct MessageBoxData
            {
                public uint flags;
                public IntPtr window;
                public IntPtr title;
                public IntPtr message;
                public int numbuttons;
                public IntPtr buttons;
                public IntPtr colorScheme;
            }

            [DllImport(Lib)]
            private static extern int SDL_ShowMessageBox(ref MessageBoxData data, ref int buttonid);

            [DllImport(Lib)]
            private static extern IntPtr SDL_GetError();

            /// <summary>The chosen button's index, or null when closed without a choice or when no box could be shown.</summary>
            public static int? Show(string title, string text, string[] labels, int focusButton, MessageBoxIcon icon)
            {
                List<IntPtr> strings = new List<IntPtr>();
                int size = Marshal.SizeOf<ButtonData>();
                IntPtr buttons = Marshal.AllocHGlobal(size * Math.Max(1, labels.Length));
                try
                {
                    for (int i = 0; i < labels.Length; i++)
                    {
                        ButtonData button = new ButtonData
                        {
                            flags = i == focusButton ? RETURNKEY_DEFAULT : 0,
                            buttonid = i,
                            text = Utf8(labels[i], strings)
                        };
                        Marshal.StructureToPtr(button, buttons + i * size, false);
                    }
                    MessageBoxData data = new MessageBoxData
                    {
                        flags = (icon == MessageBoxIcon.Error ? ERROR : WARNING) | BUTTONS_LEFT_TO_RIGHT,
                        title = Utf8(title, strings),
                        message = Utf8(text, strings),
                        numbuttons = labels.Length,
                        buttons = buttons
                    };
                    int chosen = -1;
                    if (SDL_ShowMessageBox(ref data, ref chosen) < 0)
                    {
                        Console.Error.WriteLine("Guide: no message box: " + Marshal.PtrToStringUTF8(SDL_GetError()));
                        return null;
                    }
                    return chosen >= 0 && chosen < labels.Length ? chosen : (int?)null;
                }
                finally
                {
                    foreach (IntPtr s in strings)
                        Marshal.FreeCoTaskMem(s);
                    Marshal.FreeHGlobal(buttons);
                }
            }

            private static IntPtr Utf8(string s, List<IntPtr> strings)
            {
                IntPtr p = Marshal.StringToCoTaskMemUTF8(s ?? "");
                strings.Add(p);
                return p;
            }
        }
    }
}
