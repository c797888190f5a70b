/*
 * Starts the game by passing args and a new HiveController to MotiveUtil.Run.
 */
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.Hive
{
	static class Program
	{
		static void Main(string[] args)
		{
			MotiveUtil.Run(args, new HiveController());
		}
	}
}
