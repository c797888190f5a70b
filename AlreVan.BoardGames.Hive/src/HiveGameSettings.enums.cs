using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.GameCommon;
using AlreVan.BoardGames.Hive.GamePieces;

namespace AlreVan.BoardGames.Hive
{
	public enum HiveSetting_SessionProperties
	{
		/// <summary>
		/// Each player plays only one color, so in PVP games this sets which player is the first player.
		/// In PVC games this establishes the gameplay color for the non-swappable human.
		/// </summary>
		Colors,
		/// <summary>
		/// Values of this setting are HiveSetting_WhoGoesFirst.
		/// </summary>
		WhoGoesFirst,
		AiDifficulty,
        TournamentRules,
		RandGenSeed,
		/// <summary>
		/// Read by the expert AI to pick its pillbug-aware opening weights.
		/// </summary>
		PillbugEnabled
	}

	public enum HiveSetting_Colors
	{
		/// <summary>
		/// Player one plays white; the player order is set separately by WhoGoesFirst.
		/// </summary>
		P1_IsWhite,
		P1_IsBlack,
		Random
	}

	public enum HiveSetting_WhoGoesFirst
	{
		P1,
		P2,
		Random
	}

	public enum HiveSetting_PlayerNumber
	{
		Player_One,
		Player_Two
	}

	public enum HiveSetting_AiDifficulty
	{
		Easy,
		Medium,
		Hard
	}
}
