/*
 * Keeps up to two player HUD panels in step with the game data. The constructor subscribes to
 * player, game-over and ply-animation events. The first added player gets a left panel and the
 * second a right panel, and this view copies each panel's sprite and screen-layer changes into its
 * own collections. After each ply animation it checks the board for stacked pieces and passes that
 * flag to both panels. A removed player's panel is disposed and unhooked, which frees that side
 * for the next player added.
 */
using System;
using System.Collections.Generic;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.Hive.Views {
	public class HiveHUDView : View<HiveGameData> {

		private IPlayer<HivePlayerData> _player1;
		private IPlayer<HivePlayerData> _player2;
		private PlayerRepresentation _player1Representation;
		private PlayerRepresentation _player2Representation;

		/// Ctor
		/// <summary>
		public HiveHUDView(HiveGameData GameData)
			: base(GameData) {

			GameData.PlayersChanged += GameData_PlayersChanged;
			GameData.GameOverStateChangedCallback += GameData_GameOverStateChangedCallback;
			GameData.PlyAnimationFinished += GameData_PlyAnimationFinished;
		}

		/// <summary>
		/// Resize the view
		/// </summary>
		public override void Resize() {
			base.Resize();

			// Both panels can still be null here, since a resize can come before any player has
			// been added.
			if (_player1Representation != null) {
				_player1Representation.Resize(GameData.ActiveScreen.Width, GameData.ActiveScreen.Height);
			}

			if (_player2Representation != null) {
				_player2Representation.Resize(GameData.ActiveScreen.Width, GameData.ActiveScreen.Height);
			}
		}

		/// Event Handlers
		/// <summary>
		public void GameData_PlyAnimationFinished(object sender, EventArgs e) {
			// see if the board has multiple level
			bool boardHasMultipleLevels = false;
			// The scan stops at the first space with more than one occupant, meaning a piece sits
			// on top of another. For example, a space holding two pieces gives NumOccupants 2 and
			// sets the flag.
			foreach (KeyValuePair<BoardCoord2D, HiveSpace> kvp in GameData.Board.SpacesDict) {
				HiveSpace space = kvp.Value;
				if (space.NumOccupants > 1) {
					boardHasMultipleLevels = true;
					break;
				}
			}

			if (_player1Representation != null) {
				_player1Representation.BoardHasMultipleLevels = boardHasMultipleLevels;
			}

			if (_player2Representation != null) {
				_player2Representation.BoardHasMultipleLevels = boardHasMultipleLevels;
			}

			// ShowTheX is called only when some space is stacked. When nothing is stacked, only
			// the flag on each panel is updated.
			if (boardHasMultipleLevels) {
				if (_player1Representation != null) {
					_player1Representation.ShowTheX();
				}

				if (_player2Representation != null) {
					_player2Representation.ShowTheX();
				}
			}
		}

		/// <summary>
		/// Manage the list of players
		/// </summary>
		public void GameData_PlayersChanged(object sender, PlayersChangedEventArgs<HivePlayerData> e) {
			// Remove them first
			foreach (IPlayer<HivePlayerData> player in e.RemovedPlayers) {
				// Player 1
				if (player == _player1) {
					// Nulling the field frees this side. Removals are handled before additions, so
					// a player replaced within one event takes over the freed side.
					_player1 = null;
					_player1Representation.Dispose();
					_player1Representation.SpritesChanged -= _playerRepresentation_SpritesChanged;
					_player1Representation.ScreenLayersChanged -= _playerRepresentation_ScreenLayersChanged;
					_player1Representation = null;
				}
				// Player 2
				else if (player == _player2) {
					_player2 = null;
					_player2Representation.Dispose();
					_player2Representation.SpritesChanged -= _playerRepresentation_SpritesChanged;
					_player2Representation.ScreenLayersChanged -= _playerRepresentation_ScreenLayersChanged;
					_player2Representation = null;
				}
			}

			// Add new players
			foreach (IPlayer<HivePlayerData> player in e.AddedPlayers) {
				// Player 1
				if (_player1 == null) {
					// The first free slot is filled, with player one on the left and player two on
					// the right. A player added while both slots are taken gets no panel.
					_player1 = player;
					_player1Representation = new PlayerRepresentation(base.GameData, 
						_player1.Data, PlayerPosition.Left, _player1.IsLocal, _player1.IsHuman);
					_player1Representation.SpritesChanged += _playerRepresentation_SpritesChanged;
					_player1Representation.ScreenLayersChanged += _playerRepresentation_ScreenLayersChanged;
					AddSprites(_player1Representation.Sprites);
					AddScreenLayer(_player1Representation.ButtonLegend);
					// The progress bar layer can be null, so it is added only when present.
					if (_player1Representation.ProgressBarLayer != null) {
						AddScreenLayer(_player1Representation.ProgressBarLayer);
					}

				}
				// Player 2
				else if (_player2 == null) {
					_player2 = player;
					_player2Representation = new PlayerRepresentation(base.GameData,
						_player2.Data, PlayerPosition.Right, _player2.IsLocal, _player2.IsHuman);
					_player2Representation.SpritesChanged += _playerRepresentation_SpritesChanged;
					_player2Representation.ScreenLayersChanged += _playerRepresentation_ScreenLayersChanged;
					AddSprites(_player2Representation.Sprites);
					AddScreenLayer(_player2Representation.ButtonLegend);
					if (_player2Representation.ProgressBarLayer != null) {
						AddScreenLayer(_player2Representation.ProgressBarLayer);
					}
				}

				// Runs once for each added player, including one that got no panel, so new panels
				// are sized to the active screen.
				Resize();
			}
		}

		/// <summary>
		/// Determines what to do when gameover occurs
		/// </summary>
		private void GameData_GameOverStateChangedCallback(object sender, EventArgs e) {
			// Passes the current IsGameOver value to each panel that exists.
			if (_player1Representation != null) {
				_player1Representation.GameOverStateChanged(GameData.IsGameOver);
			}

			if (_player2Representation != null) {
				_player2Representation.GameOverStateChanged(GameData.IsGameOver);
			}
		}

		/// <summary>
		/// Event handler for sprites changed on the player representation
		/// </summary>
		public void _playerRepresentation_SpritesChanged(object sender, SpritesChangedEventArgs e) {
			// Get the affected sprites and add them
			if (e.AddedSprites != null) {
				// Either list can be null. Added sprites are processed before removed ones.
				foreach (Sprite sprite in e.AddedSprites) {
					AddSprite(sprite);
				}
			}

			if (e.RemovedSprites != null) {
				foreach (Sprite sprite in e.RemovedSprites) {
					RemoveSprite(sprite);
				}
			}
		}

		/// <summary>
		/// Event handler for screen layers changed on the player representation
		/// </summary>
		public void _playerRepresentation_ScreenLayersChanged(object sender, ScreenLayersChangedEventArgs e) {
			// Get the affected screen layers and add them
			if (e.AddedLayers != null) {
				// Handled the same way as sprites: either list can be null, and additions come
				// before removals.
				foreach (ScreenLayer layer in e.AddedLayers) {
					AddScreenLayer(layer);
				}
			}

			if (e.RemovedLayers != null) {
				foreach (ScreenLayer layer in e.RemovedLayers) {
					RemoveScreenLayer(layer);
				}
			}
		}
	}
}
