/*
 * Draws one player's side panel in a Hive match: a frame, a column of unplaced pieces grouped by
 * bug type, a gamer picture, a vertical button legend and, for a local computer player, a progress
 * bar. The constructor builds the frame and legend, fills the column from
 * PlayerData.TilesForPlacement and subscribes to the player's events. From then on, changes arrive
 * as PieceAdded, PieceRemoved, SelectedStackChanged, TurnModeChanged and ArmyChanged calls. Frame,
 * tile, slot and picture sprites are kept in the shared _sprites list, and tile and slot changes
 * are reported through SpritesChanged. Resize recomputes the scale, offset and width ratio that
 * PositionFrame and PositionTiles turn into screen coordinates, and Dispose detaches the handlers
 * and reports everything as removed.
 */
using System;
using System.Collections.Generic;
using AlreVan.GameCommon;
using AlreVan.GameCommon.Animations;
using AlreVan.GameCommon.Screens;
using AlreVan.BoardGames.Hive.GamePieces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AlreVan.BoardGames.Hive.Views
{
    internal class PlayerRepresentation : IDisposable
    {     
        /// <summary>
        /// Pixel height of the AI progress bar. SetUpNameAndPicture also reserves this much space
        /// under a left-side picture, so the bar fits between the picture and the bottom padding.
        /// </summary>
        private const int PROGRESS_BAR_HEIGHT = 17;

        /// <summary>
        /// Raised with sets of added and removed sprites whenever tiles or empty slots come or go,
        /// and for the whole panel in Dispose; listeners keep their draw lists in sync from it.
        /// </summary>
        public event EventHandler<SpritesChangedEventArgs> SpritesChanged;
        /// <summary>
        /// Raised only from Dispose, which lists the legend and the progress bar as removed.
        /// </summary>
        public event EventHandler<ScreenLayersChangedEventArgs> ScreenLayersChanged;

        /// <summary>
        /// Toggled by IsDeterminingMoveChanged. It is not placed in _sprites, so the Sprites
        /// property does not expose it.
        /// </summary>
        private Sprite _thinkingSprite;
        /// <summary>
        /// Panel background. Its 253 by 720 texture bounds are the reference size for all scaling
        /// in Resize and for legend and picture placement.
        /// </summary>
        private Sprite _frame;
        private Sprite _gamerPictureSprite;

        public HivePlayerData PlayerData
        {
            get;
            private set;
        }

        public HiveGameData GameData
        {
            get;
            private set;
        }

        public PlayerPosition PlayerPosition
        {
            get;
            private set;
        }

        public IEnumerable<Sprite> Sprites
        {
            get { return _sprites; }
        }

        /// <summary>
        /// Read at call time by ProgressBarLayer and the legend logic. The progress bar itself is
        /// created only in the constructor, so switching these flags later neither creates nor
        /// drops it.
        /// </summary>
        public bool IsLocal;
        public bool IsHuman;

        public bool IsLocalHuman
        {
            get
            {
                return IsLocal && IsHuman;
            }
        }

        /// <summary>
        /// Set through GameOverStateChanged. When true, the next TurnModeChanged hides the legend
        /// and the progress bar whatever the new mode is.
        /// </summary>
        private bool _gameIsOver;

        /// <summary>
        /// Set by the owner. When true, transitions between in-turn modes add the "Show covered
        /// tiles" legend entry.
        /// </summary>
        public bool BoardHasMultipleLevels;

        private LegendScreenLayer_Vertical _buttonLegend;

        public LegendScreenLayer_Vertical ButtonLegend
        {
            get { return _buttonLegend; }
        }

        private ProgressBarScreenLayer _aiProgressBar;

        /// <summary>
        /// Returns the bar only while the player is both local and not human. Any other combination
        /// yields null, even if a bar was created.
        /// </summary>
        public ProgressBarScreenLayer ProgressBarLayer
        {
            get
            {
                if (IsLocal && !IsHuman)
                {
                    return _aiProgressBar;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Pixels of empty space above the scaled frame, which centres the frame vertically. It is
        /// computed in Resize and stays zero until then.
        /// </summary>
        private float _verticalOffset;

        /// <summary>
        /// Keyed by the integer value of a piece type. Each list holds one Tile per unplaced piece,
        /// and its last entry is the top tile that gets highlighted and removed first. Lists stay
        /// in the map when they become empty, so AddTile reuses them.
        /// </summary>
        private Dictionary<int, BList<Tile>> _spriteTileMap = new Dictionary<int, BList<Tile>>();
        /// <summary>
        /// Holds the empty-slot sprite of each piece type so it can be removed. RemoveEmptySpace
        /// deletes entries here, while _emptyTileSprites keeps its entry and PositionTiles still
        /// positions that sprite.
        /// </summary>
        private Dictionary<int, Sprite> _spriteEmptySpaceMap = new Dictionary<int, Sprite>();
        /// <summary>
        /// Backing list for Sprites: the frame, the gamer picture, each empty slot and both sprites
        /// of every tile.
        /// </summary>
        private List<Sprite> _sprites = new List<Sprite>();
        private Dictionary<int, Sprite> _emptyTileSprites = new Dictionary<int, Sprite>();

        /// <summary>
        /// Defaults used until the first Resize call.
        /// </summary>
        private int _screenWidth = 1280;
        private int _screenHeight = 720;

        /// <summary>
        /// _scale is the frame scale from Resize. _scaleY is the scaled frame height as a fraction
        /// of the screen height, used to map relative y values into the frame.
        /// </summary>
        private float _scale = 1;
        private float _scaleY = 1;

        /// <summary>
        /// Number of piece types shown, from 5 to 8, set in the constructor from the expansion
        /// settings.
        /// </summary>
        private int _numBugs = 5;
        private float _tileSpacing = 0.18f;
        private float _spaceScaleToFit = 1.0f;

        /// <summary>
        /// Scaled frame width as a fraction of the screen width. The default equals 253 / 1280,
        /// which is what Resize yields at 1280 wide when the scale is 1.
        /// </summary>
        private float _xPercentage = 0.19765624f;

        private static readonly Color SelectedStackColor = Color.White;
        /// <summary>
        /// Grey tint for tiles outside the selected stack; every new Tile also starts with this
        /// colour.
        /// </summary>
        private static readonly Color UnselectedStackColor = Color.FromNonPremultiplied(170, 170, 170, 255);

        public PlayerRepresentation(HiveGameData GameData, HivePlayerData PlayerData, PlayerPosition PlayerPosition,
            bool IsLocal, bool IsHuman)
        {
            // Five base piece types plus one for each enabled expansion piece, so _numBugs ranges
            // from 5 to 8 and decides how many rows the column is divided into.
            this.GameData = GameData;
            _numBugs = 5;
            if (this.GameData.GameSettings.PillbugEnabled)
            {
                _numBugs += 1;
            }
            if (this.GameData.GameSettings.MosquitoEnabled)
            {
                _numBugs += 1;
            }
            if (this.GameData.GameSettings.LadybugEnabled)
            {
                _numBugs += 1;
            }
            // Shrinks tiles so that all rows of 228-pixel sprites fit into 648 pixels: with five
            // types 648 / 1140 ≈ 0.568, with eight 648 / 1824 ≈ 0.355. The row pitch divides 0.9
            // of the frame height evenly, giving 0.18 for five types and 0.1125 for eight.
            _spaceScaleToFit = 648f / (_numBugs * Tile.SPRITE_HEIGHT);
            _tileSpacing = 0.9f / _numBugs;
            this.PlayerPosition = PlayerPosition;
            this.PlayerData = PlayerData;
            this.IsLocal = IsLocal;
            this.IsHuman = IsHuman;
            this._gameIsOver = false;
            this.BoardHasMultipleLevels = false;
            // Set up thinking sprite
            _thinkingSprite = new Sprite();
            _thinkingSprite.Enabled = false;

            // Only a local non-human player gets a progress bar. For everyone else _aiProgressBar
            // stays null, and the later null checks depend on that.
            if (IsLocal && !IsHuman)
            {
                _aiProgressBar = new ProgressBarScreenLayer();
            }

            // Set up the frame
            _frame = new Sprite();
            _frame.Texture = MotiveUtil.LoadContent<Texture2D>("Textures/tilebgleft");
            _frame.TextureBounds = new Rectangle(0, 0, 253, 720);
            // Runs before any Resize, so it uses scale 1 and offset 0: the left frame lands at (0,
            // 0) and the right one at x = 1280 - 253 = 1027.
            PositionFrame();
            _frame.Color = Color.FromNonPremultiplied(255, 255, 255, 255);
            _sprites.Add(_frame);

            // Legend Screen Layer
            _buttonLegend = new LegendScreenLayer_Vertical(null);
            _buttonLegend.LegendFont = MotiveUtil.LoadContent<SpriteFont>("Fonts/GillSansBold20");
            _buttonLegend.VerticalPaddingBetweenEntries = 5;
            _buttonLegend.FontColor = Color.Black;
            _buttonLegend.DropShadowColor = Color.White;

            // The legend corner is computed once here from the frame's current position, and
            // Resize does not move it. Left: the top-left corner sits 10 pixels right of the frame
            // and no higher than the title-safe top. Right: the bottom-right corner sits 10 pixels
            // left of the frame and no lower than the title-safe bottom.
            if (PlayerPosition == PlayerPosition.Left)
            {
                _buttonLegend.CornerIsAt = Direction.TopLeft;
                Rectangle titleSafeArea = MotiveUtil.GetTitleSafeArea_WithWindowsScaling();
                int yToAlignWith = (int)_frame.Position.Y;
                yToAlignWith = Math.Max(yToAlignWith, titleSafeArea.Y);
                _buttonLegend.CornerLocation = new Vector2(_frame.Position.X + _frame.TextureBounds.Width + 10, yToAlignWith);
            }
            else
            {
                _buttonLegend.CornerIsAt = Direction.BottomRight;
                Rectangle titleSafeArea = MotiveUtil.GetTitleSafeArea_WithWindowsScaling();
                int yToAlignWith = (int)(_frame.Position.Y + _frame.TextureBounds.Height);
                yToAlignWith = Math.Min(yToAlignWith, titleSafeArea.Y + titleSafeArea.Height);
                _buttonLegend.CornerLocation = new Vector2(_frame.Position.X - 10, yToAlignWith);
            }

            if (this.SpritesChanged != null)
            {
                this.SpritesChanged(this, new SpritesChangedEventArgs(new Sprite[]
                    {
                        _thinkingSprite,
                        _frame
                    }, null));
            }			

            // Tiles and slots must exist before the event handlers are attached, since
            // SelectedStackChanged looks them up in _spriteTileMap.
            SetUpTiles();
            SetUpNameAndPicture();

            // Dispose detaches all seven of these subscriptions. Each handler updates only this
            // panel.
            PlayerData.SelectedStackChanged += PlayerData_SelectedStackChanged;
            PlayerData.PieceRemoved += PlayerData_PieceRemoved;
            PlayerData.PieceAdded += PlayerData_PieceAdded;
            PlayerData.TurnModeChanged += PlayerData_TurnModeChanged;
            PlayerData.IsDeterminingMoveChanged += PlayerData_IsDeterminingMoveChanged;
            PlayerData.ArmyChanged += PlayerData_OnArmyChanged;
            PlayerData.PercentChanged += PlayerData_PercentChanged;

            // Passing the hovered stack as both old and new first dims it and then highlights it.
            // Because the new-stack step runs second, the hovered stack's top tile ends up white.
            if (PlayerData.IsMyTurn)
            {
                PlayerData_SelectedStackChanged(this, new SelectedStackEventArgs(this.PlayerData.CurrentlyHoveredStack, 
                    this.PlayerData.CurrentlyHoveredStack));
            }
        }

        /// <summary>
        /// Rebuilds the whole column. Every tile and slot is removed, then SetUpTiles recreates
        /// them from PlayerData.TilesForPlacement with textures for the new army.
        /// </summary>
        public void PlayerData_OnArmyChanged(object sender, ArmyChangedEventArgs<HivePlayerArmyType> e)
        {
            ClearAllTiles();
            SetUpTiles();
        }

        /// <summary>
        /// Ignored for players without a progress bar.
        /// </summary>
        public void PlayerData_PercentChanged(object sender, PercentChangedEventArgs e)
        {
            if (_aiProgressBar != null)
            {
                _aiProgressBar.Percent = e.NewPercent;
            }
        }

        /// <summary>
        /// Removes tiles one at a time through RemoveTile, so each removal raises SpritesChanged.
        /// RemoveTile only shrinks the list inside an entry, not the dictionary, so iterating
        /// _spriteTileMap here is allowed.
        /// </summary>
        private void ClearAllTiles()
        {
            foreach (KeyValuePair<int, BList<Tile>> kvp in _spriteTileMap)
            {
                BList<Tile> _tiles = kvp.Value;
                int numTiles = _tiles.Count;
                HiveGamePieceType pieceType = (HiveGamePieceType)kvp.Key;
                for (int i = 0; i < numTiles; i++)
                {
                    RemoveTile(pieceType);
                }
            }

            // RemoveEmptySpace deletes from _spriteEmptySpaceMap, so its keys are copied first.
            // Enumerating the dictionary while removing from it would throw.
            BList<int> keys = BList<int>.Create(_spriteEmptySpaceMap.Keys);
            foreach (int k in keys)
            {
                HiveGamePieceType pieceType = (HiveGamePieceType)k;
                RemoveEmptySpace(pieceType);
            }
            keys.Dispose();
        }

        /// <summary>
        /// For each piece type in TilesForPlacement, adds the slot first and then one tile per
        /// piece. Calling it while slots still exist for those types throws in AddEmptySpace, so
        /// callers clear first, as PlayerData_OnArmyChanged does.
        /// </summary>
        public void SetUpTiles()
        {
            foreach (KeyValuePair<int, BSet<IHiveGamePiece>> kvp in PlayerData.TilesForPlacement)
            {
                AddEmptySpace((HiveGamePieceType)kvp.Key);
                for (int i = 0; i < kvp.Value.Count; i++)
                {
                    IHiveGamePiece tile = kvp.Value[i];
                    AddTile(tile.PieceType);
                }
            }
        }

        /// <summary>
        /// Takes any earlier picture sprite out of _sprites before building a new one. When
        /// GamerPicture is null, no new sprite is made.
        /// </summary>
        public void SetUpNameAndPicture()
        {
            if (_sprites.Contains(_gamerPictureSprite))
            {
                _sprites.Remove(_gamerPictureSprite);
            }

            int heightOfProgressBarIfPresent = 0;

            if (IsLocal && !IsHuman)
            {
                heightOfProgressBarIfPresent = PROGRESS_BAR_HEIGHT;
            }

            if (PlayerData.GamerPicture != null)
            {
                _gamerPictureSprite = new Sprite();
                _gamerPictureSprite.Enabled = true;
                _gamerPictureSprite.Texture = PlayerData.GamerPicture;
                int xOffset;
                int yOffset;
                int buffer =25;
                // Right: the picture sits 25 pixels left of the frame, with its top at 15 + 25 =
                // 40. Left: it sits 25 pixels right of the frame, with its bottom above 15 pixels
                // of padding, the progress bar height when a bar is present, and the 25-pixel
                // buffer. A 64-pixel picture for a local AI therefore gets y = 720 - 64 - 15 - 17
                // - 25 = 599.
                switch (PlayerPosition)
                {
                    case PlayerPosition.Right:
                        xOffset = (int)(_frame.Position.X - PlayerData.GamerPicture.Width);
                        xOffset -= buffer;
                        yOffset = 15;
                        yOffset += buffer;
                        _gamerPictureSprite.Position = new Vector2(xOffset, yOffset);
                        break;

                    default:
                    case PlayerPosition.Left:
                        xOffset = (int)(_frame.Position.X + _frame.Texture.Width);
                        xOffset += buffer;
                        int yBottomPadding = 15;
                        yOffset = _frame.TextureBounds.Height - PlayerData.GamerPicture.Height - yBottomPadding -
                            heightOfProgressBarIfPresent;
                        yOffset -= buffer;
                        _gamerPictureSprite.Position = new Vector2(xOffset, yOffset);
                        break;
                }
                _sprites.Add(_gamerPictureSprite);
            }

            // The bar sits directly under the picture with the same width. In the left example
            // above it spans y 663 to 680, leaving the 40 pixels of padding and buffer below.
            // Without a picture sprite its boundaries are not set.
            if (IsLocal && !IsHuman && _gamerPictureSprite != null)
            {
                float y = _gamerPictureSprite.Position.Y + _gamerPictureSprite.Texture.Height;
                _aiProgressBar.Boundaries = new Rectangle((int)Math.Floor(_gamerPictureSprite.Position.X), (int)y, 
                    _gamerPictureSprite.Texture.Width, PROGRESS_BAR_HEIGHT);
            }
        }

        /// <summary>
        /// Tints the frame white over half a second for an inactive turn and gold otherwise, then
        /// rebuilds the legend. Placement modes and plain Active re-highlight the hovered stack.
        /// </summary>
        public void PlayerData_TurnModeChanged(object sender, TurnModeChangedEventArgs e)
        {
            if (e.NewTurnMode == TurnMode.Inactive)
            {
                ColorFromToByAnimation frameColorAnimation = Factory<ColorFromToByAnimation>.Create();
                frameColorAnimation.TargetProperty = "Color";
                frameColorAnimation.To = Color.FromNonPremultiplied(255, 255, 255, 255);
                frameColorAnimation.Duration = TimeSpan.FromSeconds(0.5);
                GameBase.AnimationManager.StartAnimation(frameColorAnimation, _frame);
            } 
            else if (e.NewTurnMode == HiveTurnMode.ChoosingPieceToPlace || 
                e.NewTurnMode == HiveTurnMode.PlacingPiece || 
                e.NewTurnMode == TurnMode.Active)
            {
                ColorFromToByAnimation frameColorAnimation = Factory<ColorFromToByAnimation>.Create();
                frameColorAnimation.TargetProperty = "Color";
                frameColorAnimation.To = Color.FromNonPremultiplied(255, 215, 0, 255);
                frameColorAnimation.Duration = TimeSpan.FromSeconds(0.5);
                GameBase.AnimationManager.StartAnimation(frameColorAnimation, _frame);
                PlayerData_SelectedStackChanged(this, new SelectedStackEventArgs(PlayerData.CurrentlyHoveredStack, PlayerData.CurrentlyHoveredStack));
            }
            else
            {
                ColorFromToByAnimation frameColorAnimation = Factory<ColorFromToByAnimation>.Create();
                frameColorAnimation.TargetProperty = "Color";
                frameColorAnimation.To = Color.FromNonPremultiplied(255, 215, 0, 255);
                frameColorAnimation.Duration = TimeSpan.FromSeconds(0.5);
                GameBase.AnimationManager.StartAnimation(frameColorAnimation, _frame);
                // Other modes, such as ChoosingPieceToMove and MovingPiece, pass
                // HiveGamePieceType.HiveGamePiece as the new stack. The hovered stack is dimmed,
                // and a highlight happens only if a stack is stored under that value.
                PlayerData_SelectedStackChanged(this, new SelectedStackEventArgs(PlayerData.CurrentlyHoveredStack, 
                    HiveGamePieceType.HiveGamePiece));
            }

            if (e.NewTurnMode == TurnMode.Inactive || _gameIsOver)
            {
                // The legend is hidden, not cleared, so its previous entries remain until the next
                // active mode rebuilds it.
                _buttonLegend.IsVisible = false;
                if (_aiProgressBar != null)
                {
                    _aiProgressBar.IsVisible = false;
                }
            }
            else
            {
                // Entries are rebuilt from scratch on every active mode change. Only a local human
                // gets button prompts, so remote and AI players see at most the X entry.
                _buttonLegend.ClearEntries();
                Buttons scrollTileButton;
                // Without a logical gamer index the left stick is shown. Otherwise the prompt
                // follows whichever thumbstick that player's gamepad uses for movement.
                LogicalGamerIndex? logicalGamerIndex = PlayerData.LogicalGamerIndex;
                if (!logicalGamerIndex.HasValue)
                {
                    scrollTileButton = Buttons.LeftStick;
                }
                else
                {
                    GamePadHelper gamePadHelper = InputHelper.GamePads[LogicalGamer.GetPlayerIndex(PlayerData.LogicalGamerIndex.Value)];
                    scrollTileButton = (gamePadHelper.GetMovementThumbstick() == Thumbstick.Left) ? Buttons.LeftStick : 
                        Buttons.RightStick;
                }

                if (IsLocalHuman)
                {
                    if (e.NewTurnMode == HiveTurnMode.ChoosingPieceToPlace)
                    {
                        // When the queen must be placed next, only the select prompt is offered,
                        // with no scroll or switch-to-move entries.
                        if (PlayerData.NextPlacementMustBeQueen())
                        {
                            _buttonLegend.AddLegendEntry(Buttons.A, "Select queen tile");
                        }
                        else
                        {
                            _buttonLegend.AddLegendEntry(scrollTileButton, "Change tile selection");
                            _buttonLegend.AddLegendEntry(Buttons.A, "Select tile");
                            // Switching to moving existing tiles is offered only once the queen is
                            // on the board.
                            if (PlayerData.QueenHasBeenPlaced == true)
                            {
                                _buttonLegend.AddLegendEntry(Buttons.B, "Move an existing tile");
                            }
                        }
                    }
                    else if (e.NewTurnMode == HiveTurnMode.PlacingPiece)
                    {
                        _buttonLegend.AddLegendEntry(scrollTileButton, "Move wand");
                        _buttonLegend.AddLegendEntry(Buttons.A, "Place tile");
                        _buttonLegend.AddLegendEntry(Buttons.B, "Back to choosing a tile");
                    }
                    else if (e.NewTurnMode == HiveTurnMode.ChoosingPieceToMove)
                    {
                        _buttonLegend.AddLegendEntry(scrollTileButton, "Move wand");
                        _buttonLegend.AddLegendEntry(Buttons.A, "Select tile");
                        // Switching back to placement is offered only while pieces remain to
                        // place.
                        if (!PlayerData.OutOfTiles)
                        {
                            _buttonLegend.AddLegendEntry(Buttons.B, "Place a new tile");
                        }
                    }
                    else if (e.NewTurnMode == HiveTurnMode.MovingPiece)
                    {
                        _buttonLegend.AddLegendEntry(scrollTileButton, "Move wand");
                        _buttonLegend.AddLegendEntry(Buttons.A, "Place tile");
                        _buttonLegend.AddLegendEntry(Buttons.B, "Back to choosing a tile");
                    }
                }

                // Only transitions from one in-turn mode to another add the X entry. Entering the
                // turn from Inactive or Active does not, even on a multi-level board.
                if (e.OldTurnMode != TurnMode.Inactive &&
                    e.OldTurnMode != TurnMode.Active &&
                    BoardHasMultipleLevels)
                {
                    ShowTheX();
                }

                _buttonLegend.IsVisible = true;
                if (_aiProgressBar != null)
                {
                    _aiProgressBar.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Uses AddLegendEntryIfNew, so repeated calls, whether from here or from outside, leave a
        /// single X entry.
        /// </summary>
        public void ShowTheX()
        {
            _buttonLegend.AddLegendEntryIfNew(Buttons.X, "Show covered tiles");
        }

        public void PlayerData_IsDeterminingMoveChanged(object sender, IsDeterminingMovedChangedEventArgs e)
        {
            _thinkingSprite.Enabled = e.IsDeterminingMove;
        }

        /// <summary>
        /// Each PieceAdded or PieceRemoved event adds or removes exactly one tile.
        /// </summary>
        public void PlayerData_PieceAdded(object sender, PieceEventArgs e)
        {
            AddTile(e.PieceType);
        }

        public void PlayerData_PieceRemoved(object sender, PieceEventArgs e)
        {
            RemoveTile(e.PieceType);
        }

        /// <summary>
        /// Only the last tile of each stack changes. The old one turns grey and shrinks to 0.9 of
        /// the fitted scale, and the new one turns white and grows to 1.1, each over a quarter
        /// second. With five piece types at scale 1 that is about 0.512 versus 0.625. Missing
        /// stacks and empty lists are skipped.
        /// </summary>
        public void PlayerData_SelectedStackChanged(object sender, SelectedStackEventArgs e)
        {
            BList<Tile> tileBuffer = null;
            if (_spriteTileMap.TryGetValue((int)e.OldStack, out tileBuffer))
            {
                if (tileBuffer.Count > 0)
                {
                    Tile tile = tileBuffer.Last();
                    tile.Color = UnselectedStackColor;
                    foreach (Sprite s in tile.Sprites)
                    {
                        Vector2FromToByAnimation vector2Animation = Factory<Vector2FromToByAnimation>.Create();
                        vector2Animation.TargetObject = s;
                        vector2Animation.TargetProperty = "Scale";
                        vector2Animation.Duration = TimeSpan.FromSeconds(0.25);
                        vector2Animation.To = new Vector2(_scale * _spaceScaleToFit * .9f, _scale * _spaceScaleToFit * .9f);
                        GameBase.AnimationManager.StartAnimation(vector2Animation, s);
                    }		
                }
            }

            if (_spriteTileMap.TryGetValue((int)e.NewStack, out tileBuffer))
            {
                if (tileBuffer.Count > 0)
                {
                    Tile tile = tileBuffer.Last();
                    tile.Color = SelectedStackColor;
                    foreach (Sprite s in tile.Sprites)
                    {
                        Vector2FromToByAnimation vector2Animation = Factory<Vector2FromToByAnimation>.Create();
                        vector2Animation.TargetObject = s;
                        vector2Animation.TargetProperty = "Scale";
                        vector2Animation.Duration = TimeSpan.FromSeconds(0.25);
                        vector2Animation.To = new Vector2(_scale * _spaceScaleToFit * 1.1f, _scale * _spaceScaleToFit * 1.1f);
                        GameBase.AnimationManager.StartAnimation(vector2Animation, s);
                    }		
                }
            }
        }

        /// <summary>
        /// Creates the tile for the player's current army, appends it as the new top of its stack,
        /// repositions the whole stack and reports the two new sprites.
        /// </summary>
        private void AddTile(HiveGamePieceType PieceType)
        {
            Tile tile = new Tile(this.PlayerData.PlayerArmyType, PieceType);
            BList<Tile> list = null;
            if (!_spriteTileMap.TryGetValue((int)PieceType, out list))
            {
                list = Factory<BList<Tile>>.Create();
                _spriteTileMap[(int)PieceType] = list;
            }

            list.Add(tile);
            _sprites.AddRange(tile.Sprites);
            // Every tile of the type must be repositioned, because each tile's x depends on how
            // many tiles the stack holds.
            PositionTiles(PieceType);

            if (SpritesChanged != null)
            {
                SpritesChanged(this, new SpritesChangedEventArgs(tile.Sprites, null));
            }
        }

		/// <summary>
		/// Removes the top tile and, instead of calling PositionTiles, slides each remaining tile
		/// one step toward the slot over half a second.
		/// </summary>
		private void RemoveTile(HiveGamePieceType PieceType)
		{
			BList<Tile> tileBuffer = null;
			if (_spriteTileMap.TryGetValue((int)PieceType, out tileBuffer))
            {
				// Expects at least one tile under this type; the list is not checked for emptiness
				// here.
				Tile tile = tileBuffer.Last();

                tileBuffer.Remove(tile);

                foreach (Sprite s in tile.Sprites)
                {
                    _sprites.Remove(s);
                }

				foreach (Tile resetTile in tileBuffer)
				{
                    // One step is 0.1 of the frame width ratio times the screen width, the same x
                    // change PositionTiles gives when the stack shrinks by one. At 1280 wide that
                    // is about 25.3 pixels, rightward on the left panel and leftward on the right.
                    Vector2 offset = Vector2.Zero;
                    switch (PlayerPosition)
                    {
                        case PlayerPosition.Right:
                            offset = new Vector2(_xPercentage * -.1f * _screenWidth, 0);
                            break;
                        default:
                        case PlayerPosition.Left:
                            offset = new Vector2(_xPercentage * .1f * _screenWidth, 0);
                            break;
                    }                

                    foreach (Sprite s in resetTile.Sprites)
                    {
                        Vector2FromToByAnimation vector2Animation = Factory<Vector2FromToByAnimation>.Create();
                        vector2Animation.By = offset;
                        vector2Animation.TargetProperty = "Position";
                        vector2Animation.Duration = TimeSpan.FromSeconds(0.5f);

                        GameBase.AnimationManager.StartAnimation(vector2Animation, s);
                    }
				}

                if (SpritesChanged != null)
                {
                    SpritesChanged(this, new SpritesChangedEventArgs(null, tile.Sprites));
                }
			}
		}

        /// <summary>
        /// Builds a content path under Textures/2dTiles from the lower-cased army type name, a
        /// hyphen and the piece type's enum name.
        /// </summary>
        private Texture2D PieceToTexture(HiveGamePieceType PieceType)
        {
            string texturePath =
                "Textures/2dTiles/" + 
                PlayerData.PlayerArmyType.ArmyTypeName.ToLower() + "-" + PieceType.ToString();

            return MotiveUtil.LoadContent<Texture2D>(texturePath);
        }

        /// <summary>
        /// Adds the slot sprite, taken from cell row 1, column 2 of the tile sheet (source
        /// rectangle 512, 228, 256, 228), with its origin set to the centre.
        /// </summary>
        public void AddEmptySpace(HiveGamePieceType PieceType)
        {
            // Create the sprite
            Sprite s = new Sprite();
            s.Texture = MotiveUtil.LoadContent<Texture2D>("Textures/2dTiles/tilesprites");
            s.TextureBounds = Tile.TextureBounds(1, 2);
            s.Origin = new Vector2(0.5f, 0.5f);
            _sprites.Add(s);

            // Registering in _emptyTileSprites before PositionTiles lets that call place and scale
            // the slot. _spriteEmptySpaceMap uses Add, so adding a second slot for the same type
            // without RemoveEmptySpace throws.
            _emptyTileSprites[(int)PieceType] = s;
            PositionTiles(PieceType);
            _spriteEmptySpaceMap.Add((int)PieceType, s);

            if (SpritesChanged != null)
            {
                SpritesChanged(this, new SpritesChangedEventArgs(new Sprite[] { s }, null));
            }
        }

        /// <summary>
        /// Does nothing if the type has no slot. Otherwise it removes the slot from _sprites and
        /// reports it, but the sprite remains in _emptyTileSprites.
        /// </summary>
        public void RemoveEmptySpace(HiveGamePieceType PieceType)
        {
            Sprite removeThisSprite = null;
            if (_spriteEmptySpaceMap.TryGetValue((int)PieceType, out removeThisSprite))
            {
                _spriteEmptySpaceMap.Remove((int)PieceType);
                _sprites.Remove(removeThisSprite);

                if (SpritesChanged != null)
                {
                    SpritesChanged(this, new SpritesChangedEventArgs(null, new Sprite[] { removeThisSprite }));
                }
            }
        }

        /// <summary>
        /// Returns white when the stack is the selected one and mid grey (127) otherwise.
        /// </summary>
        private Color ColorFromSelectedStack(HiveGamePieceType StackType, HiveGamePieceType SelectedStackType)
        {
            Color retColor = Microsoft.Xna.Framework.Color.FromNonPremultiplied(127, 127, 127, 255);
            if (StackType == SelectedStackType)
            {
                retColor = Color.White;
            }
            return retColor;
        }

        /// <summary>
        /// Only records the flag; it takes effect on the next TurnModeChanged.
        /// </summary>
        public void GameOverStateChanged(bool isGameOver)
        {
            _gameIsOver = isGameOver;
        }

        #region IDisposable Members

        /// <summary>
        /// Detaches the seven handlers attached in the constructor, then reports every sprite in
        /// _sprites and both screen layers as removed. For players that are not local AI, the
        /// progress bar entry in the array is null.
        /// </summary>
        public void Dispose()
        {
            this.PlayerData.SelectedStackChanged -= PlayerData_SelectedStackChanged;
            this.PlayerData.PieceAdded -= PlayerData_PieceAdded;
            this.PlayerData.PieceRemoved -= PlayerData_PieceRemoved;
            this.PlayerData.TurnModeChanged -= PlayerData_TurnModeChanged;
            this.PlayerData.IsDeterminingMoveChanged -= PlayerData_IsDeterminingMoveChanged;
            this.PlayerData.ArmyChanged -= PlayerData_OnArmyChanged;
            this.PlayerData.PercentChanged -= PlayerData_PercentChanged;

            if (SpritesChanged != null)
            {
                SpritesChanged(this, new SpritesChangedEventArgs(null, _sprites));
            }

            if (ScreenLayersChanged != null)
            {
                ScreenLayersChanged(this, new ScreenLayersChangedEventArgs(null, new ScreenLayer[]
                    {
                        _buttonLegend,
                        _aiProgressBar
                    }));
            }
        }

        #endregion

        /// <summary>
        /// Sizes the frame to fit the space left at each side of a centred square as tall as the
        /// screen. At 1280 by 720: side space 280, scaleX 280 / 253 ≈ 1.107 and scaleY 720 / 720 =
        /// 1, so the scale is 1, the vertical offset 0 and the width ratio 253 / 1280 ≈ 0.1977. At
        /// 1024 by 768: side space 128, scale ≈ 0.506 and offset ≈ 201.9.
        /// </summary>
        public void Resize(int ScreenWidth, int ScreenHeight)
        {
            _screenWidth = ScreenWidth;
            _screenHeight = ScreenHeight;

            // Figure out scaling
            int xOverage = (int)((ScreenWidth - ScreenHeight) / 2.0f);
            int xAvailable = ScreenHeight;

            float scaleX = xOverage / (float)(_frame.TextureBounds.Width);
            float scaleY = xAvailable / (float)(_frame.TextureBounds.Height);
            _scale = Math.Min(scaleX, scaleY);

            _verticalOffset = (ScreenHeight - _frame.TextureBounds.Height * _scale) / 2.0f;

            // Calculates our vertical ratio.
            _scaleY = _frame.TextureBounds.Height * _scale / ScreenHeight;
            _xPercentage = _frame.TextureBounds.Width * _scale / _screenWidth;

            // Every piece type is repositioned; PositionTiles skips types with no tiles and no
            // slot. The legend and the gamer picture keep their positions.
            PositionFrame();
            PositionTiles(HiveGamePieceType.Ant);
            PositionTiles(HiveGamePieceType.Beetle);
            PositionTiles(HiveGamePieceType.Grasshopper);
            PositionTiles(HiveGamePieceType.Pillbug);
            PositionTiles(HiveGamePieceType.Queen);
            PositionTiles(HiveGamePieceType.Spider);
            PositionTiles(HiveGamePieceType.Mosquito);
            PositionTiles(HiveGamePieceType.Ladybug);
        }

        /// <summary>
        /// Maps fractions to pixels. x is a fraction of the whole screen width, and y is a fraction
        /// of the frame height shifted down by the vertical offset. Both then get fixed offsets of
        /// -128 and -114 pixels, which do not scale with _scale.
        /// </summary>
        private Vector2 RelativePositionToAbsolute(float x, float y)
        {
            return new Vector2(
                (x * _screenWidth) + -128,
                (y * _scaleY * _screenHeight) + _verticalOffset + -114);
        }

        /// <summary>
        /// Gives each piece type a row. The five base types use rows 0 to 4, and the optional types
        /// take the next rows in the order Pillbug, Mosquito, Ladybug, skipping disabled ones. With
        /// Mosquito and Ladybug but no Pillbug, they get rows 5 and 6. Any other value falls back
        /// to row 0.
        /// </summary>
        private int GetPieceTypeIndex(HiveGamePieceType PieceType)
        {
            int index = 0;
            switch (PieceType)
            {
                case HiveGamePieceType.Ant:
                    index = 0;
                    break;
                case HiveGamePieceType.Beetle:
                    index = 1;
                    break;
                case HiveGamePieceType.Grasshopper:
                    index = 2;
                    break;
                case HiveGamePieceType.Queen:
                    index = 3;
                    break;
                case HiveGamePieceType.Spider:
                    index = 4;
                    break;
                case HiveGamePieceType.Pillbug:
                    index = 5;
                    break;
                case HiveGamePieceType.Mosquito:
                    index = 5 + (GameData.GameSettings.PillbugEnabled ? 1 : 0);
                    break;
                case HiveGamePieceType.Ladybug:
                    index = 5 
                        + (GameData.GameSettings.PillbugEnabled ? 1 : 0) 
                        + (GameData.GameSettings.MosquitoEnabled ? 1 : 0);
                    break;
            }
            return index; 
        }

        /// <summary>
        /// Places the tiles and the slot for one type. The row centre is at y = 0.05 + spacing ×
        /// (row + 0.5), so the rows fill 0.05 to 0.95 of the frame height. The right panel mirrors
        /// x as 1 minus the fraction.
        /// </summary>
        private void PositionTiles(HiveGamePieceType PieceType)
        {
            BList<Tile> tileBuffer = null;
            if (_spriteTileMap.TryGetValue((int)PieceType, out tileBuffer))
            {
                int index = 0;
                foreach (Tile t in tileBuffer)
                {
                    // Calculates where on the screen the palette ought to go.
                    int x = 2 - (tileBuffer.Count - (index + 1));

                    float scalePercentageOfWidthX = (_xPercentage * (.5f + (x * .1f)));
                    float scalePercentageOfHeightY = .05f + _tileSpacing * .5f +
                        GetPieceTypeIndex(PieceType) * _tileSpacing;

                    switch (PlayerPosition)
                    {
                        case PlayerPosition.Right:
                            t.Position = RelativePositionToAbsolute(1.0f - scalePercentageOfWidthX, scalePercentageOfHeightY);
                            break;
                        case PlayerPosition.Left:
                            t.Position = RelativePositionToAbsolute(scalePercentageOfWidthX, scalePercentageOfHeightY);
                            break;
                    }
                    // Resets each tile to the unselected size, so a repositioned stack loses its
                    // enlarged highlight until SelectedStackChanged runs again; colours are left
                    // as they are.
                    t.Scale = new Vector2(_scale * _spaceScaleToFit * .9f, _scale * _spaceScaleToFit * .9f);
                    index += 1;
                }
            }
            {

                // This block runs whether or not the type has tiles, so a slot is placed even for
                // an empty stack.
                Sprite sprite = null;
                if (_emptyTileSprites.TryGetValue((int)PieceType, out sprite))
                {
                    // For the Ant slot on the left at 1280 by 720 with five types: x = 0.1977 ×
                    // 0.7 × 1280 - 128 ≈ 49.1 and y = 0.14 × 720 - 114 ≈ -13.2.
                    float scalePercentageOfWidthX = _xPercentage * (.7f);
                    float scalePercentageOfHeightY = .05f + _tileSpacing * .5f +
                          GetPieceTypeIndex(PieceType) * _tileSpacing;

                   switch (PlayerPosition)
                    {
                        case PlayerPosition.Right:
                            sprite.Position = RelativePositionToAbsolute(1.0f - scalePercentageOfWidthX, scalePercentageOfHeightY);
                            break;
                        case PlayerPosition.Left:
                            sprite.Position = RelativePositionToAbsolute(scalePercentageOfWidthX, scalePercentageOfHeightY);
                            break;
                    }
                    sprite.Scale = new Vector2(_scale * _spaceScaleToFit * .9f, _scale * _spaceScaleToFit * .9f);
                }
            }
        }

        /// <summary>
        /// The right panel is mirrored by a negative x scale and placed at the screen width minus
        /// its scaled width. The left panel sits at x 0. Both use the vertical offset from Resize.
        /// </summary>
        private void PositionFrame()
        {
            switch (PlayerPosition)
            {
                case PlayerPosition.Right:
                    _frame.Scale = new Vector2(-_scale, _scale);
                    _frame.Position = new Vector2(_screenWidth - (_frame.TextureBounds.Width * _scale), _verticalOffset);
                    break;
                case PlayerPosition.Left:
                default:
                    _frame.Scale = new Vector2(_scale, _scale);
                    _frame.Position = new Vector2(0, _verticalOffset);
                    break;
            }    
        }

        /// <summary>
        /// Pairs an army background sprite with a piece symbol sprite from the same tile sheet. The
        /// Color, Position and Scale setters write to both, so they always move and tint together,
        /// while each getter reads only one of them.
        /// </summary>
        private class Tile
        {
            /// <summary>
            /// Size of one cell in the tile sheet. PlayerRepresentation's constructor also uses the
            /// height to fit all rows.
            /// </summary>
            public const int SPRITE_WIDTH = 256;
            public const int SPRITE_HEIGHT = 228;

            public IEnumerable<Sprite> Sprites
            {
                get
                {
                    return _sprites;
                }
            }

            public Color Color
            { 
                get { return _pieceSprite.Color; }
                set 
                { 
                    _pieceSprite.Color = value;
                    _armySprite.Color = value;
                }
            }

            public Vector2 Position
            {
                get { return _armySprite.Position; }
                set 
                { 
                    _armySprite.Position = _pieceSprite.Position = value;
                }
            }

            public Vector2 Scale
            {
                get { return _armySprite.Scale; }
                set
                {
                    _armySprite.Scale = _pieceSprite.Scale = value;
                }
            }

            private Sprite _armySprite;
            private Sprite _pieceSprite;
            private List<Sprite> _sprites = new List<Sprite>();			

			public Tile(HivePlayerArmyType armyType, HiveGamePieceType pieceType)
			{
                _armySprite = new Sprite();
                _armySprite.Texture = MotiveUtil.LoadContent<Texture2D>("Textures/2dTiles/tilesprites");
                _armySprite.TextureBounds = ArmyToTextureBounds(armyType);
                _armySprite.Origin = new Vector2(0.5f, 0.5f);
                _armySprite.Color = UnselectedStackColor;
                _sprites.Add(_armySprite);

                _pieceSprite = new Sprite();
                _pieceSprite.Texture = MotiveUtil.LoadContent<Texture2D>("Textures/2dTiles/tilesprites");
                _pieceSprite.TextureBounds = PieceTypeToTextureBounds(pieceType);
                _pieceSprite.Origin = new Vector2(0.5f, 0.5f);
                _pieceSprite.Color = UnselectedStackColor;
                _sprites.Add(_pieceSprite);
			}

            /// <summary>
            /// Converts a grid cell into a source rectangle; for example, row 1, column 2 gives
            /// (512, 228, 256, 228).
            /// </summary>
            public static Rectangle TextureBounds(int row, int column)
            {
                return new Rectangle(
                    column * SPRITE_WIDTH,
                    row * SPRITE_HEIGHT,
                    SPRITE_WIDTH,
                    SPRITE_HEIGHT);
            }

            /// <summary>
            /// Black armies use column 0 of row 1 and every other army uses column 1; the initial
            /// column value is always overwritten.
            /// </summary>
            private static Rectangle ArmyToTextureBounds(HivePlayerArmyType armyType)
            {
                int row = 1;
                int column = 2;
                if (armyType == HivePlayerArmyType.Black)
                {
                    column = 0;
                }
                else
                {
                    column = 1;
                }

                return TextureBounds(row, column);
            }

            /// <summary>
            /// Piece symbols sit in row 0, in the column equal to the piece type's numeric enum
            /// value.
            /// </summary>
            private static Rectangle PieceTypeToTextureBounds(HiveGamePieceType pieceType)
            {
                return TextureBounds(0, (int)pieceType);
            }
		}
	}
}
