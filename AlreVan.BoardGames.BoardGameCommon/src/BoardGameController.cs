/*
 * Abstract base for board game controllers. It resets game data and rebuilds the board on
 * initialize and new game, passes the turn from one player to the next, turns thumbstick input
 * into cursor movement, and saves or loads game state as XML. Subclasses supply BuildBoard,
 * EnsureCursorEnabled, WriteState and LoadState, and may override the cursor speed, scale and
 * bounds. Save and LoadGame store the file name in a field and open the storage device selector,
 * and the matching callback reads that field later, so a second call made before a callback runs
 * changes the file that callback uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreVan.GameCommon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Xml;
using System.IO;

namespace AlreVan.BoardGames.BoardGameCommon
{
    public abstract class BoardGameController<TGameData, TGameSettings, TPlayerData, TBoardType> : GameController<TGameData, TGameSettings, TPlayerData>, IBoardGameController<TGameData, TGameSettings, TPlayerData, TBoardType>
        where TGameData : IBoardGameGameData<TGameSettings, TPlayerData, TBoardType>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IBoardGamePlayerData, new()
        where TBoardType : IBoard, new()
    {
        /// <summary>
        /// Written by Save and LoadGame and read by SaveCallback and LoadGameCallback; each Save or
        /// LoadGame call overwrites it.
        /// </summary>
        protected string fileNameForAsyncAction;

        public BoardGameController()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            // The reset comes after the base call, so game data is cleared and the board built
            // once base setup has run.
            ResetBoard();
        }

        public override void NewGame()
        {
            base.NewGame();
            ResetBoard();
        }

        /// <summary>
        /// Order matters: game data is reset first, and then the subclass's BuildBoard runs on that
        /// reset data.
        /// </summary>
        protected void ResetBoard()
        {
            GameData.NewGame();
            BuildBoard();
        }

        protected abstract void BuildBoard();

        public override void Update(GameTime GameTime)
        {
            base.Update(GameTime);
        }

        /// <summary>
        /// Treats the first player whose IsMyTurn is true as active and hands the turn to the next
        /// index, wrapping with Mod; e.g. with 2 players and index 1 active, (1 + 1).Mod(2) gives
        /// 0. Requires some player to have IsMyTurn set. Returns the player found by a fresh scan
        /// after the handoff.
        /// </summary>
        public virtual IPlayer<TPlayerData> PlayerIsDoneWithTurn()
        {
            IReadOnlyList<IPlayer<TPlayerData>> players = GameData.Players;
            int activePlayerIndex = 0;
            for (int i = 0; i < GameData.Players.Count; i++) {
                IPlayer<TPlayerData> player = GameData.Players[i];
                if (player.Data.IsMyTurn) {
                    break;
                }
                activePlayerIndex++;
            }
            int nextPlayerIndex = (activePlayerIndex + 1).Mod(players.Count);
            IPlayer<TPlayerData> playerWhoNeedsNewTurn = players[nextPlayerIndex];
            IPlayer<TPlayerData> playerWhoIsDoneWithTurn = players[activePlayerIndex];

            // The outgoing player is deactivated and notified, and OnTurnEnd records the game
            // outcome, all before the next player is activated, so GameOutcome is current when
            // OnTurnStart runs.
            playerWhoIsDoneWithTurn.Data.TurnMode = TurnMode.Inactive;
            playerWhoIsDoneWithTurn.Controller.OnTurnEnd();
            OnTurnEnd(playerWhoIsDoneWithTurn);

            playerWhoNeedsNewTurn.Data.TurnMode = TurnMode.Active;
            playerWhoNeedsNewTurn.Controller.OnTurnStart();
            return GetActivePlayer();
        }

        /// <summary>
        /// Same scan as PlayerIsDoneWithTurn: returns the first player with IsMyTurn set.
        /// </summary>
        public IPlayer<TPlayerData> GetActivePlayer()
        {
            IReadOnlyList<IPlayer<TPlayerData>> players = GameData.Players;
            int activePlayerIndex = 0;
            for (int i = 0; i < GameData.Players.Count; i++) {
                IPlayer<TPlayerData> player = GameData.Players[i];
                if (player.Data.IsMyTurn) {
                    break;
                }
                activePlayerIndex++;
            }

            return players[activePlayerIndex];
        }

        /// <summary>
        /// Checks for game over using the army of the player who just moved and stores the result
        /// in GameData.GameOutcome.
        /// </summary>
        public virtual void OnTurnEnd(IPlayer<TPlayerData> playerWhoseTurnJustEnded)
        {
            GameData.GameOutcome = CheckIsGameOver(playerWhoseTurnJustEnded.Data.PlayerArmyType);
        }

        public override void HookNetworkSessionEvents()
        {
            base.HookNetworkSessionEvents();
            NetworkSession.GameStarted += new EventHandler<GameStartedEventArgs>(NetworkSession_GameStartedHandler);
        }

        private void NetworkSession_GameStartedHandler(object sender, GameStartedEventArgs gameStartedEventArgs)
        {
            // When a network game starts, set the presence mode of each local gamer,
            // which will let the rich presence indicate what mode they are in
            // and what they're doing.
            foreach (SignedInGamer gamer in Gamer.SignedInGamers) {
                // Applies to every locally signed-in gamer.
                gamer.Presence.PresenceMode = GamerPresenceMode.AtGameCompetitive2;
            }
        }

        protected abstract void EnsureCursorEnabled();

        /// <summary>
        /// A divisor applied to movement before it reaches the cursor: with X_PERIOD 2, a world
        /// move of 1 shifts cursor X by 0.5.
        /// </summary>
        protected virtual float X_PERIOD {
            get {
                return 1f;
            }
        }

        protected virtual float Y_PERIOD {
            get {
                return 1f;
            }
        }

        /// <summary>
        /// The number of units (WindowsGame ticks, I think, as opposed to coordinates)
        /// moved per second.
        /// </summary>
        protected virtual float UNITS_TO_MOVE_PER_SECOND {
            // With the stick fully deflected at 60 frames per second, each frame moves 10 / 60,
            // about 0.167 units.
            get {
                return 10f;
            }
        }

        /// <summary>
        /// Cursor bounds: ProcessCursorMovement clamps X to [CURSOR_X_MIN, CURSOR_X_MAX - 0.0001],
        /// and Y the same way.
        /// </summary>
        protected virtual float CURSOR_X_MIN {
            get {
                return -100f;
            }
        }

        protected virtual float CURSOR_X_MAX {
            get {
                return 100f;
            }
        }

        protected virtual float CURSOR_Y_MIN {
            get {
                return -100f;
            }
        }

        protected virtual float CURSOR_Y_MAX {
            get {
                return 100f;
            }
        }


        public void ProcessCursorMovement(GamePadHelper gamePadHelper, GameTime gameTime)
        {
            // Runs before the dead-zone check, so the cursor is enabled even on frames with no
            // significant stick movement.
            EnsureCursorEnabled();
            if (!gamePadHelper.ThumbstickMovementIsSignificant(gamePadHelper.GetMovementThumbstick())) {
                return;
            }

            Vector2 unprocessedMovement = gamePadHelper.GetMovementThumbstickState();
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            float xMovement = elapsedSeconds * UNITS_TO_MOVE_PER_SECOND * unprocessedMovement.X;
            // Stick Y is negated and put on the world Z axis, so pushing up gives negative Z
            // movement on the horizontal plane.
            float yMovement = elapsedSeconds * UNITS_TO_MOVE_PER_SECOND * -unprocessedMovement.Y;
            Vector3 movement = new Vector3(xMovement, 0, yMovement);
            // Rotates the movement by the angle between the camera's flattened right vector and
            // world X, so pushing right moves along the camera's right rather than along world X.
            // Without a camera, movement stays in world axes.
            if (PrimaryCamera != null) {
                Vector3 cameraRotatedMovement = PrimaryCamera.Right;
                // Don't move on the Y axis ever.
                cameraRotatedMovement.Y = 0f;
                cameraRotatedMovement.Normalize();
                float angleBetweenCameraRotationAndX = MathExtensions.AngleBetween(cameraRotatedMovement, Vector3.UnitX);
                Vector3 axisBetweenCameraAndX = MathExtensions.AxisBetween(cameraRotatedMovement, Vector3.UnitX, Vector3.UnitY);
                movement = Vector3.Transform(movement, Matrix.CreateFromAxisAngle(axisBetweenCameraAndX, -angleBetweenCameraRotationAndX));
            }

            // Always apply the movement to the Cursor coords.
            BoardCoord2DF currentCursorCoordsF = (BoardCoord2DF)GameData.Board.CursorCoordsF;
            // World X feeds cursor X and world Z feeds cursor Y, each divided by its period.
            currentCursorCoordsF.X += movement.X / X_PERIOD;
            currentCursorCoordsF.Y += movement.Z / Y_PERIOD;
            // The clamp keeps the cursor just below the maximum; e.g. with CURSOR_X_MAX 100, X
            // tops out at 99.9999.
            currentCursorCoordsF.X = Math.Max(CURSOR_X_MIN, Math.Min(CURSOR_X_MAX - 0.0001f, currentCursorCoordsF.X));
            currentCursorCoordsF.Y = Math.Max(CURSOR_Y_MIN, Math.Min(CURSOR_Y_MAX - 0.0001f, currentCursorCoordsF.Y));
            // The cast requires CursorCoordsF to be a BoardCoord2DF. The object is edited in place
            // and assigned back so that the board's setter still runs.
            GameData.Board.CursorCoordsF = currentCursorCoordsF;
        }

        /// <summary>
        /// Gets the player to select a storage device, and then calls
        /// this.SaveCallback to save the game to that device, at fileName.
        /// </summary>
        /// <param name="fileName"></param>	
	    public void Save(string fileName)
        {
            // SaveCallback runs once the selector completes and writes to this name.
            fileNameForAsyncAction = fileName;
            MotiveUtil.BeginShowStorageDeviceSelectorWithPossibleAlert(SaveCallback);
        }

        /// <summary>
        /// Callback for when the storage device is selected.  Gets a container and
        /// then saves the local user Save file to that container.
        /// </summary>
        /// <param name="result"></param>
        public void SaveCallback(IAsyncResult result)
        {
            // Keep the file name locally while saving.
            string saveFile = fileNameForAsyncAction;
            // A device is taken from the selector only if it completed; otherwise the previously
            // chosen GameBase.StorageDevice is reused. With no connected device, the save does
            // nothing.
            if ((result != null) && (result.IsCompleted)) {
                GameBase.StorageDevice = StorageDevice.EndShowSelector(result);
            }
            if ((GameBase.StorageDevice != null) && (GameBase.StorageDevice.IsConnected)) {
                try {
                    using (StorageContainer container = MotiveUtil.OpenContainer(GameBase.StorageDevice, GameBase.Settings.CONTAINER_NAME)) {
                        XmlWriterSettings settings = new XmlWriterSettings();
                        settings.Indent = true;
                        settings.CloseOutput = true;
                        using (XmlWriter writer = XmlWriter.Create(container.CreateFile(saveFile), settings)) {
                            writer.WriteStartDocument();
                            // The subclass writes the root element and all content between the
                            // document start and end.
                            WriteState(writer);
                            writer.WriteEndDocument();
                            writer.Close();
                        }
                    }
                }
                catch (InvalidOperationException) {
                    // An InvalidOperationException while opening or writing is reported as a
                    // removed memory unit; other exceptions propagate.
                    MotiveUtil.MessageBox_MemoryUnitYanked();
                }
            }
	    }

        public void LoadGameFromTitleStorage(string fileName)
        {
            Logger.log(LogLevel.Info, "Loading game from TitleStorage file \"" + fileName + "\"");
            System.IO.Stream stream = TitleContainer.OpenStream(fileName);
            if (stream.CanRead) {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                // CloseInput makes the reader close this stream when the reader is closed or
                // disposed.
                settings.CloseInput = true;
                using (XmlReader reader = XmlReader.Create(stream, settings)) {
                    // LoadState receives a reader that skips whitespace and has not yet read any
                    // node.
                    LoadState(reader);
                    reader.Close();
                }
            } else {
                Logger.log(LogLevel.Error, "Tried to load file from TitleStorage which did not exist or could not be read: \"" + fileName + "\".");
            }
        }

        public void LoadGameFromUnitTestFile(string fileName)
        {
            Logger.log(LogLevel.Info, "Loading game from local file \"" + fileName + "\"");
            // FileMode.Open throws for a missing file, so the else branch only covers a stream
            // that cannot read.
            FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            if (stream.CanRead) {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.CloseInput = true;
                using (XmlReader reader = XmlReader.Create(stream, settings)) {
                    LoadState(reader);
                    reader.Close();
                }
            } else {
                Logger.log(LogLevel.Error, "Tried to load file from local file which did not exist or could not be read: \"" + fileName + "\".");
            }
            // On the readable path the reader has already closed the stream, and a second Close
            // does nothing.
            stream.Close();
        }

        /// <summary>
        /// Loads the game (Gets the player to select a storage device, and then calls
        /// this.LoadGameCallback to load the game from that device, at fileName).
        /// </summary>
        /// <param name="fileName"></param>
        public void LoadGame(string fileName)
        {
            Logger.log(LogLevel.Info, "Making sure there is a storage device to load the game from (trying to load \"" + fileName + "\")");
            fileNameForAsyncAction = fileName;
            MotiveUtil.BeginShowStorageDeviceSelectorWithPossibleAlert(LoadGameCallback);
        }
        /// <summary>
        /// Load the game (Callback for when the storage device is selected): Gets a container and
        /// then loads the game file from that container.
        /// </summary>
        /// <param name="result"></param>
        public void LoadGameCallback(IAsyncResult result)
        {
            if ((result != null) && (result.IsCompleted)) {
                GameBase.StorageDevice = StorageDevice.EndShowSelector(result);
            }
            // Same device choice as SaveCallback; with no connected device, the load does nothing.
            if ((GameBase.StorageDevice != null) && (GameBase.StorageDevice.IsConnected)) {
                try {
                    using (StorageContainer container = MotiveUtil.OpenContainer(GameBase.StorageDevice, GameBase.Settings.CONTAINER_NAME)) {
                        // Read inside the callback, so it holds whatever the latest LoadGame or
                        // Save call stored.
                        string gameDataToLoad = fileNameForAsyncAction;
                        Logger.log(LogLevel.Info, "Loading game from file \"" + gameDataToLoad + "\"");
                        // A missing file is only logged, and the current game state is left as it
                        // was.
                        if (container.FileExists(gameDataToLoad)) {
                            XmlReaderSettings settings = new XmlReaderSettings();
                            settings.IgnoreWhitespace = true;
                            settings.CloseInput = true;
                            using (XmlReader reader = XmlReader.Create(container.OpenFile(gameDataToLoad, FileMode.Open), settings)) {
                                LoadState(reader);
                                reader.Close();
                            }
                        } else {
                            Logger.log(LogLevel.Error, "Tried to load file which did not exist: \"" + gameDataToLoad + "\".");
                        }
                    }
                }
                catch (InvalidOperationException) {
                    MotiveUtil.MessageBox_MemoryUnitYanked();
                }
            }
        }

        public abstract void WriteState(XmlWriter writer);

        protected abstract void LoadState(XmlReader reader);
    }

}
