using System;
using System.Collections.Generic;

namespace AlreVan.GameCommon {
	/// <summary>
	/// Event arguments for the player changed event handler.
	/// </summary>
	/// <typeparam name="TPlayerData"></typeparam>
	public class  PlayersChangedEventArgs<TPlayerData> : EventArgs
		where TPlayerData : IPlayerData, new() {

		/// <summary>
		/// All added players
		/// </summary>
		public  IEnumerable<IPlayer<TPlayerData>> AddedPlayers { get; private set; }

		/// <summary>
		/// All removed players
		/// </summary>
		public IEnumerable<IPlayer<TPlayerData>> RemovedPlayers { get; private set; }

		/// <summary>
		/// Builds a new set of Player Changed event args.
		/// </summary>
		/// <param name="AddedPlayers">Added players, if any.</param>
		/// <param name="RemovedPlayers">Removed players, if any.</param>
		public PlayersChangedEventArgs(
			IEnumerable<IPlayer<TPlayerData>> AddedPlayers,
			IEnumerable<IPlayer<TPlayerData>> RemovedPlayers) {

			// Both lists are always non-null and copied, so handlers can enumerate them without
			// checks even after the source changes.
			if (AddedPlayers != null) {
				this.AddedPlayers = new List<IPlayer<TPlayerData>>(AddedPlayers);
			}
			else {
				this.AddedPlayers = new List<IPlayer<TPlayerData>>();
			}

			if (RemovedPlayers != null) {
				this.RemovedPlayers = new List<IPlayer<TPlayerData>>(RemovedPlayers);
			}
			else {
				this.RemovedPlayers = new List<IPlayer<TPlayerData>>();
			}
		}
	}
}
