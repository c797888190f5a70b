/*
 * Turns one local player's gamepad input into Hive turn actions. OnTurnStart picks the starting
 * selection mode. Update runs once per frame: it handles camera look and stack viewing first, then
 * acts as a state machine on Player.Data.TurnMode, moving between choosing a piece to place,
 * placing it, choosing a piece to move and moving it. A and B advance into or back out of a mode,
 * while other input moves the cursor or cycles pieces. The actual placement, selection and
 * movement are left to the HiveController.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.GameCommon;
using FakeNunit = AlreVan.GameCommon.FakeNunit;

namespace AlreVan.BoardGames.Hive
{
    public class HiveLocalPlayerController : HivePlayerController
    {
        public HiveLocalPlayerController(IPlayer<HivePlayerData> player, HiveController gameController)
            : base(player, gameController)
        { }

        /// <summary>
        /// Starts the turn in placement mode and falls back to move mode if nothing can be placed;
        /// base.OnTurnStart runs last, after the mode is settled.
        /// </summary>
        public override void OnTurnStart()
        {
            Player.Data.TurnMode = HiveTurnMode.ChoosingPieceToPlace;
            // If the hovered stack is empty, cycles right to another stack; otherwise calls
            // CycleSelected with 0 on the current one.
            if (Player.Data.TilesForPlacement[(int)Player.Data.CurrentlyHoveredStack].Count == 0)
                Player.Data.CycleSelectedRight();
            else
                Player.Data.CycleSelected(0);

            if (!CanPlaceAPiece())
                Player.Data.TurnMode = HiveTurnMode.ChoosingPieceToMove;

            base.OnTurnStart();
        }

        public override void Update(GameTime gameTime)
        {
            // The base update runs even when the game is paused or over.
            base.Update(gameTime);

            // When the game is paused or finished, every gamepad input below is ignored.
            if (!GameController.GameData.IsPaused && !GameController.GameData.IsGameOver)
            {
                // LogicalGamerIndex must have a value here, because reading .Value on an empty
                // nullable throws.
                GamePadHelper gamePad = InputHelper.GamePads[LogicalGamer.GetPlayerIndex(Player.Data.LogicalGamerIndex.Value)];

                // The last condition also lets the player look around while the active player is
                // not a local human.
                if (Player.Data.TurnMode != TurnMode.Inactive || GameController.IsNetworkGame || !GameController.GetActivePlayer().IsLocalHuman)
                {
                    // Directly update the camera's pitch and yaw. But only do it
                    // if it's our local player's turn, or if we're playing online (so that
                    // people can look around while they're not the active player)

                    Thumbstick movementThumbstick = Thumbstick.Right;
                    // Camera look uses whichever thumbstick is not the movement stick: Right by
                    // default, Left when the movement stick is Right.
                    if (gamePad.GetMovementThumbstick() == Thumbstick.Right)
                        movementThumbstick = Thumbstick.Left;
                    if (gamePad.ThumbstickMovementIsSignificant(movementThumbstick))
                    {
                        Vector2 gamepadValue = gamePad.GetThumbstickState(movementThumbstick);
                        float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
                        // Scales stick deflection to degrees, at 45 degrees per second at full
                        // tilt. Example: X = 1.0 over a 1/60 s frame gives 0.75 degrees of yaw.
                        Vector2 change = gamepadValue * elapsedTime * 45;

                        if (GameController.PrimaryCamera != null)
                        {
                            GameController.PrimaryCamera.YawBy(MathHelper.ToRadians(change.X));
                            // The Y value is negated before it is applied as pitch.
                            GameController.PrimaryCamera.PitchBy(MathHelper.ToRadians(-change.Y));
                        }
                    }

                    // Covered pieces are shown while X is held and hidden again on release; both
                    // edges require AllowShowingStacks.
                    if (GameController.AllowShowingStacks && gamePad.WasPressed(Buttons.X))
                    {
                        GameController.StartShowingCoveredPieces();
                    }
                    else if (GameController.AllowShowingStacks && gamePad.WasReleased(Buttons.X))
                    {
                        GameController.StopShowingCoveredPieces();
                    }
                }

                // If the user is selecting a stack, don't process any of the rest of the input, except the camera movement above
                if (GameController.StacksAreBeingShown)
                    return;

                //If we're still getting our bearings, allow buttons to switch between selection modes
                if (Player.Data.TurnMode == HiveTurnMode.ChoosingPieceToPlace || Player.Data.TurnMode == TurnMode.Active)
                {
                    // The generic Active mode is handled like ChoosingPieceToPlace. For A, valid
                    // placements are counted into a temporary list that is disposed once the count
                    // is taken. Only a nonzero count enters PlacingPiece, and TurnMode is set
                    // before StartPlacing is called.
                    if (gamePad.WasPressed(Buttons.A))
                    {
                        // Attempt to select a location to place the piece at
                        IHiveGamePiece currentlyHoveredPiece = Player.Data.TilesForPlacement[(int)Player.Data.CurrentlyHoveredStack].FirstOrDefault();
                        // A null piece here means the hovered stack was empty.
                        FakeNunit.Assert.True(currentlyHoveredPiece != null, "Tried to place a piece when there weren't any pieces of that type available to be placed. Programmer error!");
                        Logger.log(LogLevel.Verbose, Player.Data.PlayerArmyType + " starting to look for a space to place piece " + currentlyHoveredPiece);
                        BList<BoardCoord2D> validSpaces = Factory<BList<BoardCoord2D>>.Create(50);
                        currentlyHoveredPiece.GetValidPlacements(GameController.GameData.Board, GameController.GameData.GameSettings, validSpaces);
                        int numValidPlacements = validSpaces.Count;
                        validSpaces.Dispose();
                        if (numValidPlacements > 0)
                        {
                            Sound.PlayDirect(HiveSound.ChoosePiece);
                            Player.Data.TurnMode = HiveTurnMode.PlacingPiece;
                            GameController.StartPlacing(this, currentlyHoveredPiece);
                        }
                        else // No valid placements
                        {
                            // A Queen with fewer than two pieces on the board is treated as the
                            // expected opening case and only logged verbosely; any other empty
                            // result is logged as an error.
                            if (currentlyHoveredPiece.PieceType == HiveGamePieceType.Queen && GameController.GameData.Board.NumPieces < 2)
                            {
                                MessageBoxUtil.Notify(Localizer.GetString("Hive_CantPlaceQueenOnFirstMove"));
                                Logger.log(LogLevel.Verbose, "Could not start placing " + currentlyHoveredPiece + ", was trying to place Queen on first turn (No valid placements with Tournament Rules on)");
                            }
                            else
                            {
                                MessageBoxUtil.Notify(Localizer.GetString("Hive_NoMovesAvailableForPiece", currentlyHoveredPiece.PieceType.ToString()));
                                Logger.log(LogLevel.Error, "Could not start placing " + currentlyHoveredPiece + ", there were no valid placements. This was NOT BECAUSE OF THE QUEEN AND TOURNAMENT RULES. Not sure why this happened.");
                            }
                        }
                    }
                    else if (gamePad.WasPressed(Buttons.B))
                    {
                        // Moving pieces is allowed only after this player's queen is on the board.
                        // Before switching, the cursor is moved to one of the player's own spaces
                        // and any selection is cleared.
                        if (Player.Data.QueenHasBeenPlaced)
                        {
                            GameController.SetCursorToOneOfMySpaces();
                            GameController.GameData.SelectedPiece = null;
                            Player.Data.TurnMode = HiveTurnMode.ChoosingPieceToMove;
                            Logger.log(LogLevel.Verbose, Player.Data.PlayerArmyType + " switching to ChoosingPieceToMove mode");
                        }
                        else
                        {
                            Logger.log(LogLevel.Verbose, Player.Data.PlayerArmyType + " tried to switch to choosing a piece to move, but can't yet. Their queen has not been placed.");
                            MessageBoxUtil.Notify(Localizer.GetString("Hive_CantPlacePieceWithoutQueen"));
                        }
                    }
                    //Otherwise, allow them to cycle between pieces
                    else
                    {
                        // Up and down each come from either the D-pad or the left stick; pressing
                        // both in the same frame cancels out and nothing cycles.
                        bool cyclePreviousPressed = gamePad.WasPressed(Buttons.DPadUp) || gamePad.WasPressed(Buttons.LeftThumbstickUp);
                        bool cycleNextPressed = gamePad.WasPressed(Buttons.DPadDown) || gamePad.WasPressed(Buttons.LeftThumbstickDown);
                        if (cyclePreviousPressed && !cycleNextPressed)
                        {
                            Player.Data.CycleSelectedLeft();
                        }
                        else if (cycleNextPressed && !cyclePreviousPressed)
                        {
                            Player.Data.CycleSelectedRight();
                        }
                    }
                }
                else if (Player.Data.TurnMode == HiveTurnMode.PlacingPiece)
                {
                    // B backs out to stack selection, disabling the cursor and clearing placement
                    // highlights, and A asks the controller to place at the cursor. Cursor
                    // movement is processed only on frames where neither button was pressed.
                    if (gamePad.WasPressed(Buttons.B))
                    {
                        // Cancel selecting a location to place the piece at
                        GameController.GameData.Board.CursorEnabled = false;
                        GameController.ClearAllHighlights();
                        Player.Data.TurnMode = HiveTurnMode.ChoosingPieceToPlace;
                        Logger.log(LogLevel.Verbose, Player.Data.PlayerArmyType + " switching to ChoosingPieceToPlace mode");
                    }
                    else if (gamePad.WasPressed(Buttons.A))
                    {
                        // TurnMode is not changed here; the result of the attempt is left to
                        // GameController.TryToPlacePiece.
                        GameController.TryToPlacePiece(this);
                    }
                    else
                    {
                        // Update cursor position only
                        GameController.ProcessCursorMovement(gamePad, gameTime);
                    }
                }
                else if (Player.Data.TurnMode == HiveTurnMode.ChoosingPieceToMove)
                {
                    // B returns to placement only if a piece can still be placed; otherwise the
                    // message shown depends on OutOfTiles.
                    if (gamePad.WasPressed(Buttons.B))
                    {
                        // Cancel selecting a piece to move/place at
                        if (CanPlaceAPiece())
                        {
                            GameController.GameData.Board.CursorEnabled = false;
                            Player.Data.TurnMode = HiveTurnMode.ChoosingPieceToPlace;
                            Logger.log(LogLevel.Verbose, Player.Data.PlayerArmyType + " switching from ChoosingPieceToMove to ChoosingPieceToPlace");
                        }
                        else
                        {
                            Logger.log(LogLevel.Verbose, Player.Data.PlayerArmyType + " tried to switch to ChoosingPieceToPlace mode, but there were no pieces left to place.");

                            if (Player.Data.OutOfTiles)
                                MessageBoxUtil.Notify(Localizer.GetString("Hive_OutOfTilesMessage"));
                            else
                                MessageBoxUtil.Notify(Localizer.GetString("Hive_NoPlacePiecesMessage"));
                        }
                    }
                    else if (gamePad.WasPressed(Buttons.A))
                    {
                        // Select the current cursored piece to begin moving it
                        if (GameController.SelectPieceAtCursorForMovement())
                        {
                            // MovingPiece is entered only when the controller accepted the piece
                            // under the cursor; a rejected selection stays in this mode and is
                            // only logged.
                            Sound.PlayDirect(HiveSound.ChoosePiece);
                            Logger.log(LogLevel.Verbose, Player.Data.PlayerArmyType + " switching to move the currently hovered piece.");
                            Player.Data.TurnMode = HiveTurnMode.MovingPiece;
                        }
                        else
                        {
                            Logger.log(LogLevel.Verbose, Player.Data.PlayerArmyType + " can't select the currently hovered piece for movement.");
                        }
                    }
                    else
                    {
                        // Update cursor position only
                        GameController.ProcessCursorMovement(gamePad, gameTime);
                    }
                }
                else if (Player.Data.TurnMode == HiveTurnMode.MovingPiece)
                {
                    if (gamePad.WasPressed(Buttons.B))
                    {
                        // Cancel attempting to move this piece.  It it changes it's mind/strategy,
                        // but we'll let it use this turn to try to move a different piece
                        GameController.GameData.Board.CursorEnabled = false;
                        // Selection, highlights and cursor are all reset so that
                        // ChoosingPieceToMove starts from a clean state.
                        GameController.GameData.SelectedPiece = null;
                        GameController.ClearAllHighlights();
                        Player.Data.TurnMode = HiveTurnMode.ChoosingPieceToMove;
                        Logger.log(LogLevel.Verbose, Player.Data.PlayerArmyType + " switching back from MovingPiece to ChoosingPieceToMove.");
                    }
                    else if (gamePad.WasPressed(Buttons.A))
                    {
                        // As with placement, TurnMode stays unchanged here and
                        // GameController.TryToMovePiece handles the attempt.
                        GameController.TryToMovePiece(this);
                    }
                    else
                    {
                        // Update cursor position only
                        GameController.ProcessCursorMovement(gamePad, gameTime);
                    }
                }
            }
        }
    }
}
