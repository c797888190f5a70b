/*
 * The high score screen for won, drawn and lost games; only the score layer it makes differs from
 * the base screen, which supplies the input, legend and rebuild logic.
 */
using System.Collections.Generic;

namespace AlreVan.GameCommon.Screens
{
    /// <summary>
    /// The high score screen for games that are won, drawn or lost: it lists ZeroSumScores.
    /// </summary>
    public class ZeroSumHighScoreScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>
        : HighScoreScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
        where TBackgroundLayer : IBackgroundLayer
    {
        /// <summary>
        /// Adds nothing to the base constructor, which calls the overridden CreateScoreLayer below.
        /// </summary>
        public ZeroSumHighScoreScreen(Game<TGameData, TGameSettings, TPlayerData> game, IReadOnlyList<string> validGameTypes)
            : base(game, validGameTypes)
        {
        }

        /// <summary>
        /// Called from the base constructor before this class's constructor body runs, so it uses
        /// nothing but the screen itself.
        /// </summary>
        protected override HighScoreScreenLayer<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> CreateScoreLayer()
        {
            return new ZeroSumHighScoreScreenLayer<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>(this);
        }
    }
}
