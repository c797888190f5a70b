using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework.Net;

using AlreVan.GameCommon;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.BoardGames.Hive.Plies;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.BoardGameCommon.AI;
using AlreVan.BoardGames.Hive.AI;
using FakeNunit = AlreVan.GameCommon.FakeNunit;

namespace AlreVan.BoardGames.Hive
{
    /// <summary>
    /// Plays one side of Hive for a human, and also serves the minimax search with move lists, node
    /// copies and scores through the static and AI methods.
    /// </summary>
    public class HivePlayerController : BoardGamePlayerController<HivePlayerData, HiveController>,
        IMinimaxBoardGamePlayerController<HiveGameTreeNode, HivePlayerArmyType, HiveBoard, HivePlayerData>
    {
        public override bool IsHuman { get { return true; } }
        
        //This object evaluates boards for the AI component
        protected HiveBoardEvaluator hiveBoardEvaluator;

        PacketWriter _packetWriter;

        public HivePlayerController(IPlayer<HivePlayerData> player, HiveController gameController) 
            : base(player, gameController)
        {
            //create a HiveBoardEvaluator object with properly ordered player lists:
            hiveBoardEvaluator = new HiveBoardEvaluator(player);
            _packetWriter = new PacketWriter();
        }

        public override void OnTurnStart()
        {
            base.OnTurnStart();
            PassIfNoValidMoves();
        }

        public override void OnTurnEnd()
        {
        }

        public void PassIfNoValidMoves()
        {
            if (!this.HasAtLeastOneMove())
            {
                HivePly_Pass ply = Factory<HivePly_Pass>.Create(true); //Hive has no such thing as a voluntary pass -- it is an automatic pass
                this.EnactPly(ply);
                ply.Dispose();
            }
            else
            {
                Player.Data.LastMoveWasAutomaticallyPassed = false;
            }
        }
        public bool HasAtLeastOneMove()
        {
            return HasAtLeastOneMove(GameController.GameData.Board, GameController.GameData.GameSettings, Player.Data);
        }
        
        //(static) returns true if the player would HAVE to pass right now
        //  this func is used privately for AI purposes
        public static bool HasAtLeastOneMove(HiveBoard board, HiveGameSettings gameSettings, HivePlayerData playerData)
        {
            // On an empty board a placement is always possible, so the placement search is
            // skipped.
            bool result = (board.NumPieces == 0); //WE have to be able to place a piece if there are 0 pieces on the board

            if (!result)
                result = CanPlaceAPiece(board, gameSettings, playerData); //the player can place a tile -- which counts as a move

            // Before the queen is placed only placements count, so piece moves are checked only
            // afterwards.
            if(!result && playerData.QueenHasBeenPlaced) //if queen has been placed, check for other moves
            {
                foreach (KeyValuePair<BoardCoord2D, HiveSpace> spaceEntry in board.SpacesDict)
                {
                    HiveSpace currentSpace = spaceEntry.Value;
                    //check if any occupant of this space can be moved:
                    for (int i = 0; i < currentSpace.Occupants.Count; ++i)
                    {
                        IHiveGamePiece hivePiece = (IHiveGamePiece)currentSpace.Occupants[i];
                        // Every occupant of a stack is asked, not just the top one; the piece
                        // decides whether it can move for this army.
                        if (hivePiece.HasAtLeastOneMove(board, currentSpace, playerData.PlayerArmyType))
                        {
                            result = true;
                            break;
                        }
                    }
                    if (result)
                        break;
                }
            }
            
            return result;
        }

        public bool CanPlaceAPiece()
        {
            return CanPlaceAPiece(GameController.GameData.Board, GameController.GameData.GameSettings, Player.Data);
        }
        public static bool CanPlaceAPiece(HiveBoard board, HiveGameSettings gameSettings, HivePlayerData playerData)
        {
            bool result = false;
            {
                if (!playerData.OutOfTiles)
                {
                    foreach (BSet<IHiveGamePiece> tileStack in playerData.TilesForPlacement.Values)
                    {
                        if (tileStack.Count > 0)
                        {
                            IHiveGamePiece pieceDummy = tileStack[0];
                            BList<BoardCoord2D> validPlacementLocations = Factory<BList<BoardCoord2D>>.Create(50); //50 is the optimum capacity -- i think
                            pieceDummy.GetValidPlacements(board, gameSettings, validPlacementLocations);
                            if (validPlacementLocations.Count > 0)
                            {
                                result = true;
                                validPlacementLocations.Dispose();
                                break; //no need to keep looking at tilestacks
                            }
                            validPlacementLocations.Dispose();
                        }
                    }
                }
            }
            return result;
        }
        public void OnTurnPassed()
        {
            MessageBoxUtil.Notify(Player.Data.PlayerArmyType.ArmyTypeName + " has no moves. Turn automatically passed.");
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            //no extra logic is needed for Hive
        }

        public void UndoPly()
        {
            if (GameController.GameData.PlyHistory.Count <= 0)
            {
                Logger.log(LogLevel.DebugWarning, "Tried to pop a move off of the move history (undo the move) but there were no moves to undo.");
                MessageBoxUtil.Notify("Could not undo yet... there are no moves to undo!");
                return;
            }

            IHivePly ply = (IHivePly)GameController.GameData.PlyHistory.Pop();
            
            // Undo pops the ply and its position-history entry together, keeping the two histories
            // the same length.
            TakeBackUnrepeatedPositionHistory();

            HiveBoard board = GameController.GameData.Board;
            HivePlayerData currentPlayerData = this.Player.Data;
            HivePlayerData otherPlayerData = (HivePlayerData)GameController.GameData.GetPlayerByPlayerArmyType(currentPlayerData.PlayerArmyType.OtherType()).Data;

            if (ply is HivePly_Pass)
            {
                // A pass being undone belonged to the other player, so their automatic-pass flag
                // is cleared rather than ours.
                otherPlayerData.LastMoveWasAutomaticallyPassed = false;
                OnPlyFinished();
            }
            else if (ply is HivePly_Placement)
            {
                HivePly_Placement hivePly_Placement = (HivePly_Placement)ply;
                IHiveGamePiece gamePiece = board.GetSpace(hivePly_Placement.LocationToPlacePiece).GetTopOccupant();
                board.RemovePiece(hivePly_Placement.LocationToPlacePiece, gamePiece);                

                // The placed piece goes back to the other player's tiles, which assumes the turn
                // has already passed to the opponent of the player who placed it.
                otherPlayerData.RestoreTileToAvailableTiles(gamePiece);
                OnPlyFinished();
            }
            else if (ply is HivePly_Movement)
            {
                HivePly_Movement hivePly_Movement = (HivePly_Movement)ply;
                // The moved piece now sits at the ply's destination, so that is where undo picks
                // it up and moves it back to the source.
                HiveSpace destinationSpace = board.GetSpace(hivePly_Movement.DestinationLocation);
                IHiveGamePiece piece = destinationSpace.GetTopOccupant();
                
                //Enact movement
                board.MovePiece(hivePly_Movement.DestinationLocation, piece, hivePly_Movement.SourceLocation, OnPlyFinished); //switch the source and dest locations -- thereby undoing the move
            }
            else
            {
                FakeNunit.Assert.Fail("Tried to UNDO a HivePly which is not of a known/handled type. Ply: " + ply);
                OnPlyFinished();
            }
            
        }

        public void EnactPly(IHivePly ply)
        {
            GameController.GameData.PlyHistory.Push(ply);
            // Position history is recorded from the board before the ply changes it, so it must
            // come after the push and before any enactment.
            AddToNonRepeatedPositionHistory(); //this call MUST be before the ply is enacted.. the board state still represents what it did when the player made his move
            
            GameController.AllowShowingStacks = false;
            GameController.StopShowingCoveredPiecesInstantly();
            
            // Only the local gamer who made the ply sends it, reliable and in order, so remote
            // players replay plies in the same sequence. A pass is not sent: every machine's
            // PassIfNoValidMoves makes it, the remote player's included.
            if ((GameController.NetworkSession != null) && (!GameController.NetworkSession.IsDisposed) && (this.Player.Data.NetworkGamer.IsLocal) && !(ply is HivePly_Pass))
            {
                //Send the ply to the other players
                ply.Write(_packetWriter);
                ((LocalNetworkGamer)Player.Data.NetworkGamer).SendData(_packetWriter, SendDataOptions.Reliable | SendDataOptions.InOrder);
            }

            //Play the sound corresponding to this ply
            ply.PlaySound(GameController); 

            if (ply is HivePly_Pass)
            {

                HivePly_Pass pass = (HivePly_Pass)ply;
                if (pass.WasAutomatic)
                {
                    Player.Data.LastMoveWasAutomaticallyPassed = true;
                }
                OnTurnPassed();
                // A pass ends the turn before OnPlyFinished, since it has no animation to wait
                // for.
                GameController.PlayerIsDoneWithTurn();
                OnPlyFinished();
            }
            else
            {
                //Execute the ply on the game board (in memory)
                HivePlayerController.EnactPlyOnState(ply, GameController.GameData.Board, this.Player.Data, OnPlyFinished);

                //Rumble
                if (Player.Data.LogicalGamerIndex != null)
                {
                    Game<HiveGameData, HiveGameSettings, HivePlayerData>.RumbleManager.StartRumble(GameController.CurrentGameTime,
                        Player.Data.LogicalGamerIndex.Value, 0.1);
                }

                GameController.PlayerIsDoneWithTurn();

                // A movement ply finishes later through the callback handed to MovePiece, so
                // OnPlyFinished is only called here for placements.
                if (!(ply is HivePly_Movement)) //if it is a MOVEMENT ply.. then we'll wait to call this OnPlyFinished after the view has finished animating the movement
                    OnPlyFinished();
            } 
        }

        /// <summary>
        /// Remembers the repeat count of the position the ply starts from.
        /// </summary>
        private void AddToNonRepeatedPositionHistory()
        {
            GameController.GameData.NumRepeatedPositionsBeforePly.Push(GameController.GameData.NumRepeatedPositions);
        }

        /// <summary>
        /// Drops the position HiveController.OnTurnEnd stored after the ply being undone and
        /// restores the repeat count from before it.
        /// </summary>
        private void TakeBackUnrepeatedPositionHistory()
        {
            HiveGameData gameData = GameController.GameData;
            if (gameData.PositionHistory.Count > 0)
            {
                gameData.PositionHistory.RemoveAt(gameData.PositionHistory.Count - 1);
            }
            if (gameData.NumRepeatedPositionsBeforePly.Count > 0)
            {
                gameData.NumRepeatedPositions = gameData.NumRepeatedPositionsBeforePly.Pop();
            }
        }

        /// <summary>
        /// This method just calls the corresponding method in the HiveGameData
        /// </summary>
        private void OnPlyFinished()
        {
            GameController.GameData.FirePlyAnimationFinished();
        }

        public static void EnactPlyOnState(IHivePly ply, HiveBoard board, HivePlayerData activePlayerData, PlyFinishedCallback plyFinished)
        {
            if (ply is HivePly_Pass)
            {
                HivePly_Pass pass = (HivePly_Pass)ply;
                if (pass.WasAutomatic)
                {
                    activePlayerData.LastMoveWasAutomaticallyPassed = true;
                }
            }
            else if (ply is HivePly_Placement)
            {
                HivePly_Placement hivePly_Placement = (HivePly_Placement)ply;
                // The first tile of the matching type is used; any tile in a stack is
                // interchangeable for placement.
                IHiveGamePiece gamePiece = activePlayerData.TilesForPlacement[(int)hivePly_Placement.PieceTypeToPlace].First();
                gamePiece.Owner = activePlayerData.PlayerArmyType; //Set the owner to us
                HiveController.PlacePieceForData(hivePly_Placement.LocationToPlacePiece, gamePiece, board, activePlayerData);
            }
            else if (ply is HivePly_Movement)
            {
                HivePly_Movement hivePly_Movement = (HivePly_Movement)ply;
                HiveSpace sourceSpace = board.GetSpace(hivePly_Movement.SourceLocation);
                IHiveGamePiece gamePiece = sourceSpace.GetTopOccupant();
                // The callback is null when called from ModifyNode, so a search copy has no view
                // to wait for.
                board.MovePiece(hivePly_Movement.SourceLocation, gamePiece, hivePly_Movement.DestinationLocation, plyFinished, activePlayerData.PlayerArmyType); //Last parameter is ROE
            }
            else
            {
                FakeNunit.Assert.Fail("Tried to enact a HivePly which is not of a known/handled type. Ply: " + ply);
            }
        }

        #region AI related methods
        public void GetAllPossiblePlies(GameTreeNode<HiveGameTreeNode, HivePlayerArmyType, HiveBoard, HivePlayerData> node,
                BList<IPly> allPossiblePlies)
        {
            //Convenience variables
            HivePlayerData playerData = node.GetActivePlayer();

            //
            //Placements:
            //
            if (!playerData.OutOfTiles)
            {
                foreach (KeyValuePair<int, BSet<IHiveGamePiece>> tileStackEntry in playerData.TilesForPlacement)
                {
                    if (tileStackEntry.Value.Count > 0)
                    {
                        //Can we actually place this tile?
                        if (!playerData.NextPlacementMustBeQueen() || (tileStackEntry.Key == (int)HiveGamePieceType.Queen))
                        {
                            IHiveGamePiece hiveGamePiece = tileStackEntry.Value[0]; //NOTE: Sans bugs, all the pieces in this stack will be valid places to place the piece, and the place they would be placed is the logically identical

                            BList<BoardCoord2D> validPlacementLocations = Factory<BList<BoardCoord2D>>.Create(50); //50 is the optimum capacity -- i think
                            hiveGamePiece.GetValidPlacements(node.Board, GameController.GameData.GameSettings, validPlacementLocations);
                            foreach (var coord in validPlacementLocations)
                            {
                                HivePly_Placement placementPly = Factory<HivePly_Placement>.Create(coord);
                                placementPly.PieceTypeToPlace = hiveGamePiece.PieceType;

                                allPossiblePlies.Add(placementPly);
                            }
                            validPlacementLocations.Dispose();
                        }
                    }
                }
            }

            //
            //Movements:
            //
            if (playerData.QueenHasBeenPlaced)
            {
                HivePlayerArmyType activePlayerArmyType = node.GetActivePlayer().PlayerArmyType;
                foreach (KeyValuePair<BoardCoord2D, HiveSpace> spaceEntry in node.Board.SpacesDict)
                {
                    HiveSpace currentSpace = spaceEntry.Value;
                    IHiveGamePiece hivePiece;


                    // Only the top piece of a stack can move, and it must belong to the active
                    // player.
                    hivePiece = currentSpace.GetTopOccupant(); //Active player must own topmost piece
                    //Piece is valid for moving?
                    if (hivePiece != null && hivePiece.Owner == playerData.PlayerArmyType)
                    {
                        MovementRestriction posResult; //Ignored

                        var possibleDestinations = hivePiece.GetValidMoves(node.Board, currentSpace, activePlayerArmyType, out posResult);
                        for (int j = 0; j < possibleDestinations.Count; ++j)
                        {
                            BoardCoord2D location = possibleDestinations[j];
                            allPossiblePlies.Add(Factory<HivePly_Movement>.Create(currentSpace.Coord, location));
                        }
                    }
                }
            }

            //If no moves are available....
            if (allPossiblePlies.Count == 0)
            {
                //... Pass
                allPossiblePlies.Add(Factory<HivePly_Pass>.Create(true)); //Hive has no such thing as a voluntary pass -- it is an automatic pass (thus "true")
            }
        }

        public double GetScoreForNode(GameTreeNode<HiveGameTreeNode, HivePlayerArmyType, HiveBoard, HivePlayerData> node)
        {
            // Wins score double.MaxValue, losses double.MinValue and draws 0, so any finished game
            // outranks every heuristic score.
            double result = double.MinValue;
            var outcome = (ZeroSumGameOutcome)CheckIsGameOver(node);
            if (outcome != null)
            {
                var thisPlayerResult = outcome.ResultsByArmy[this.Player.Data.PlayerArmyType];
                if (thisPlayerResult == ZeroSumGameOutcome.Result.Win)
                    result = double.MaxValue;
                else if (thisPlayerResult == ZeroSumGameOutcome.Result.Loss)
                    result = double.MinValue;
                else if (thisPlayerResult == ZeroSumGameOutcome.Result.Tie)
                    result = 0;
                else
                    FakeNunit.Assert.Fail("ZeroSumGameOutcome not understood while scoring a GameTreeNode for AI. Result was: " + thisPlayerResult);
            }
            else
            {
                 result = hiveBoardEvaluator.Heuristic_AlreVan_1((HiveGameTreeNode)node, 
                     GameController.GameData.GameSettings);
            }

            return result;
        }
        public IPly GetEmergencyPly()
        {
            return Factory<HivePly_Pass>.Create(true); //Hive has no such thing as a voluntary pass -- it is an automatic pass
        }
        public GameTreeNode<HiveGameTreeNode, HivePlayerArmyType, HiveBoard, HivePlayerData> GetRootNode()
        {
            BList<HivePlayerData> playerDatas = Factory<BList<HivePlayerData>>.Create();
            for (int i = 0; i < GameController.GameData.Players.Count; ++i)
            {
                IPlayer<HivePlayerData> player = GameController.GameData.Players[i];
                // Players are added in game order so the node can deep-copy each player's data in
                // that same order.
                playerDatas.Add(player.Data); //Add all the player datas in order so that the hive game tree node object can deepcopy all playerdatas
            }
            var node = Factory<HiveGameTreeNode>.Create(GameController.GameData.Board, playerDatas);
            playerDatas.Dispose();
            return node;
        }

        public GameTreeNode<HiveGameTreeNode, HivePlayerArmyType, HiveBoard, HivePlayerData> ModifyNode(
            GameTreeNode<HiveGameTreeNode, HivePlayerArmyType, HiveBoard, HivePlayerData> initialNode, IPly ply)
        {
            HiveGameTreeNode initialHiveNode = (HiveGameTreeNode)initialNode;

            // The node is copied first, so the ply and the player switch never touch the parent
            // node the search still holds.
            HiveGameTreeNode newState = initialHiveNode.Copy();
            HivePlayerData activePlayerData = newState.GetActivePlayer();

            //Convenience variables
            HiveBoard board = newState.Board; //Board reference is changed
            
            //Execute the ply on our copied board (in memory)
            HivePlayerController.EnactPlyOnState((IHivePly)ply, board, activePlayerData, null);

            // The active player is switched after the ply, so the new node is the opponent's turn.
            newState.SwitchActivePlayer();

            return newState;
        }

        public GameOutcome CheckIsGameOver(GameTreeNode<HiveGameTreeNode, HivePlayerArmyType, HiveBoard, HivePlayerData> node)
        {
            HiveGameTreeNode hiveNode = (HiveGameTreeNode)node;
            return HiveController.CheckIsGameOver(hiveNode.Board, hiveNode.PlayerDatas, hiveNode.NumRepeatedPositions);
        }
        #endregion

    }
}
