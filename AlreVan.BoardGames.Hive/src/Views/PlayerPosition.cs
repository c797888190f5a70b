/*
 * Names the two sides, Left and Right, where a player can be placed in the views.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.BoardGames.Hive.Plies;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.Hive.Views
{
    enum PlayerPosition { Left, Right }
}
