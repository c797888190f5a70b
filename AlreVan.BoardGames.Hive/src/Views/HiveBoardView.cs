/*
 * Draws a Hive board in 3D and keeps it in step with the game's board and selection events. The
 * constructor loads the cursor, ghost and helper models and measures the tile mesh to set the
 * static hex spacing. It then builds visuals for pieces already on the board and subscribes
 * handlers to the board and game-data events. Each piece maps to a PieceParts pair (tile plus
 * insect) in _pieceMap, and possible-move highlights are pooled in _possibleMovesVisuals. Piece
 * moves are turned into Timeline animations whose completion runs the stored ply callback. Nearly
 * every handler ends by recomputing the bounding sphere and raising BoundingSphereChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.GameCommon;
using AlreVan.GameCommon.Animations;
using AlreVan.GameCommon.FakeNunit;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace AlreVan.BoardGames.Hive.Views
{
    /// <summary>
    /// A view over HiveGameData that owns every ModelVisual of the board and exposes a bounding
    /// sphere covering the enabled piece, highlight and cursor visuals.
    /// </summary>
    public class HiveBoardView : View<HiveGameData>, IHasBoundingSphere
    {

        #region Graphics
        ////////Constructor and Helpers////////
        #region Constructor and Helpers
        public HiveBoardView(HiveGameData GameData)
            : base(GameData)
        {
            //---
            cursorVisual = new ModelVisual();
            // The cursor, ghost tile and ghost insect start enabled only if the board cursor is
            // enabled; Board_CursorChanged keeps them in step afterwards.
            cursorVisual.Enabled = GameData.Board.CursorEnabled;
            cursorVisual.Model = MotiveUtil.LoadContent<Model>("Models\\Wand\\Kunai");
            cursorVisual.Opacity = CURSOR_VISUAL_OPACITY;
            AddVisual(cursorVisual);
            //---
            ghostTileVisual = new ModelVisual();
            ghostTileVisual.Enabled = GameData.Board.CursorEnabled;
            ghostTileVisual.Model = MotiveUtil.LoadContent<Model>("Models\\Tile\\tile");
            ghostTileVisual.TexturesEnabled = false;
            ghostTileVisual.Opacity = GHOST_TILE_OPACITY;
            AddVisual(ghostTileVisual);
            //---
            ghostInsectVisual = new ModelVisual();
            ghostInsectVisual.Enabled = GameData.Board.CursorEnabled;
            // A null selected piece gives a null model, because GamePieceToModel returns null for
            // null input.
            ghostInsectVisual.Model = GamePieceToModel(GameData.SelectedPiece);
            ghostInsectVisual.Opacity = GHOST_INSECT_OPACITY;
            ghostInsectVisual.UseCellShading = true;
            AddVisual(ghostInsectVisual);
            //---
            helperTile = new ModelVisual();
            helperTile.TexturesEnabled = false;
            helperTile.Model = MotiveUtil.LoadContent<Model>("Models\\Tile\\tile");
            helperTile.Color = COLOR_BLACK;
            helperTile.Opacity = 0.0f;
            AddVisual(helperTile);
            //---
            BoundingSphere universalSphere = new BoundingSphere(Vector3.Zero, 0.0f);
            Matrix[] absTransforms = new Matrix[helperTile.Model.Bones.Count];
            helperTile.Model.CopyAbsoluteBoneTransformsTo(absTransforms);
            foreach (ModelMesh mesh in helperTile.Model.Meshes)
            {
                universalSphere = BoundingSphere.CreateMerged(universalSphere, mesh.BoundingSphere);
            }
            // The static spacing is shared by all instances and stays 0 until a view is built, so
            // BoardCoordToPosition returns the origin for every coord before that.
            tileEdgeLength = universalSphere.Radius;
            // A hexagon of circumradius r is √3·r across its flat sides, e.g. r = 1 gives
            // tileHeight ≈ 1.732.
            tileHeight = (float)Math.Sqrt(3.0f) * tileEdgeLength;
            // The cursor is placed once the spacing it is placed by is known.
            cursorVisual.Position = BoardCoordFToPosition(GameData.Board.CursorCoordsF);
            //---
            CreateSpaceVisuals();
            //---
            GameData.SelectedPieceChanged += GameData_SelectedPieceChanged;
            GameData.Board.PieceAdded += Board_PieceAdded;
            GameData.Board.PieceRemoved += Board_PieceRemoved;
            GameData.Board.PieceMoved += Board_PieceMoved;
            GameData.Board.CursorChanged += Board_CursorChanged;
            GameData.Board.PossibleMovesChanged += Board_PossibleMovesChanged;
            GameData.Board.StateReset += Board_StateReset;
            GameData.Board.HoverStack_Start += Board_HoverStack;
            GameData.Board.HoverStack_Stop += Board_UnhoverStack;
            GameData.PlyAnimationFinished += GameData_PlyAnimationFinished;
        }


        //if the game is over, highlight the winning queen (and, if applicable, the winning queen's bug stack),
        //and dim all the pieces that didn't win
        void GameData_PlyAnimationFinished(object sender, EventArgs e)
        {
            // Nothing is dimmed while the game runs; the sphere is still recomputed after every
            // ply animation.
            if (GameData.IsGameOver)
            {
                BSet<IHiveGamePiece> endgamePieces = Factory<BSet<IHiveGamePiece>>.Create();
                // Fills endgamePieces with the pieces that stay lit; every other piece in
                // _pieceMap is unhighlighted and fades to zero saturation over one second.
                GameData.GetEndgamePieces(true, endgamePieces);

                foreach (var pair in _pieceMap)
                {
                    if (!endgamePieces.Contains(pair.Key))
                    {
                        pair.Value.Insect.IsHighlighted = false;
                        SingleFromToByAnimation fadeAwayInsect = Factory<SingleFromToByAnimation>.Create();
                        fadeAwayInsect.TargetObject = pair.Value.Insect;
                        fadeAwayInsect.TargetProperty = "Saturation";
                        fadeAwayInsect.To = 0.0f;
                        fadeAwayInsect.Duration = TimeSpan.FromSeconds(1.0d);
                        GameBase.AnimationManager.StartAnimation(fadeAwayInsect, pair.Value.Insect);
                    }
                    else
                    {
                        pair.Value.Insect.IsHighlighted = true;
                    }
                }
            }

            UpdateBoundingSphere();
        }

        /// <summary>
        /// Removes every piece and highlight visual and clears both collections, so the highlight
        /// pool is rebuilt from empty on the next possible-moves event.
        /// </summary>
        void Board_StateReset(object sender, EventArgs e)
        {
            foreach (var pair in _pieceMap)
            {
                RemoveVisual(pair.Value.Tile);
                RemoveVisual(pair.Value.Insect);
            }
            _pieceMap.Clear();
            foreach (var visual in _possibleMovesVisuals)
            {
                RemoveVisual(visual);
            }
            _possibleMovesVisuals.Clear();
            // The cursor and ghosts are switched off here and come back only when a CursorChanged
            // event re-reads CursorEnabled.
            cursorVisual.Enabled = false;
            ghostInsectVisual.Enabled = false;
            ghostTileVisual.Enabled = false;
            UpdateBoundingSphere();
        }

        void GameData_SelectedPieceChanged(object sender, SelectedPieceChangedEventArgs e)
        {
            PieceParts pp = null;
            // Selection changes to or from a piece with no visual are ignored instead of throwing.
            if (e.OldSelected != null && _pieceMap.TryGetValue(e.OldSelected, out pp))
            {
                pp.Insect.IsHighlighted = false;
            }
            PieceParts newpp = null;
            if (e.NewSelected != null && _pieceMap.TryGetValue(e.NewSelected, out newpp))
            {
                newpp.Insect.IsHighlighted = true;
            }
        }

        private bool IsFakeGrasshopper(IHiveGamePiece Piece, BList<BoardCoord2D> Path)
        {
            return false;
        }
        #endregion

        ////////Visuals and Animation////////
        #region Visuals and Animation

        #region Possible Moves
        void Board_PossibleMovesChanged(object sender, PossibleMovesChangedEventArgs<BoardCoord2D> e)
        {
            // i counts the moves placed so far; it doubles as the pool index and as the first pool
            // slot to disable afterwards.
            int i = 0;
            // A null move list skips the loop, so every pooled highlight is disabled below.
            if (e.PossibleMoves != null)
            {
                bool setCursor = false;
                foreach (BoardCoord2D coord in e.PossibleMoves)
                {
                    // The pool only grows: a new highlight is created when there are more moves
                    // than ever before, and existing ones are reused.
                    if (_possibleMovesVisuals.Count <= i)
                    {
                        //Create new visual
                        ModelVisual highlightVisual = new ModelVisual();
                        highlightVisual.Model = MotiveUtil.LoadContent<Model>("Models\\Tile\\tile");
                        highlightVisual.TexturesEnabled = false;
                        highlightVisual.Color = COLOR_HIGHLIGHT;
                        highlightVisual.IsHighlighted = true;
                        AddVisual(highlightVisual);
                        _possibleMovesVisuals.Add(highlightVisual);
                    }
                    //Set position
                    _possibleMovesVisuals[i].Position = BoardCoordToPosition(coord);
                    HiveSpace space = GameData.Board.GetSpace(coord);
                    int numOccupants = space == null ? 0 : space.NumOccupants;
                    // Height is occupants × levelMult, e.g. a space holding two pieces puts the
                    // highlight at 2 × 0.36 = 0.72.
                    _possibleMovesVisuals[i].Position = new Vector3(_possibleMovesVisuals[i].Position.X, numOccupants * levelMult, _possibleMovesVisuals[i].Position.Z);
                    // Each shown highlight restarts from transparent and fades to half opacity
                    // over half a second.
                    _possibleMovesVisuals[i].Opacity = 0.0f;
                    SingleFromToByAnimation anim = Factory<SingleFromToByAnimation>.Create();
                    anim.TargetProperty = "Opacity";
                    anim.Duration = TimeSpan.FromSeconds(0.5d);
                    anim.To = 0.5f;
                    GameBase.AnimationManager.StartAnimation(anim, _possibleMovesVisuals[i]);
                    //Turn it on
                    _possibleMovesVisuals[i].Enabled = true;
                    // Moves the pillbug ability allows get the pillbug colour; this reads
                    // SelectedPiece.Space, so a selected piece is expected whenever moves arrive.
                    if (Pillbug.IsValidPillbugPoweredMove(GameData.SelectedPiece, GameData.Board, GameData.SelectedPiece.Space, coord, GameData.GetActivePlayerData().PlayerArmyType))
                    {
                        _possibleMovesVisuals[i].Color = COLOR_HIGHLIGHT_PILLBUG;
                    }
                    else
                    {
                        _possibleMovesVisuals[i].Color = COLOR_HIGHLIGHT;
                    }
                    // Only the first listed move moves the cursor, and it also enables the cursor,
                    // which raises the cursor handling for that spot.
                    if (!setCursor)
                    {
                        GameData.Board.SetCursorLocation(coord);
                        GameData.Board.CursorEnabled = true;
                        setCursor = true;
                    }
                    i++;
                }
            }
            //Remove the rest
            for (; i < _possibleMovesVisuals.Count; ++i)
            {
                _possibleMovesVisuals[i].Enabled = false;
            }
            UpdateBoundingSphere();
        }
        #endregion

        #region Piece Moved Event

        void Board_PieceMoved(object sender, PieceMovedEventArgs<BoardCoord2D, IHiveGamePiece> e)
        {
            // The callback is kept in a field so that controller_Completed can run it once the
            // insect's main timeline ends.
            plyCallback = e.PlyFinished;
            PieceParts pp = null;
            if (_pieceMap.TryGetValue(e.Piece, out pp))
            {
                // path receives the coordinates the piece passes through from OldCoords to
                // NewCoords, as worked out by the piece for the player whose turn it is.
                BList<BoardCoord2D> path = Factory<BList<BoardCoord2D>>.Create();
                HivePlayerArmyType turnTaker = GameData.GetActivePlayerData().PlayerArmyType;
                e.Piece.GetPathForMove(GameData.Board, e.OldCoords, e.NewCoords, path, turnTaker);

                // mainTimeline drives the moving insect, tileTimeline its tile, helperTimeline the
                // helper tile, and insectAnims holds timelines for other insects keyed by their
                // visuals.
                Timeline mainTimeline = new Timeline();
                Timeline tileTimeline = new Timeline();
                Timeline helperTimeline = null;
                Dictionary<ModelVisual, Timeline> insectAnims = new Dictionary<ModelVisual, Timeline>();
                // The helper tile takes the moving piece's army colour so it matches the tile it
                // shows at the start position.
                helperTile.Color = ArmyToColor(e.Piece.Owner);
                if (Pillbug.IsValidPillbugPoweredMove(e.Piece, GameData.Board, e.Piece.Space, e.NewCoords, turnTaker))
                {
                    // In a pillbug move the first path entry is the pillbug's space; its top
                    // occupant must be a Pillbug with visuals, or the map lookup throws.
                    Pillbug pb = GameData.Board.GetSpace(path[0]).GetTopOccupant() as Pillbug;
                    PieceParts pillbugParts = _pieceMap[pb];
                    Timeline pillbugTimeline = new Timeline();
                    insectAnims.Add(pillbugParts.Insect, pillbugTimeline);

                    // The tile and insect first rise 0.3 units above their current position over
                    // one spaceMoveSeconds.
                    Vector3FromToByAnimation tileLiftAnim = Factory<Vector3FromToByAnimation>.Create();
                    tileLiftAnim.By = new Vector3(0.0f, 0.3f, 0.0f);
                    tileLiftAnim.TargetProperty = "Position";
                    tileLiftAnim.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                    tileTimeline.Add(tileLiftAnim);

                    Vector3FromToByAnimation insectLiftAnim = Factory<Vector3FromToByAnimation>.Create();
                    insectLiftAnim.By = new Vector3(0.0f, 0.3f, 0.0f);
                    insectLiftAnim.TargetProperty = "Position";
                    insectLiftAnim.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                    mainTimeline.Add(insectLiftAnim);

                    // pillbugPosition is the pillbug's space, startPosition is the piece's start and
                    // endPosition is where it lands.
                    Vector3 pillbugPosition = BoardCoordToPosition(path[0]);
                    Vector3 startPosition = BoardCoordToPosition(e.OldCoords);
                    Vector3 endPosition = BoardCoordToPosition(e.NewCoords);

                    //The pillbug turns towards the piece it moves
                    QuaternionFromToByAnimation pillbugTurnAnim = Factory<QuaternionFromToByAnimation>.Create();
                    // The pillbug turns in the horizontal plane to face the piece's starting
                    // space, easing out.
                    pillbugTurnAnim.To = GetRotationTo(pillbugPosition, startPosition);
                    pillbugTurnAnim.TargetProperty = "Rotation";
                    pillbugTurnAnim.EasingFunction = new CubicEase() { Mode = EasingMode.EaseOut };
                    pillbugTurnAnim.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                    pillbugTimeline.Add(pillbugTurnAnim);

                    //Part 1: The pillbug bobs while picking the piece up
                    Vector3FromToByAnimation pickUpBobUp = Factory<Vector3FromToByAnimation>.Create();
                    pickUpBobUp.By = new Vector3(0.0f, 0.2f, 0.0f);
                    pickUpBobUp.TargetProperty = "Position";
                    pickUpBobUp.EasingFunction = new CubicEase() { Mode = EasingMode.EaseIn };
                    // The bob starts after a delay of one spaceMoveSeconds and each half lasts 0.3
                    // × spaceMoveSeconds, rising then sinking by 0.2.
                    pickUpBobUp.StartDelay = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                    pickUpBobUp.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds * 0.3f);
                    pillbugTimeline.Add(pickUpBobUp);
                    Vector3FromToByAnimation pickUpBobDown = Factory<Vector3FromToByAnimation>.Create();
                    pickUpBobDown.By = new Vector3(0.0f, -0.2f, 0.0f);
                    pickUpBobDown.TargetProperty = "Position";
                    pickUpBobDown.EasingFunction = new CubicEase() { Mode = EasingMode.EaseOut };
                    pickUpBobDown.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds * 0.3f);
                    pillbugTimeline.Add(pickUpBobDown);

                    //Part 2: Lift the piece onto the pillbug
                    Vector3FromToByAnimation liftTileUp = Factory<Vector3FromToByAnimation>.Create();
                    // The lift arcs through a point 2.2 units above the midpoint between the start
                    // and the pillbug's space, after a one-spaceMoveSeconds delay.
                    liftTileUp.To = startPosition + (pillbugPosition - startPosition) * 0.5f + new Vector3(0.0f, 2.2f, 0.0f);
                    liftTileUp.TargetProperty = "Position";
                    liftTileUp.StartDelay = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                    liftTileUp.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                    liftTileUp.EasingFunction = new CubicEase() { Mode = EasingMode.EaseIn };
                    tileTimeline.Add(liftTileUp);
                    Vector3FromToByAnimation liftInsectUp = Factory<Vector3FromToByAnimation>.Create();
                    liftInsectUp.To = startPosition + (pillbugPosition - startPosition) * 0.5f + new Vector3(0.0f, 2.2f, 0.0f);
                    liftInsectUp.TargetProperty = "Position";
                    liftInsectUp.StartDelay = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                    liftInsectUp.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                    liftInsectUp.EasingFunction = new CubicEase() { Mode = EasingMode.EaseIn };
                    mainTimeline.Add(liftInsectUp);
                    Vector3FromToByAnimation liftTileOnto = Factory<Vector3FromToByAnimation>.Create();
                    // The piece then settles 0.8 units above the pillbug's space, resting on top
                    // of it between the pick-up and the put-down.
                    liftTileOnto.To = pillbugPosition + new Vector3(0.0f, 0.8f, 0.0f);
                    liftTileOnto.TargetProperty = "Position";
                    liftTileOnto.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                    liftTileOnto.EasingFunction = new CubicEase() { Mode = EasingMode.EaseOut };
                    tileTimeline.Add(liftTileOnto);
                    Vector3FromToByAnimation liftInsectOnto = Factory<Vector3FromToByAnimation>.Create();
                    liftInsectOnto.To = pillbugPosition + new Vector3(0.0f, 0.8f, 0.0f);
                    liftInsectOnto.TargetProperty = "Position";
                    liftInsectOnto.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                    liftInsectOnto.EasingFunction = new CubicEase() { Mode = EasingMode.EaseOut };
                    mainTimeline.Add(liftInsectOnto);

                    //Part 3: The pillbug bobs while putting the piece down
                    Vector3FromToByAnimation putDownBobUp = Factory<Vector3FromToByAnimation>.Create();
                    putDownBobUp.By = new Vector3(0.0f, 0.2f, 0.0f);
                    putDownBobUp.TargetProperty = "Position";
                    putDownBobUp.EasingFunction = new CubicEase() { Mode = EasingMode.EaseIn };
                    // The second bob waits 2.5 × spaceMoveSeconds, a longer delay than the first
                    // bob.
                    putDownBobUp.StartDelay = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds * 2.5d);
                    putDownBobUp.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds * 0.3f);
                    pillbugTimeline.Add(putDownBobUp);
                    Vector3FromToByAnimation putDownBobDown = Factory<Vector3FromToByAnimation>.Create();
                    putDownBobDown.By = new Vector3(0.0f, -0.2f, 0.0f);
                    putDownBobDown.TargetProperty = "Position";
                    putDownBobDown.EasingFunction = new CubicEase() { Mode = EasingMode.EaseOut };
                    putDownBobDown.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds * 0.3f);
                    pillbugTimeline.Add(putDownBobDown);

                    //Part 4: Land the piece on its destination
                    Vector3FromToByAnimation landTileUp = Factory<Vector3FromToByAnimation>.Create();
                    // The landing arcs through 2.2 units above the midpoint between the pillbug
                    // and the destination, then eases down onto endPosition.
                    landTileUp.To = pillbugPosition + (endPosition - pillbugPosition) * 0.5f + new Vector3(0.0f, 2.2f, 0.0f);
                    landTileUp.TargetProperty = "Position";
                    landTileUp.StartDelay = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                    landTileUp.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                    landTileUp.EasingFunction = new CubicEase() { Mode = EasingMode.EaseIn };
                    tileTimeline.Add(landTileUp);
                    Vector3FromToByAnimation landInsectUp = Factory<Vector3FromToByAnimation>.Create();
                    landInsectUp.To = pillbugPosition + (endPosition - pillbugPosition) * 0.5f + new Vector3(0.0f, 2.2f, 0.0f);
                    landInsectUp.TargetProperty = "Position";
                    landInsectUp.StartDelay = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                    landInsectUp.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                    landInsectUp.EasingFunction = new CubicEase() { Mode = EasingMode.EaseIn };
                    mainTimeline.Add(landInsectUp);
                    Vector3FromToByAnimation landTileDown = Factory<Vector3FromToByAnimation>.Create();
                    landTileDown.To = endPosition;
                    landTileDown.TargetProperty = "Position";
                    landTileDown.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                    landTileDown.EasingFunction = new CubicEase() { Mode = EasingMode.EaseOut };
                    tileTimeline.Add(landTileDown);
                    Vector3FromToByAnimation landInsectDown = Factory<Vector3FromToByAnimation>.Create();
                    landInsectDown.To = endPosition;
                    landInsectDown.TargetProperty = "Position";
                    landInsectDown.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                    landInsectDown.EasingFunction = new CubicEase() { Mode = EasingMode.EaseOut };
                    mainTimeline.Add(landInsectDown);

                    //The pillbug looks back at the opposing queen
                    Queen fallenQueen = GetOpposingQueen(pb);
                    if (fallenQueen != null)
                    {
                        QuaternionFromToByAnimation fallenQueenRotAnim = Factory<QuaternionFromToByAnimation>.Create();
                        fallenQueenRotAnim.TargetProperty = "Rotation";
                        fallenQueenRotAnim.To = GetRotationTo(pillbugPosition, _pieceMap[fallenQueen].Insect.Position);
                        fallenQueenRotAnim.Speed = 200.0f;
                        fallenQueenRotAnim.StartDelay = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                        pillbugTimeline.Add(fallenQueenRotAnim);
                    }
                }
                else if (e.Piece is Grasshopper || IsFakeGrasshopper(e.Piece, path))
                {
                    // A grasshopper jump is a single arc from start to end, whatever the path
                    // says.
                    Vector3 endPosition = BoardCoordToPosition(e.NewCoords);
                    Vector3 startPosition = BoardCoordToPosition(e.OldCoords);
                    // The helper tile appears at the start while the real tile snaps straight to
                    // the end; controller_Completed fades the helper tile out afterwards.
                    helperTile.Position = startPosition;
                    helperTile.Opacity = 1.0f;
                    pp.Tile.Position = endPosition;
                    //Do rotation along a path
                    QuaternionFromToByAnimation rotAnim = Factory<QuaternionFromToByAnimation>.Create();
                    // The insect turns to face its landing spot at a rotation speed of 200 instead
                    // of a fixed duration.
                    rotAnim.To = GetRotationTo(startPosition, endPosition);
                    rotAnim.TargetProperty = "Rotation";
                    rotAnim.EasingFunction = new CubicEase() { Mode = EasingMode.EaseOut };
                    rotAnim.Speed = 200.0f;
                    mainTimeline.Add(rotAnim);
                    Vector3FromToByAnimation jumpUp = Factory<Vector3FromToByAnimation>.Create();
                    // The jump peaks 2.2 units above the midpoint, each half taking half of
                    // spaceMoveSeconds, easing out going up and in coming down.
                    jumpUp.To = startPosition + (endPosition - startPosition) * 0.5f + new Vector3(0.0f, 2.2f, 0.0f);
                    jumpUp.TargetProperty = "Position";
                    jumpUp.EasingFunction = new CubicEase() { Mode = EasingMode.EaseOut };
                    jumpUp.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds * 0.5d);
                    mainTimeline.Add(jumpUp);
                    Vector3FromToByAnimation Down = Factory<Vector3FromToByAnimation>.Create();
                    Down.TargetProperty = "Position";
                    Down.To = endPosition;
                    Down.EasingFunction = new CubicEase() { Mode = EasingMode.EaseIn };
                    Down.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds * 0.5d);
                    mainTimeline.Add(Down);
                }
                else
                {
                    //Multi-space animation
                    for (int i = 0; i < path.Count; i++)
                    {
                        if (GameData.Board.SpaceExists(path[i]))
                        {
                            if (helperTimeline == null)
                            {
                                helperTimeline = new Timeline();
                            }
                            IHiveGamePiece topPiece = GameData.Board.GetSpace(path[i]).GetTopOccupant();
                            insectAnims[_pieceMap[topPiece].Insect] = new Timeline();
                        }
                    }
                    // last walks the path one step behind current, so each pass handles one step
                    // from last to current.
                    BoardCoord2D startingSpace = e.OldCoords;
                    BoardCoord2D last = startingSpace;
                    foreach (BoardCoord2D current in path)
                    {
                        HiveSpace oldSpace = GameData.Board.GetSpace(last);
                        HiveSpace currentSpace = GameData.Board.GetSpace(current);
                        // Missing spaces count as empty stacks.
                        int currentStackSize = currentSpace == null ? 0 : currentSpace.Occupants.Count;
                        int lastStackSize = oldSpace == null ? 0 : oldSpace.Occupants.Count;
                        // On the first step the moving piece is still counted in its own start
                        // space, so one is taken off, e.g. a lone piece leaving the ground gives 1
                        // − 1 = 0.
                        if (startingSpace == last) { lastStackSize -= 1; }
                        Vector3 endPosition = PieceParts.GetTilePosition(e.NewCoords, currentStackSize);
                        Vector3 startPosition = PieceParts.GetTilePosition(e.OldCoords, lastStackSize);
                        // A step along the ground on both ends uses the piece's own step
                        // animation, added to both the insect and tile timelines so they move
                        // together.
                        if (lastStackSize == 0 && currentStackSize == 0)
                        {
                            pp.AppendSpaceAnimations(GameData.Board, startingSpace, last, current, mainTimeline);
                            pp.AppendSpaceAnimations(GameData.Board, startingSpace, last, current, tileTimeline);
                        }
                        else
                        {
                            // Any step up or down a stack instead shows the helper tile at the
                            // start and snaps the real tile to the end.
                            helperTile.Position = startPosition;
                            helperTile.Opacity = 1.0f;
                            pp.Tile.Position = endPosition;
                            //Do rotation along a path
                            QuaternionFromToByAnimation rotAnim = Factory<QuaternionFromToByAnimation>.Create();
                            rotAnim.To = GetRotationTo(startPosition, endPosition);
                            rotAnim.TargetProperty = "Rotation";
                            rotAnim.EasingFunction = new CubicEase() { Mode = EasingMode.EaseOut };
                            rotAnim.Speed = 200.0f;
                            mainTimeline.Add(rotAnim);
                            //----
                            if (currentSpace != null)
                            {
                                for (int i = 0; i < currentSpace.Occupants.Count; ++i)
                                {
                                    IHiveGamePiece piece = (IHiveGamePiece)currentSpace.Occupants[i];
                                    PieceParts piecePart = null;
                                    if (_pieceMap.TryGetValue(piece, out piecePart))
                                    {
                                        piecePart.Insect.Opacity = 0.0f;
                                        piecePart.Insect.Enabled = false;
                                    }
                                }
                            }
                            //----
                            if (lastStackSize < currentStackSize)
                            {
                                Vector3FromToByAnimation animUp = Factory<Vector3FromToByAnimation>.Create();
                                animUp.To = startPosition + (endPosition - startPosition) * 0.5f + new Vector3(0.0f, currentStackSize * levelMult * 1.1f, 0.0f);
                                animUp.TargetProperty = "Position";
                                animUp.EasingFunction = new CubicEase() { Mode = EasingMode.EaseOut };
                                animUp.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds * 0.5f);
                                mainTimeline.Add(animUp);
                                Vector3FromToByAnimation animDown = Factory<Vector3FromToByAnimation>.Create();
                                animDown.TargetProperty = "Position";
                                animDown.To = endPosition;
                                animDown.EasingFunction = new CubicEase() { Mode = EasingMode.EaseIn };
                                animDown.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds * 0.5f);
                                mainTimeline.Add(animDown);
                            }
                            else if (currentStackSize < lastStackSize)
                            {
                                Vector3FromToByAnimation animUp = Factory<Vector3FromToByAnimation>.Create();
                                animUp.To = startPosition + (endPosition - startPosition) * 0.5f + new Vector3(0.0f, lastStackSize * levelMult * 1.1f, 0.0f);
                                animUp.TargetProperty = "Position";
                                animUp.EasingFunction = new CubicEase() { Mode = EasingMode.EaseOut };
                                animUp.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds * 0.5f);
                                mainTimeline.Add(animUp);
                                Vector3FromToByAnimation animDown = Factory<Vector3FromToByAnimation>.Create();
                                animDown.TargetProperty = "Position";
                                animDown.To = endPosition;
                                animDown.EasingFunction = new CubicEase() { Mode = EasingMode.EaseIn };
                                animDown.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds * 0.5f);
                                mainTimeline.Add(animDown);
                            }
                            else
                            {
                                // Equal non-zero heights on both ends slide straight across in one
                                // spaceMoveSeconds.
                                Vector3FromToByAnimation animDone = Factory<Vector3FromToByAnimation>.Create();
                                animDone.TargetProperty = "Position";
                                animDone.To = endPosition;
                                animDone.Duration = TimeSpan.FromSeconds(PieceParts.spaceMoveSeconds);
                                mainTimeline.Add(animDone);
                            }
                        }
                        last = current;
                    }
                }
                {
                    // The final turn aims from the destination position toward the opposing queen,
                    // if any queen of the other side has visuals.
                    Vector3 endPos = BoardCoordToPosition(e.NewCoords);
                    {
                        //look at the queen maybe
                        Queen fallenQueen = GetOpposingQueen(e.Piece);
                        {
                            if (fallenQueen != null)
                            {
                                QuaternionFromToByAnimation fallenQueenRotAnim = Factory<QuaternionFromToByAnimation>.Create();
                                fallenQueenRotAnim.TargetProperty = "Rotation";
                                fallenQueenRotAnim.To = GetRotationTo(endPos, _pieceMap[fallenQueen].Insect.Position);
                                fallenQueenRotAnim.Speed = 200.0f;
                                mainTimeline.Add(fallenQueenRotAnim);
                            }
                            //Do animation
                            foreach (var pair in insectAnims)
                            {
                                GameBase.AnimationManager.StartAnimation(pair.Value, pair.Key);
                            }
                            if (helperTimeline != null)
                            {
                                GameBase.AnimationManager.StartAnimation(helperTimeline, helperTile);
                            }
                            GameBase.AnimationManager.StartAnimation(tileTimeline, pp.Tile);
                            AnimationController controller = GameBase.AnimationManager.StartAnimation(mainTimeline, pp.Insect);
                            // Completion of the insect's timeline fades the helper tile and runs
                            // the stored ply callback.
                            controller.Completed += controller_Completed;
                            // The sphere is recomputed from positions at the start of the
                            // animation; later recomputes happen in the completion handlers.
                            UpdateBoundingSphere();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows a notice and rolls every piece's insect, plus the ghost insect when it is visible.
        /// </summary>
        public void Controller_KonamiCodeEnteredRight(object sender, KonamiCodeXna.KonamiCodeEventArgs args)
        {
            MessageBoxUtil.Notify("DO A BARREL ROLL!");
            foreach (var pair in _pieceMap)
            {
                DoABarrelRoll(pair.Value.Insect);
            }
            if (ghostInsectVisual.Enabled)
            {
                DoABarrelRoll(ghostInsectVisual);
            }

        }

        private void DoABarrelRoll(ModelVisual Visual)
        {
            // The start position and rotation are captured so the roll ends exactly where it
            // began.
            Vector3 startPos = Visual.Position;
            Quaternion startOrientation = Visual.Rotation;

            Timeline mainTimeline = new Timeline();
            Vector3FromToByAnimation posAnim = Factory<Vector3FromToByAnimation>.Create();
            posAnim.TargetObject = Visual;
            posAnim.TargetProperty = "Position";
            // The insect first rises 2 units in 0.1 s, then the inner timeline rolls it, then it
            // drops back.
            posAnim.To = startPos + Vector3.UnitY * 2.0f;
            posAnim.Duration = TimeSpan.FromSeconds(0.1d);
            mainTimeline.Add(posAnim);

            Timeline innerTimeline = new Timeline();
            QuaternionFromToByAnimation rotFront90 = Factory<QuaternionFromToByAnimation>.Create();
            rotFront90.TargetObject = Visual;
            rotFront90.TargetProperty = "Rotation";
            // Each step sets an absolute target composed with the start rotation, turning 90°,
            // 180°, 270° about the X axis and back to the start, 0.1 s per step.
            rotFront90.To = startOrientation * Quaternion.CreateFromAxisAngle(Vector3.UnitX, MathHelper.ToRadians(90.0f));
            rotFront90.Duration = TimeSpan.FromSeconds(0.1d);
            innerTimeline.Add(rotFront90);

            QuaternionFromToByAnimation rotFront180 = Factory<QuaternionFromToByAnimation>.Create();
            rotFront180.TargetObject = Visual;
            rotFront180.TargetProperty = "Rotation";
            rotFront180.To = startOrientation * Quaternion.CreateFromAxisAngle(Vector3.UnitX, MathHelper.ToRadians(180.0f));
            rotFront180.Duration = TimeSpan.FromSeconds(0.1d);
            innerTimeline.Add(rotFront180);

            QuaternionFromToByAnimation rotBack90 = Factory<QuaternionFromToByAnimation>.Create();
            rotBack90.TargetObject = Visual;
            rotBack90.TargetProperty = "Rotation";
            rotBack90.To = startOrientation * Quaternion.CreateFromAxisAngle(Vector3.UnitX, MathHelper.ToRadians(270.0f));
            rotBack90.Duration = TimeSpan.FromSeconds(0.1d);
            innerTimeline.Add(rotBack90);

            QuaternionFromToByAnimation rotDone = Factory<QuaternionFromToByAnimation>.Create();
            rotDone.TargetObject = Visual;
            rotDone.TargetProperty = "Rotation";
            rotDone.To = startOrientation;
            rotDone.Duration = TimeSpan.FromSeconds(0.1d);
            innerTimeline.Add(rotDone);

            mainTimeline.Add(innerTimeline);

            Vector3FromToByAnimation posDone = Factory<Vector3FromToByAnimation>.Create();
            posDone.TargetObject = Visual;
            posDone.TargetProperty = "Position";
            posDone.To = startPos;
            posDone.Duration = TimeSpan.FromSeconds(0.1d);
            mainTimeline.Add(posDone);

            GameBase.AnimationManager.StartAnimation(mainTimeline, Visual);
        }

        /// <summary>
        /// Runs when the moving insect's main timeline completes.
        /// </summary>
        void controller_Completed(object sender, EventArgs e)
        {
            // A helper tile left visible by a jump or stacking move fades out over half a second,
            // and only then are hidden stack insects restored.
            if (helperTile.Opacity > 0.0f)
            {
                SingleFromToByAnimation animation = Factory<SingleFromToByAnimation>.Create();
                animation.Duration = TimeSpan.FromSeconds(0.5d);
                animation.To = 0.0f;
                animation.TargetProperty = "Opacity";
                AnimationController controller = GameBase.AnimationManager.StartAnimation(animation, helperTile);
                controller.Completed += fadeOut_Completed;
            }
            // The callback is cleared after it runs, so a later completion without a new move does
            // not report the ply twice.
            if (plyCallback != null)
            {
                plyCallback();
                plyCallback = null;
            }//end if (plyCallback != null)
            UpdateBoundingSphere();
        }

        /// <summary>
        /// For every board space the last occupant is treated as the top piece; if a move hid it,
        /// it is re-enabled and faded from transparent to full opacity over half a second.
        /// </summary>
        void fadeOut_Completed(object sender, EventArgs e)
        {
            foreach (var pair in GameData.Board.SpacesDict)
            {
                HiveSpace space = pair.Value;
                IHiveGamePiece piece = (IHiveGamePiece)space.Occupants.LastOrDefault();
                PieceParts pp = null;
                if (piece != null && _pieceMap.TryGetValue(piece, out pp))
                {
                    //Restore the top piece to full opacity
                    if (pp.Insect.Enabled == false)
                    {
                        pp.Insect.Enabled = true;
                        pp.Insect.Opacity = 0.0f;
                        SingleFromToByAnimation anim = Factory<SingleFromToByAnimation>.Create();
                        anim.Duration = TimeSpan.FromSeconds(0.5d);
                        anim.To = 1.0f;
                        anim.TargetProperty = "Opacity";
                        GameBase.AnimationManager.StartAnimation(anim, pp.Insect);
                    }
                }
            }
        }

        void Board_CursorChanged(object sender, CursorChangedEventArgs<BoardCoord2D, BoardCoord2DF> e)
        {
            //Move the cursor visual
            cursorVisual.Enabled = GameData.Board.CursorEnabled;
            cursorVisual.Position = BoardCoordFToPosition(GameData.Board.CursorCoordsF);
            //Cursor Calcs
            ghostTileVisual.Enabled = GameData.Board.CursorEnabled;
            // With no selected piece the ghost tile uses the black army colour and the ghost
            // insect gets no model.
            if (GameData.SelectedPiece != null)
            {
                ghostTileVisual.Color = ArmyToColor(GameData.SelectedPiece.Owner);
            }
            else
            {
                ghostTileVisual.Color = COLOR_BLACK;
            }
            ghostTileVisual.Position = BoardCoordToPosition(GameData.Board.CursorCoords);
            ghostInsectVisual.Enabled = GameData.Board.CursorEnabled;
            ghostInsectVisual.Model = GamePieceToModel(GameData.SelectedPiece);
            ghostInsectVisual.Position = BoardCoordToPosition(GameData.Board.CursorCoords);

            PieceParts pp = null;
            // The ghost insect copies the selected piece's current facing so the preview matches
            // it; otherwise it uses the identity rotation.
            if (GameData.SelectedPiece != null && _pieceMap.TryGetValue(GameData.SelectedPiece, out pp))
            {
                ghostInsectVisual.Rotation = pp.Insect.Rotation;
            }
            else
            {
                ghostInsectVisual.Rotation = Quaternion.Identity;
            }
            // All three cursor visuals are raised to the height of the stack under the cursor,
            // e.g. one occupant puts them at 0.36.
            HiveSpace space = GameData.Board.GetSpace(GameData.Board.CursorCoords);
            int numOccupants = space == null ? 0 : space.NumOccupants;
            ghostTileVisual.Position = new Vector3(ghostTileVisual.Position.X, numOccupants * levelMult, ghostTileVisual.Position.Z);
            ghostInsectVisual.Position = new Vector3(ghostInsectVisual.Position.X, numOccupants * levelMult, ghostInsectVisual.Position.Z);
            cursorVisual.Position = new Vector3(cursorVisual.Position.X, numOccupants * levelMult, cursorVisual.Position.Z);
            UpdateBoundingSphere();
        }



        //---

        void Board_PieceAdded(object sender, PieceAddedEventArgs<IHiveGamePiece> e)
        {
            // Added pieces go through AddPiece, which ignores a piece that already has visuals.
            AddPiece(e.PieceAdded);
            UpdateBoundingSphere();
        }

        void Board_PieceRemoved(object sender, PieceRemovedEventArgs<IHiveGamePiece> e)
        {
            RemovePiece(e.PieceRemoved);
            UpdateBoundingSphere();
        }

        /// <summary>
        /// Spreads a stack apart so every piece in it can be seen, hiding the cursor and ghosts
        /// while it does.
        /// </summary>
        public void Board_HoverStack(object sender, HoverPieceEventArgs args)
        {
            cursorVisual.Opacity = 0.0f;
            ghostTileVisual.Opacity = 0.0f;
            ghostInsectVisual.Opacity = 0.0f;
            int i = 0;
            // The last list entry is the top piece, whose insect is already visible, so only the
            // pieces below it are faded in.
            int limit = args.StackToHover.Count-1;
            for (int j = 0; j < args.StackToHover.Count; ++j)
            {
                IHiveGamePiece piece = (IHiveGamePiece)args.StackToHover[j];
                if (_pieceMap.ContainsKey(piece))
                {
                    PieceParts pp = _pieceMap[piece];
                    //Insect position
                    Vector3FromToByAnimation insectPosAnim = Factory<Vector3FromToByAnimation>.Create();
                    insectPosAnim.TargetProperty = "Position";
                    // Each piece moves to level i × 3.8, e.g. a three-piece stack goes to levels
                    // 0, 3.8 and 7.6.
                    insectPosAnim.To = PieceParts.GetInsectPosition(args.Coords, i * 3.8f);
                    insectPosAnim.Duration = HOVER_ANIMATION_DURATION;
                    GameBase.AnimationManager.StartAnimation(insectPosAnim, pp.Insect);
                    //Tile position
                    Vector3FromToByAnimation tilePosAnim = Factory<Vector3FromToByAnimation>.Create();
                    tilePosAnim.TargetProperty = "Position";
                    tilePosAnim.To = PieceParts.GetTilePosition(args.Coords, i * 3.8f);
                    tilePosAnim.Duration = HOVER_ANIMATION_DURATION;
                    GameBase.AnimationManager.StartAnimation(tilePosAnim, pp.Tile);
                    // Covered insects are enabled at once but fade to full opacity only after the
                    // position animation's duration has passed.
                    if (i != limit)
                    {
                        //Fade in the covered insect
                        pp.Insect.Enabled = true;
                        SingleFromToByAnimation animation = Factory<SingleFromToByAnimation>.Create();
                        animation.Duration = HOVER_ANIMATION_DURATION;
                        animation.StartDelay = HOVER_ANIMATION_DURATION;
                        animation.To = 1.0f;
                        animation.TargetProperty = "Opacity";
                        AnimationController controller = GameBase.AnimationManager.StartAnimation(animation, pp.Insect);
                        controller.Completed += (lambdaSender, lambdaArgs) =>
                        {
                            UpdateBoundingSphere();
                        };
                    }
                }
                // i also advances for pieces without visuals, so levels follow list positions.
                ++i;
            }
        }

        /// <summary>
        /// Puts a spread stack back to levels 0, 1, 2…, either at once or animated, and hides the
        /// covered insects again.
        /// </summary>
        public void Board_UnhoverStack(object sender, HoverPieceEventArgs args)
        {
            int i = 0;
            int limit = args.StackToHover.Count - 1;
            for (int j = 0; j < args.StackToHover.Count; ++j)
            {
                IHiveGamePiece piece = (IHiveGamePiece)args.StackToHover[j];
                if (_pieceMap.ContainsKey(piece))
                {
                    PieceParts pp = _pieceMap[piece];
                    // The instant path sets positions and opacities directly and restores the
                    // cursor and ghost opacities for each piece handled.
                    if (args.DoActionInstantly)
                    {
                        //Insect position
                        pp.Insect.Position = PieceParts.GetInsectPosition(args.Coords, i);
                        pp.Tile.Position = PieceParts.GetTilePosition(args.Coords, i);
                        cursorVisual.Opacity = CURSOR_VISUAL_OPACITY;
                        ghostTileVisual.Opacity = GHOST_TILE_OPACITY;
                        ghostInsectVisual.Opacity = GHOST_INSECT_OPACITY;
                        UpdateBoundingSphere();
                        // Pieces below the top are made transparent and disabled, as after a move
                        // onto a stack.
                        if (i != limit)
                        {
                            pp.Insect.Opacity = 0.0f;
                            //Disable the visual
                            pp.Insect.Enabled = false;
                        }
                    }
                    else
                    {
                        //Insect position
                        Vector3FromToByAnimation insectPosAnim = Factory<Vector3FromToByAnimation>.Create();
                        insectPosAnim.TargetProperty = "Position";
                        insectPosAnim.To = PieceParts.GetInsectPosition(args.Coords, i);
                        // The animated return waits one hover duration and takes one more.
                        insectPosAnim.StartDelay = HOVER_ANIMATION_DURATION;
                        insectPosAnim.Duration = HOVER_ANIMATION_DURATION;
                        GameBase.AnimationManager.StartAnimation(insectPosAnim, pp.Insect);
                        //Tile position
                        Vector3FromToByAnimation tilePosAnim = Factory<Vector3FromToByAnimation>.Create();
                        tilePosAnim.TargetProperty = "Position";
                        tilePosAnim.To = PieceParts.GetTilePosition(args.Coords, i);
                        tilePosAnim.StartDelay = HOVER_ANIMATION_DURATION;
                        tilePosAnim.Duration = HOVER_ANIMATION_DURATION;
                        AnimationController controller = GameBase.AnimationManager.StartAnimation(tilePosAnim, pp.Tile);
                        // Cursor and ghost opacities come back when each tile finishes returning.
                        controller.Completed += (lambdaSender, lambdaArgs) =>
                        {
                            cursorVisual.Opacity = CURSOR_VISUAL_OPACITY;
                            ghostTileVisual.Opacity = GHOST_TILE_OPACITY;
                            ghostInsectVisual.Opacity = GHOST_INSECT_OPACITY;
                            UpdateBoundingSphere();
                        };
                        // Covered insects fade out over one hover duration and are disabled only
                        // once that fade completes.
                        if (i != limit)
                        {
                            //Fade out visual
                            SingleFromToByAnimation animation = Factory<SingleFromToByAnimation>.Create();
                            animation.Duration = HOVER_ANIMATION_DURATION;
                            animation.To = 0.0f;
                            animation.TargetProperty = "Opacity";
                            AnimationController controller2 = GameBase.AnimationManager.StartAnimation(animation, pp.Insect);
                            controller2.Completed += (lambdaSender, lambdaArgs) =>
                            {
                                pp.Insect.Enabled = false;
                            };
                        }
                    }
                }
                ++i;
            }
        }

        #endregion

        #region Pieces
        private void AddPiece(IHiveGamePiece GamePiece)
        {
            // A piece that already has visuals is left untouched, so repeated add events are
            // harmless.
            if (!_pieceMap.ContainsKey(GamePiece))
            {
                PieceParts pp = new PieceParts(GameData.Board, GamePiece);
                _pieceMap[GamePiece] = pp;
                pp.MovementFinished += pp_MovementFinished;
                //Queen
                LookAtOpposingQueen(GamePiece);
                if (GamePiece is Queen)
                {
                    PointAtQueen((Queen)GamePiece, true);
                    // Only queens track position changes, so opposing insects keep facing a queen
                    // as it moves.
                    pp.Insect.PositionChanged += Insect_PositionChanged;
                }
                // The tile is added before the insect.
                AddVisual(pp.Tile);
                AddVisual(pp.Insect);
            }
        }

        /// <summary>
        /// Returns the first queen found in _pieceMap whose owner differs from the piece's, or null
        /// if none has visuals yet.
        /// </summary>
        private Queen GetOpposingQueen(IHiveGamePiece GamePiece)
        {
            Queen Queen = null;
            foreach (var pair in _pieceMap)
            {
                if ((GamePiece.Owner != pair.Key.Owner) && pair.Key is Queen && GamePiece != pair.Key)
                {
                    Queen = (Queen)pair.Key;
                    break;
                }
            }
            return Queen;
        }

        private void LookAtOpposingQueen(IHiveGamePiece GamePiece)
        {
            Queen Queen = GetOpposingQueen(GamePiece);

            if (Queen != null)
            {
                PointAtInsect(GamePiece, Queen, true);
            }
        }

        /// <summary>
        /// The sender's visual is looked up in _pieceMap; if it belongs to a queen, opposing
        /// insects snap to face it without animation.
        /// </summary>
        void Insect_PositionChanged(object sender, EventArgs e)
        {
            ModelVisual visual = sender as ModelVisual;
            Queen queen = null;
            foreach (var pair in _pieceMap)
            {
                if (pair.Value.Insect == visual)
                {
                    queen = pair.Key as Queen;
                    break;
                }
            }
            if (queen != null)
            {
                PointAtQueen(queen, false);
            }
        }

        private void PointAtQueen(Queen Queen, bool Animated)
        {
            foreach (var pair in _pieceMap)
            {
                // Only pieces of the other side turn to the queen; its own side keeps its
                // rotation.
                if (pair.Key.Owner != Queen.Owner)
                {
                    PointAtInsect(pair.Key, Queen, Animated);
                }
            }
        }

        /// <summary>
        /// The direction is flattened onto the ground plane, so the result turns only about the
        /// vertical axis.
        /// </summary>
        private Quaternion GetRotationTo(Vector3 EyePosition, Vector3 TargetPosition)
        {
            Vector3 direction = TargetPosition - EyePosition;
            direction.Y = 0;
            direction.Normalize();
            //This will get the rotation relative to the default unit vectors.
            Quaternion targetRotation = MathExtensions.GetRotationTo(Vector3.UnitX, direction, Vector3.UnitY);
            return targetRotation;
        }

        private Quaternion GetVerticalRotation(Vector3 Axis, float Degrees)
        {
            //Get a horizontal vector perpendicular to the axis.
            Vector3 horizontal = Vector3.Cross(Axis, Vector3.UnitY);
            horizontal.Normalize();
            //Get a vertical rotation around said perpendicular axis.
            return Quaternion.CreateFromAxisAngle(horizontal, MathHelper.ToRadians(Degrees));
        }

        private void PointAtInsect(IHiveGamePiece Piece, IHiveGamePiece TargetPiece, bool Animated)
        {
            // Both pieces must have visuals, since the map indexer throws for a missing key.
            Vector3 TargetPosition = _pieceMap[TargetPiece].Insect.Position;
            PieceParts pp = _pieceMap[Piece];
            //Get rotation
            Quaternion targetRotation = GetRotationTo(pp.Insect.Position, TargetPosition);
            // Animated turns ease in and out at speed 200; otherwise the rotation is set directly.
            if (Animated)
            {
                QuaternionFromToByAnimation animation = Factory<QuaternionFromToByAnimation>.Create();
                animation.TargetProperty = "Rotation";
                animation.To = targetRotation;
                animation.Speed = 200.0f;
                animation.EasingFunction = new CubicEase() { Mode = EasingMode.EaseInOut };

                GameBase.AnimationManager.StartAnimation(animation, pp.Insect);
            }
            else
            {
                pp.Insect.Rotation = targetRotation;
            }
        }

        /// <summary>
        /// Unknown pieces are ignored; known ones lose both visuals and the movement-finished
        /// subscription.
        /// </summary>
        public void RemovePiece(IHiveGamePiece GamePiece)
        {
            if (_pieceMap.ContainsKey(GamePiece))
            {
                PieceParts pp = _pieceMap[GamePiece];
                _pieceMap.Remove(GamePiece);
                RemoveVisual(pp.Tile);
                RemoveVisual(pp.Insect);
                pp.MovementFinished -= pp_MovementFinished;
            }
        }

        /// <summary>
        /// The sphere is recomputed whenever a piece's step animation finishes.
        /// </summary>
        void pp_MovementFinished(object sender, EventArgs e)
        {
            UpdateBoundingSphere();
        }
        #endregion
        #endregion

        ////////Helper Methods////////
        #region Helper Methods


        /// <summary>
        /// Creates the visuals for the pieces already on the board.
        /// </summary>
        private void CreateSpaceVisuals()
        {
            //---
            foreach (var piece in GameData.Board.Pieces)
            {
                AddPiece(piece);
            }
        }

        /// <summary>
        /// convert a board coord on the board's hex grid into a position onscreen
        /// </summary>
        internal static Vector3 BoardCoordToPosition(BoardCoord2D Coord)
        {
            // Odd rows shift by 1.5 edge lengths; in C# a negative odd Y gives −1 % 2 = −1, which
            // is not 0, so negative odd rows shift too.
            float xOffset = (Coord.Y % 2 == 0 ? 0.0f : tileEdgeLength * 1.5f);
            // With edge length 1, coord (2, 3) gives x = 2 × 3 + 1.5 = 7.5 and z = 3 × 1.732 / 2 ≈
            // 2.598.
            float x = Coord.X * tileEdgeLength * 3.0f + xOffset;
            float z = Coord.Y * tileHeight / 2.0f;
            return new Vector3(x, 0.0f, z);
        }
        internal static Vector3 BoardCoordFToPosition(IBoardCoordF Coord)
        {
            // The cast requires a BoardCoord2DF; any other IBoardCoordF throws
            // InvalidCastException.
            BoardCoord2DF coordF = (BoardCoord2DF)Coord;
            // No odd-row shift is applied here, so the fractional coords already include it; e.g.
            // (1.5, 2) with edge 1 gives x = 4.5, z ≈ 1.732.
            float x = coordF.X * (tileEdgeLength * 3.0f);
            float z = coordF.Y * (tileHeight / 2.0f);
            return new Vector3(x, 0.0f, z);
        }

        internal static string ArmyToDefaultShaderTechnique(HivePlayerArmyType Army)
        {
            return "CellShade";
        }

        /// <summary>
        /// Black and White map to their colours; any other value fails the assertion.
        /// </summary>
        internal static Vector3 ArmyToColor(HivePlayerArmyType Army)
        {
            Vector3 color = Vector3.Zero;
            if (Army == HivePlayerArmyType.Black)
            {
                color = HiveBoardView.COLOR_BLACK;
            }
            else if (Army == HivePlayerArmyType.White)
            {
                color = HiveBoardView.COLOR_WHITE;
            }
            else
            {
                Assert.Fail("Tried to get model for an invalid army: " + Army);
            }
            return color;
        }

        internal static Model GamePieceToModel(IHiveGamePiece GamePiece)
        {
            // A null piece or an unknown piece type gives a null model.
            Model model = null;
            if (GamePiece != null)
            {
                switch (GamePiece.PieceType)
                {
                    case HiveGamePieceType.Ant:
                        model = MotiveUtil.LoadContent<Model>("Models\\Ant\\ant");
                        break;
                    case HiveGamePieceType.Beetle:
                        model = MotiveUtil.LoadContent<Model>("Models\\Beetle\\beetle");
                        break;
                    case HiveGamePieceType.Grasshopper:
                        model = MotiveUtil.LoadContent<Model>("Models\\Grasshopper\\grasshopper");
                        break;
                    case HiveGamePieceType.Queen:
                        model = MotiveUtil.LoadContent<Model>("Models\\Queen\\queen");
                        break;
                    case HiveGamePieceType.Spider:
                        model = MotiveUtil.LoadContent<Model>("Models\\Spider\\spider");
                        break;
                    case HiveGamePieceType.Pillbug:
                        model = MotiveUtil.LoadContent<Model>("Models\\Pillbug\\pillbug");
                        break;
                    default:
                        model = null;
                        break;
                }
            }
            return model;
        }

        #endregion Helper Methods

        #endregion

        #region IHasBoundingSphere Members

        /// <summary>
        /// Bounds all pieces, with no filter.
        /// </summary>
        private void UpdateBoundingSphere()
        {
            UpdateBoundingSphere(null);
        }

        /// <summary>
        /// A null ShowOnly includes every piece; otherwise only listed pieces count.
        /// </summary>
        private void UpdateBoundingSphere(List<IHiveGamePiece> ShowOnly)
        {
            _boundingSphere = new BoundingSphere(Vector3.Zero, 0.0f);
            // first records whether any sphere has been taken yet; the first enabled visual
            // replaces the starting zero sphere, so an empty board does not drag in the origin.
            bool first = false;
            foreach (var pair in _pieceMap)
            {
                if (ShowOnly == null || ShowOnly.Contains(pair.Key))
                {//Show piece
                    // Only enabled tiles and insects count, so insects hidden under a stack are
                    // left out.
                    if (pair.Value.Tile.Enabled)
                    {
                        if (first)
                        {
                            _boundingSphere = BoundingSphere.CreateMerged(_boundingSphere, pair.Value.Tile.BoundingSphere);
                        }
                        else
                        {
                            _boundingSphere = pair.Value.Tile.BoundingSphere;
                            first = true;
                        }
                    }
                    if (pair.Value.Insect.Enabled)
                    {
                        if (first)
                        {
                            _boundingSphere = BoundingSphere.CreateMerged(_boundingSphere, pair.Value.Insect.BoundingSphere);
                        }
                        else
                        {
                            _boundingSphere = pair.Value.Insect.BoundingSphere;
                            first = true;
                        }
                    }
                }//End of show piece
            }
            // Disabled pooled highlights are skipped, as are all pieces' disabled parts.
            foreach (var visual in _possibleMovesVisuals)
            {
                if (visual.Enabled)
                {
                    if (first)
                    {
                        _boundingSphere = BoundingSphere.CreateMerged(_boundingSphere, visual.BoundingSphere);
                    }
                    else
                    {
                        _boundingSphere = visual.BoundingSphere;
                        first = true;
                    }
                }
            }
            if (cursorVisual != null && cursorVisual.Enabled)
            {
                // The cursor widens the sphere without moving its centre: the radius grows by how
                // far the merge shifted the centre, e.g. centre 0, radius 5 merged to centre
                // (1,0,0), radius 6 becomes centre 0, radius 7.
                Vector3 before = _boundingSphere.Center;
                _boundingSphere = BoundingSphere.CreateMerged(_boundingSphere, cursorVisual.BoundingSphere);
                _boundingSphere.Radius += Math.Abs((_boundingSphere.Center - before).Length());
                _boundingSphere.Center = before;
            }
            // The change event is raised on every recompute, whether or not the sphere changed.
            if (BoundingSphereChanged != null)
            {
                BoundingSphereChanged(this, EventArgs.Empty);
            }
        }


        public event EventHandler<EventArgs> BoundingSphereChanged;
        /// <summary>
        /// Holds the value from the last UpdateBoundingSphere call.
        /// </summary>
        public BoundingSphere BoundingSphere
        {
            get { return _boundingSphere; }
        }
        #endregion

        #region Constants
        private const float CURSOR_VISUAL_OPACITY = 1.0f;
        /// <summary>
        /// The ghost tile and ghost insect opacities are restored after a stack hover ends.
        /// </summary>
        private const float GHOST_TILE_OPACITY = 0.51f;
        private const float GHOST_INSECT_OPACITY = 0.49f;
        private static readonly Vector3 COLOR_BLACK = new Vector3(0.208f, 0.208f, 0.208f);
        private static readonly Vector3 COLOR_WHITE = new Vector3(1.0f, 1.0f, 1.0f);
        private static readonly Vector3 COLOR_HIGHLIGHT = new Vector3(1.0f, 0.655f, 0.082f);
        private static readonly Vector3 COLOR_HIGHLIGHT_PILLBUG = new Vector3(0.365f, 0.761f, 0.647f);
        #endregion Constants
        #region Members
        /// <summary>
        /// Set from the tile mesh radius in the constructor; static, so every instance and the
        /// static position helpers share it.
        /// </summary>
        private static float tileEdgeLength = 0.0f;
        /// <summary>
        /// Height of one stack level in world units, used for highlights, the cursor and stacking
        /// arcs.
        /// </summary>
        public static float levelMult = 0.36f;
        private static float tileHeight = 0.0f;
        /// <summary>
        /// One PieceParts per piece with visuals; handlers check it before touching a piece's
        /// visuals.
        /// </summary>
        private Dictionary<IHiveGamePiece, PieceParts> _pieceMap = new Dictionary<IHiveGamePiece, PieceParts>();
        /// <summary>
        /// Pool of highlight visuals, reused across possible-move events and emptied only by a
        /// state reset.
        /// </summary>
        private List<ModelVisual> _possibleMovesVisuals = new List<ModelVisual>();
        private TimeSpan HOVER_ANIMATION_DURATION = TimeSpan.FromSeconds(0.25d);
        private BoundingSphere _boundingSphere = new BoundingSphere(Vector3.Zero, 0.0f);

        private ModelVisual cursorVisual;
        private ModelVisual ghostTileVisual;
        private ModelVisual ghostInsectVisual;
        /// <summary>
        /// Shown at a move's starting space during jump and stacking animations, then faded out on
        /// completion.
        /// </summary>
        private ModelVisual helperTile;

        /// <summary>
        /// Set by each piece-moved event and cleared once run on completion.
        /// </summary>
        private PlyFinishedCallback plyCallback;
        #endregion Members
    }
}//end of namespace AlreVan.BoardGames.Hive.Views
