/*
 * Compares local time with a given deadline. Once the deadline has passed, it shows an error
 * message box to logical player one, and when the box is dismissed it calls Exit on a newly
 * created Game.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace AlreVan.GameCommon
{
	public class TestManager : Game
	{

		public TestManager()
		{
		}

		public static void EnforceExpiration(DateTime expirationDateTime)
		{
			DateTime now = DateTime.Now;
			if ( now > expirationDateTime )
			{
				// If the guide is already up, this waits 750 ms and checks again; if it is still
				// visible, nothing is shown on this call.
				if ( GuideUtil.IsVisible )
				{
					Thread.Sleep(750);
				}
				if ( !GuideUtil.IsVisible )
				{
					PlayerIndex forcingPlayer = LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One);
					GuideUtil.BeginShowMessageBox(forcingPlayer, "Test version expired", "Sorry, but the test version of this game is expired.  Please download a newer test version (or the final game if testing is over).", new string[] { "Ok" }, 0, MessageBoxIcon.Error, result =>
					{
						GuideUtil.EndShowMessageBox(result);
						Game game = new Game();
						game.Exit();
					}, null);
				}
			}
		}
	}
}
