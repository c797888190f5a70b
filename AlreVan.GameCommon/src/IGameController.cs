namespace AlreVan.GameCommon
{
	/// <summary>
	/// A game controller seen through its player data type only, as player controllers know it.
	/// </summary>
	public interface IGameController<TPlayerData> where TPlayerData : IPlayerData, new()
	{
	}
}
