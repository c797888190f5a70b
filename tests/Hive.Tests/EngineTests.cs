/*
 * Tests engine collections and sorting, the persistent key-value store, keyboard-to-gamepad
 * mapping, a lobby slot and a text menu. Tests that need the game's storage, input or screens hand
 * an iterator to GameFixture.Run. The keyboard test pushes raw key events through SDL and yields
 * Func<bool> waits until the keyboard state shows them. The store test saves the real settings
 * file and puts it back around its writes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using AlreVan.GameCommon;
using AlreVan.GameCommon.Lobbies;
using AlreVan.GameCommon.Menus;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace AlreVan.BoardGames.Hive.Tests
{
    /// <summary>
    /// Engine classes the game rests on, used directly; those that need the game's content, input
    /// or storage run on its thread.
    /// </summary>
    [Collection("Game")]
    public class EngineTests
    {
        readonly GameFixture game;

        public EngineTests(GameFixture fixture)
        {
            game = fixture;
        }

        [Fact]
        public void BSetHoldsEachItemOnceAndComparesByContents()
        {
            BSet<int> numbers = Factory<BSet<int>>.Create();
            // The duplicate 3 is dropped and the items come out in order: 3, 1, 2, 3 gives 1, 2,
            // 3.
            numbers.AddRange(new[] { 3, 1, 2, 3 });
            Assert.Equal(3, numbers.Count);
            Assert.Equal(new[] { 1, 2, 3 }, new[] { numbers[0], numbers[1], numbers[2] });

            BSet<string> names = Factory<BSet<string>>.Create();
            names.Add("b");
            // Four items are given and three are held, so the null is not kept.
            names.AddRange(new[] { "c", null, "a" });
            Assert.Equal(3, names.Count);

            // Equal sums of hash codes (1 + 4 and 2 + 3), different contents.
            BSet<int> a = Factory<BSet<int>>.Create(), b = Factory<BSet<int>>.Create();
            a.AddRange(new[] { 1, 4 });
            b.AddRange(new[] { 2, 3 });
            Assert.False(a == b);
            Assert.True(a != b);
        }

        [Fact]
        public void StableSortKeepsNoHoldOnItsComparison()
        {
            // The sort's comparison captures owner. After full collections owner must be
            // unreachable, so StableSort holds on to the delegate nowhere.
            WeakReference owner = SortWithAComparisonOfItsOwn();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            Assert.False(owner.IsAlive);
        }

        /// <summary>
        /// NoInlining keeps owner in a frame that has already returned, so the test method itself
        /// cannot be what keeps it alive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static WeakReference SortWithAComparisonOfItsOwn()
        {
            object owner = new object();
            List<int> values = new List<int> { 3, 1, 2 };
            // The owner == null check makes the lambda capture owner; owner is never null here.
            values.StableSort((x, y) => owner == null ? 0 : x.CompareTo(y));
            Assert.Equal(new[] { 1, 2, 3 }, values);
            return new WeakReference(owner);
        }

        [Fact]
        public void KeyValueStoreOutlivesAnUnreadableFileAndSetsBeforeAnyRead()
        {
            game.Run(KeyValueStoreScript());
        }

        IEnumerable KeyValueStoreScript()
        {
            // The store file the game keeps its settings in, put back as it was afterwards.
            const string file = "keyValueStore_2.dat";
            IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForApplication();
            // kept is null only when no file existed, and the finally block then deletes the file
            // instead of writing it back.
            string kept = storage.FileExists(file) ? Read(storage, file) : null;
            try
            {
                // A key written twice cannot be loaded.
                Write(storage, file, "k=%=KEY=%=1%=%PAIR%=%k=%=KEY=%=2");
                // The unreadable file leaves the new store empty, yet Set still works. A second
                // store then reads 3 from the file, so Set wrote it.
                PersistentKeyValueStore store = new PersistentKeyValueStore(null);
                Assert.Null(store.Get("k"));
                store.Set("k", "3");
                Assert.Equal("3", new PersistentKeyValueStore(null).Get("k"));

                // A value set by another instance must show through store.Get, so Get is not
                // answered from an earlier read.
                new PersistentKeyValueStore(null).Set("k", "4");
                Assert.Equal("4", store.Get("k"));
            }
            finally
            {
                if (kept == null)
                    storage.DeleteFile(file);
                else
                    Write(storage, file, kept);
            }
            yield break;
        }

        static string Read(IsolatedStorageFile storage, string file)
        {
            // The file is opened from the game's isolated store and read whole as text.
            using (StreamReader reader = new StreamReader(storage.OpenFile(file, FileMode.Open)))
                return reader.ReadToEnd();
        }

        static void Write(IsolatedStorageFile storage, string file, string text)
        {
            // CreateFile replaces any existing file, so the text written is the file's entire
            // content.
            using (StreamWriter writer = new StreamWriter(storage.CreateFile(file)))
                writer.Write(text);
        }

        [Fact]
        public void AHeldKeyHoldsItsPadButtonDown()
        {
            game.Run(AHeldKeyScript());
        }

        IEnumerable AHeldKeyScript()
        {
            // Insert stands for the left shoulder, which the main menu leaves alone.
            GamePadHelper keyboard = new GamePadHelper();
            try
            {
                // The key is pushed down, then the script yields until Keyboard.GetState shows it,
                // before GamePadHelper samples.
                Key.Push(true, Key.Insert);
                yield return (Func<bool>)(() => Keyboard.GetState().IsKeyDown(Keys.Insert));
                keyboard.Update();
                Assert.True(keyboard.IsDown(Buttons.LeftShoulder));
                Assert.False(keyboard.IsUp(Buttons.LeftShoulder));
            }
            finally
            {
                // The key is released in finally, so a failed assertion does not leave Insert held
                // for later tests.
                Key.Push(false, Key.Insert);
            }
            // The script waits for the release to reach the keyboard state before sampling again.
            yield return (Func<bool>)(() => Keyboard.GetState().IsKeyUp(Keys.Insert));
            keyboard.Update();
            Assert.False(keyboard.IsDown(Buttons.LeftShoulder));
            Assert.True(keyboard.IsUp(Buttons.LeftShoulder));
        }

        [Fact]
        public void RefreshingAnEmptyLocalSlotLeavesItEmpty()
        {
            game.Run(RefreshEmptySlotScript());
        }

        IEnumerable RefreshEmptySlotScript()
        {
            // Refreshing a slot that holds no player with null must leave it empty and must not
            // raise OnPlayerLeftSlot.
            LobbyPlayerSlot_LocalPlayer slot = new LobbyPlayerSlot_LocalPlayer(LogicalGamerIndex.One);
            int left = 0;
            slot.OnPlayerLeftSlot += (sender, args) => left++;
            slot.RefreshSlot(null);
            Assert.False(slot.IsOccupied);
            Assert.Equal(0, left);
            yield break;
        }

        [Fact]
        public void AMenuChoosesTheOptionItIsGiven()
        {
            game.Run(ChooseOptionScript());
        }

        IEnumerable ChooseOptionScript()
        {
            TextMenuScreenLayer menu = new TextMenuScreenLayer(game.Game.GetScreenByIdentifier(ScreenIdentifier.MainMenu));
            List<string> chosen = new List<string>();
            foreach (string text in new[] { "a", "b", "c" })
                menu.CreateOption(text, () => chosen.Add(text), true);
            // "a" is hovered.
            menu.SelectedOptionIndex = 0;
            // ChooseOption(2) runs the action of "c" although "a" is selected. −1 is out of range,
            // returns false and runs nothing, so "c" is the only entry in chosen.
            Assert.True(menu.ChooseOption(2));
            Assert.False(menu.ChooseOption(-1));
            Assert.Equal(new[] { "c" }, chosen);
            yield break;
        }

        /// <summary>
        /// SDL's own key events, as a keyboard sends them to the game window.
        /// </summary>
        static class Key
        {
            public const int Insert = 0x49;   // SDL_SCANCODE_INSERT; its keycode is the scancode | 1 << 30

            /// <summary>
            /// Bound to the system's SDL2 library; the event is handed over as its raw bytes.
            /// </summary>
            [DllImport("libSDL2-2.0.so.0")] static extern int SDL_PushEvent(byte[] sdlEvent);

            public static void Push(bool down, int scancode)
            {
                // SDL_KeyboardEvent in a 56-byte SDL_Event: type, timestamp, windowID, state,
                // repeat, two pads, then the keysym's scancode and keycode.
                byte[] e = new byte[56];
                // Bytes 0–3 hold the event type, which differs for press and release, and byte 12
                // the pressed state. Bytes 16 and 20 hold the scancode and keycode. Timestamp and
                // window stay zero.
                BitConverter.GetBytes(down ? 0x300 : 0x301).CopyTo(e, 0);
                e[12] = (byte)(down ? 1 : 0);
                BitConverter.GetBytes(scancode).CopyTo(e, 16);
                BitConverter.GetBytes(scancode | 1 << 30).CopyTo(e, 20);
                SDL_PushEvent(e);
            }
        }
    }
}
