/*
 * Base for game results: subclasses choose the game-over sound for the players and produce the
 * outcome text.
 */
using System.Collections.Generic;

namespace AlreVan.GameCommon
{
    public abstract class GameOutcome : IGameOutcome
    {
        public abstract void PlayGameOverSound(List<IPlayer> players);
        public abstract string GetOutcomeString();
    }
}
