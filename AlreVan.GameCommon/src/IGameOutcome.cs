using System.Collections.Generic;

namespace AlreVan.GameCommon {
    /// <summary>
    /// Describes a pattern typical to Data Classes:  PlayGameOverSound, GetOutcomeString
    /// </summary>
    public interface IGameOutcome {
        /// <summary>
        /// The players are passed as the non-generic IPlayer, so an implementation can use only the
        /// members shared by every game.
        /// </summary>
        void PlayGameOverSound(List<IPlayer> players);
        string GetOutcomeString();
    }
}
