/*
 * Reads one player's gamepad and the keyboard, with a fixed table that lets keys stand in for
 * buttons. Update must run once per frame: it moves the current states into the previous ones
 * before polling, and WasPressed and WasReleased compare the two. While the guide is visible,
 * every query reports no input. The stick used for movement follows the signed-in profile of the
 * player and is reloaded whenever a gamer signs in or out.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;


namespace AlreVan.GameCommon
{
    public class GamePadHelper
    {
        /// <summary>
        /// Keyed by the Buttons value cast to int. The D-pad and left-stick directions share the
        /// same arrow keys, so one arrow key reports both the D-pad button and the left-stick
        /// button.
        /// </summary>
        Dictionary<int, Keys> _keyMapping = new Dictionary<int, Keys>();
        PlayerIndex playerIndex;
        Game game;
        GamePadState previousState, state;
        KeyboardState previousKeyState, keyState;
        Thumbstick _movementThumbstick;
        /// <summary>
        /// When true, the gamepad is never polled and its states keep their initial values.
        /// </summary>
        bool keyboardOnly;


        /// <summary>
        /// Keyboard-only helper: no player is bound and no sign-in events are watched.
        /// </summary>
        public GamePadHelper()
        {
            this.keyboardOnly = true;
            _keyMapping.Add((int)Buttons.Start, Keys.Home);
            _keyMapping.Add((int)Buttons.Back, Keys.End);
            _keyMapping.Add((int)Buttons.A, Keys.A);
            _keyMapping.Add((int)Buttons.B, Keys.B);
            _keyMapping.Add((int)Buttons.X, Keys.X);
            _keyMapping.Add((int)Buttons.Y, Keys.Y);
            _keyMapping.Add((int)Buttons.DPadUp, Keys.Up);
            _keyMapping.Add((int)Buttons.DPadDown, Keys.Down);
            _keyMapping.Add((int)Buttons.DPadLeft, Keys.Left);
            _keyMapping.Add((int)Buttons.DPadRight, Keys.Right);
            _keyMapping.Add((int)Buttons.LeftThumbstickUp, Keys.Up);
            _keyMapping.Add((int)Buttons.LeftThumbstickDown, Keys.Down);
            _keyMapping.Add((int)Buttons.LeftThumbstickLeft, Keys.Left);
            _keyMapping.Add((int)Buttons.LeftThumbstickRight, Keys.Right);
            _keyMapping.Add((int)Buttons.LeftShoulder, Keys.Insert);
            _keyMapping.Add((int)Buttons.RightShoulder, Keys.PageUp);
        }

        public GamePadHelper(PlayerIndex player)
            : this()
        {
            this.keyboardOnly = false;
            this.playerIndex = player;
            this.ReloadThumbstickPreferences();
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(GamePadHelper_SignedIn);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(GamePadHelper_SignedOut);
        }

        /// <summary>
        /// The handlers removed are new delegates, which C# matches to the earlier subscriptions by
        /// target and method.
        /// </summary>
        ~GamePadHelper()
        {
            SignedInGamer.SignedIn -= new EventHandler<SignedInEventArgs>(GamePadHelper_SignedIn);
            SignedInGamer.SignedOut -= new EventHandler<SignedOutEventArgs>(GamePadHelper_SignedOut);
        }
        private void ReloadThumbstickPreferences()
        {
            // Identify the signed in gamer for this player
            SignedInGamer signedInGamerForPlayer = null;
            // If more than one gamer matches, the last one found is used.
            foreach (SignedInGamer currGamer in SignedInGamer.SignedInGamers)
            {
                if (currGamer.PlayerIndex == playerIndex)
                {
                    signedInGamerForPlayer = currGamer;
                }
            }

            // With no signed-in gamer for this player, movement defaults to the left stick.
            if (signedInGamerForPlayer == null)
            {
                _movementThumbstick = Thumbstick.Left;
                return;
            }

            _movementThumbstick =  signedInGamerForPlayer.GameDefaults.MoveWithRightThumbStick ? Thumbstick.Right : Thumbstick.Left;
        }

        public void GamePadHelper_SignedIn(object sender, SignedInEventArgs args)
        {
            this.ReloadThumbstickPreferences();
        }

        public void GamePadHelper_SignedOut(object sender, SignedOutEventArgs args)
        {
            this.ReloadThumbstickPreferences();
        }

        public Boolean IsDown(Buttons button)
        {
            Boolean hasMappedKey = _keyMapping.ContainsKey((int)button);
            // While the guide is visible, every button reads as up and no key edges are reported.
            // Otherwise the button is down when the pad or its mapped key holds it down.
            return !GuideUtil.IsVisible && (state.IsButtonDown(button) || (hasMappedKey && keyState.IsKeyDown(this._keyMapping[(int)button])));
        }

        public Boolean IsUp(Buttons button)
        {
            Boolean hasMappedKey = _keyMapping.ContainsKey((int)button);
            // Up only when both the pad and the mapped key read up, so a button held only on the
            // keyboard reads down.
            return GuideUtil.IsVisible || (state.IsButtonUp(button) && (!hasMappedKey || keyState.IsKeyUp(this._keyMapping[(int)button])));
        }

        public Boolean WasPressed(Buttons button)
        {
            Boolean hasMappedKey = _keyMapping.ContainsKey((int)button);
            // True only on the update where the button or its mapped key goes from up to down
            // between the previous and current states.
            return !GuideUtil.IsVisible && ((previousState.IsButtonUp(button) && state.IsButtonDown(button)) || (hasMappedKey && (previousKeyState.IsKeyUp(this._keyMapping[(int)button]) && keyState.IsKeyDown(this._keyMapping[(int)button]))));
        }

        public Boolean WasReleased(Buttons button)
        {
            Boolean hasMappedKey = _keyMapping.ContainsKey((int)button);
            return !GuideUtil.IsVisible && ((previousState.IsButtonDown(button) && state.IsButtonUp(button)) || (hasMappedKey && (previousKeyState.IsKeyDown(this._keyMapping[(int)button]) && keyState.IsKeyUp(this._keyMapping[(int)button]))));
        }

        public Boolean WasKeyPressed(Keys keyToTest)
        {
            return !GuideUtil.IsVisible && (previousKeyState.IsKeyDown(keyToTest) && keyState.IsKeyUp(keyToTest));
        }

        public Thumbstick GetMovementThumbstick()
        {
            return this._movementThumbstick;
        }

        public Vector2 GetMovementThumbstickState()
        {
            if (GuideUtil.IsVisible)
            {
                return Vector2.Zero;
            }
            return GetThumbstickState(GetMovementThumbstick());
        }

        /// <summary>
        /// Apart from the guide check, the raw stick value is returned with no dead zone applied.
        /// </summary>
        public Vector2 GetThumbstickState(Thumbstick Thumbstick)
        {
			Vector2 stickState = Thumbstick == Thumbstick.Left ? state.ThumbSticks.Left : state.ThumbSticks.Right;
			if (GuideUtil.IsVisible)
			{
				return Vector2.Zero;
			}
			return stickState;
        }

        public bool ThumbstickMovementIsSignificant(Thumbstick Thumbstick)
        {
            Vector2 thumbstickState = this.GetThumbstickState(Thumbstick);
            return ThumbstickMovementIsSignificant(thumbstickState);
        }

        public static Boolean ThumbstickMovementIsSignificant(Vector2 thumbstickState)
        {
            Single defaultPercentToIgnore = 15.0f;
            return ThumbstickMovementIsSignificant(thumbstickState, defaultPercentToIgnore);
        }

        /// <summary>
        /// Treats percentToIgnore as a radius in percent of full deflection and compares squared
        /// lengths, which avoids a square root. With the default 15 the radius is 0.15, so (0.1,
        /// 0.1), with a squared length of 0.02 under 0.0225, is not significant. A zero or negative
        /// percent makes every reading significant.
        /// </summary>
        public static Boolean ThumbstickMovementIsSignificant(Vector2 thumbstickState, Single percentToIgnore)
        {
            Boolean result = true;

            if (percentToIgnore > 0.0f)
            {
                Single x = thumbstickState.X;
                Single y = thumbstickState.Y;
                Single mag = percentToIgnore / 100.0f;

                if ((x * x + y * y) < (mag * mag))
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// This function takes the given thumbstick value and returns its angle.
        /// The return value is a Single between 0 and 360 and represents the number of degrees that the 
        /// thumbstick is currently pointing in. If no direction is currently given by the user, this method will return 0.
        /// </summary>
        /// <param name="thumbstickState">The current thumbstick state to be read.</param>
        /// <returns>The angle that the thumbstick is in represented as a single between 0 and 360</returns>
        public static Single GetThumbstickAngle(Vector2 thumbstickState)
        {
            // Atan2 gives -180 to 180 degrees, and adding 360 to negative-y results gives 0 to
            // 360. For example, (0, -1) is -90 and becomes 270, while (-1, 0) stays 180.
            Single result = 0;

            Single x = thumbstickState.X;
            Single y = thumbstickState.Y;
            Single radians = (Single)Math.Atan2(y, x);
            result = MathHelper.ToDegrees(radians);
            if (y < 0)
            {
                result = 360 + result;
            }
            return result;
        }

        #region Gamepad calls
        public void Update(Game game)
        {
            this.Update();
            this.game = game;
        }

        public void Update()
        {
            // The keyboard is polled in both modes.
            if (!this.keyboardOnly)
            {
                this.previousState = state;
                this.state = GamePad.GetState(playerIndex);
            }
            // Calling Update twice in one frame makes the previous state equal the current one and
            // hides that frame's press and release edges.
            this.previousKeyState = this.keyState;
            this.keyState = Keyboard.GetState();
        }
        #endregion
    }
}
