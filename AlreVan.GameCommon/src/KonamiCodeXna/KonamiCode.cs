/*
 * Watches the keyboard and gamepads for the ten-step sequence and raises CodeEnteredRight when a
 * source completes it, or CodeEnteredWrong on a wrong press. Callers poll checkKeyboard and
 * checkPlayerIndex, typically once per frame. Each compares the current device state with the
 * state saved on its previous call to find newly pressed keys or buttons. It then reports success
 * or failure to RecordSuccessByPlayerIndex, which advances or resets a progress counter. The
 * keyboard has one counter, and each gamepad player has its own in a dictionary, so players
 * progress independently.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using KonamiCodeXna;

namespace KonamiCodeXna
{
    public class KonamiCode
    {
        public event CodeEnteredEventHandler CodeEnteredRight;
        public event CodeEnteredEventHandler CodeEnteredWrong;

        // Up, Up, Down, Down, Left, Right, Left, Right, B, A
        private Keys[] correctKeySequence = new Keys[10] { Keys.Up, Keys.Up, Keys.Down, Keys.Down, Keys.Left, Keys.Right, Keys.Left, Keys.Right, Keys.B, Keys.A };

        /// <summary>
        /// This is the gamepad counterpart of the key sequence, step for step.
        /// </summary>
        private Buttons[] correctButtonSequence = new Buttons[10] { Buttons.DPadUp, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight, Buttons.DPadLeft, Buttons.DPadRight, Buttons.B, Buttons.A};

        /// <summary>
        /// Index of the next expected key. It stays between 0 and 9 because reaching 10 resets it,
        /// so it is always a valid index into correctKeySequence.
        /// </summary>
        private int numCorrectKeyboard;
        /// <summary>
        /// The same kind of progress counter, kept per player index; a missing entry counts as 0.
        /// </summary>
        private Dictionary<int, int> numCorrectByPlayerIndex;

        /// <summary>
        /// A player index has no entry until it has been checked once, so on that first check
        /// WasButtonPressed treats any held button as newly pressed.
        /// </summary>
        private Dictionary<int, GamePadState> previousGamePadStateByPlayerIndex;
        private KeyboardState previousKeyState;

        /// <summary>
        /// Built on first use from the distinct buttons in the sequence: DPad up, down, left,
        /// right, B and A.
        /// </summary>
        private IList<Buttons> buttonsToCheck;

        public KonamiCode()
        {
            numCorrectKeyboard = 0;
            numCorrectByPlayerIndex = new Dictionary<int, int>();
            previousGamePadStateByPlayerIndex = new Dictionary<int, GamePadState>();
        }

        public void checkKeyboard()
        {
            bool correctKey = false;

            KeyboardState keyboardState = Keyboard.GetState();

            // Only a key that was not down on the previous call counts, so holding keys does
            // nothing. Any new key, even one outside the sequence, is judged.
            if (WasAnyKeyPressed(keyboardState))
            {
                // If several keys go down in the same call, the press still counts as correct as
                // long as the expected key is among them.
                if (WasKeyPressed(correctKeySequence[numCorrectKeyboard], keyboardState))
                {
                    correctKey = true;
                }

                RecordSuccessByPlayerIndex(correctKey, null);
            }

            // This is saved after the checks because both WasAnyKeyPressed and WasKeyPressed read
            // previousKeyState as the previous call's state.
            previousKeyState = keyboardState;
        }

        public void checkPlayerIndex(PlayerIndex playerIndex)
        {
            bool correctButton = false;

            int numInSequence = 0;
            if (numCorrectByPlayerIndex.ContainsKey((int)playerIndex))
            {
                numInSequence = numCorrectByPlayerIndex[(int)playerIndex];
            }

            GamePadState currentGamePadState = GamePad.GetState(playerIndex);

            // Only buttons from the sequence are tested, so pressing any other button never counts
            // as a wrong entry.
            if (IsAnyButtonPressed(playerIndex, currentGamePadState))
            {
                if (WasButtonPressed(correctButtonSequence[numInSequence], playerIndex, currentGamePadState))
                {
                    correctButton = true;
                }

                RecordSuccessByPlayerIndex(correctButton, playerIndex);
            }

            // Saved after the checks so the next call compares against this state.
            previousGamePadStateByPlayerIndex[(int)playerIndex] = currentGamePadState;
        }

        public bool WasAnyKeyPressed(KeyboardState keyboardState)
        {
            Keys[] currentKeys = keyboardState.GetPressedKeys();

            bool newKeyPressed = false;

            // In the past this function was returning key modifiers pressed event when none of the keys had been pressed.
            // This was causing some issues.  Checking the array for "0" is a workaround.  ¯\_(ツ)_/¯
            bool empty = (currentKeys.Length == 0 || (currentKeys.Length == 1 && currentKeys[0] == Keys.None));

            if (!empty)
            {
                Keys[] previousKeys = previousKeyState.GetPressedKeys();

                // Loop through all the current keys being pressed to see if one of them is new
                for (int i = 0; i < currentKeys.Length && !newKeyPressed; i++)
                {
                    // Example: previous keys {Up} and current keys {Up, Down}. Up is found in the
                    // previous keys but Down is not, so the result is true and the loop stops.
                    Keys key = currentKeys[i];
                    bool wasDown = false;

                    // Loop through all previous keys to see if it's different from the current key
                    for (int j = 0; j < previousKeys.Length && !wasDown; j++)
                    {
                        wasDown = key == previousKeys[j];
                    }

                    // Didn't find the matching current key in the previous keys
                    if (!wasDown)
                    {
                        newKeyPressed = true;
                    }
                }
            }

            return newKeyPressed;
        }

        private bool WasKeyPressed(Keys keyToCheck, KeyboardState keyboardState)
        {
            // True only on the transition: the key was up on the previous call and is down now.
            return previousKeyState.IsKeyUp(keyToCheck) && keyboardState.IsKeyDown(keyToCheck);
        }

        private bool IsAnyButtonPressed(PlayerIndex playerIndex, GamePadState currentGamePadState)
        {
            bool anyPressed = false;

            // Do this only once to save some cycles in future iterations
            if (buttonsToCheck == null)
            {
                Dictionary<int, bool> buttonsToCheckSet = new Dictionary<int, bool>();
                foreach (Buttons button in correctButtonSequence)
                {
                    // The dictionary serves as a set, so a button repeated in the sequence appears
                    // only once.
                    buttonsToCheckSet[(int) button] = false;
                }

                List<Buttons> buttons = new List<Buttons>();
                foreach (int i in buttonsToCheckSet.Keys)
                {
                    buttons.Add((Buttons) i);
                }

                buttonsToCheck = buttons;
            }

            for (int i = 0; i < buttonsToCheck.Count; i++)
            {
                Buttons buttonToCheck = buttonsToCheck[i];
                // Stops at the first sequence button that went down since the saved state.
                anyPressed = anyPressed || WasButtonPressed(buttonToCheck, playerIndex, currentGamePadState);

                if (anyPressed)
                {
                    break;
                }
            }

            return anyPressed;
        }

        private bool WasButtonPressed(Buttons button, PlayerIndex playerIndex, GamePadState currentGamePadState)
        {
            bool pressed;

            if (previousGamePadStateByPlayerIndex.ContainsKey((int)playerIndex))
            {
                pressed = previousGamePadStateByPlayerIndex[(int)playerIndex].IsButtonUp(button) && currentGamePadState.IsButtonDown(button);
            }
            else
            {
                pressed = currentGamePadState.IsButtonDown(button);
            }

            return pressed;
        }

        /// <summary>
        /// A null player index selects the keyboard counter; otherwise it selects that gamepad's
        /// counter. A correct press advances the counter, and completing all ten steps raises
        /// CodeEnteredRight.
        /// </summary>
        public void RecordSuccessByPlayerIndex(bool rightCode, PlayerIndex? playerIndex)
        {
            if (rightCode)
            {
                if (!playerIndex.HasValue)
                {
                    numCorrectKeyboard++;
                    if (numCorrectKeyboard >= correctKeySequence.Length)
                    {
                        // The counter is reset before the event is raised, so a handler already
                        // sees zero progress and the next press starts a new attempt.
                        numCorrectKeyboard = 0;
                        var args = new KonamiCodeEventArgs(playerIndex);
                        if (CodeEnteredRight != null)
                        {
                            CodeEnteredRight(this, args);
                        }
                    }
                }
                else
                {
                    if (numCorrectByPlayerIndex.ContainsKey((int)playerIndex.Value))
                    {
                        numCorrectByPlayerIndex[(int)playerIndex.Value] = numCorrectByPlayerIndex[(int)playerIndex.Value] + 1;
                    }
                    else
                    {
                        // A player with no entry yet reaches step 1 here.
                        numCorrectByPlayerIndex[(int)playerIndex.Value] = 1;
                    }

                    if (numCorrectByPlayerIndex[(int)playerIndex.Value] >= correctButtonSequence.Length)
                    {
                        numCorrectByPlayerIndex[(int)playerIndex.Value] = 0;
                        var args = new KonamiCodeEventArgs(playerIndex);
                        if (CodeEnteredRight != null)
                        {
                            CodeEnteredRight(this, args);
                        }
                    }
                }
            }

            else
            {
                // A wrong press resets the counter to 0 and is not counted as a first step. For
                // example, Up, Up, Up resets on the third Up, and the sequence starts again from
                // the next press. CodeEnteredWrong fires even if the counter was already 0.
                if (!playerIndex.HasValue)
                {
                    numCorrectKeyboard = 0;
                }
                else
                {
                    numCorrectByPlayerIndex[(int)playerIndex.Value] = 0;
                }
                var args = new KonamiCodeEventArgs(playerIndex);
                if (CodeEnteredWrong != null)
                {
                    CodeEnteredWrong(this, args);
                }
            }
        }
    }
}
