using System;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using System.Reflection;

namespace AlreVan.GameCommon.Lobbies
{
	public class LobbyPlayerSlot_RemotePlayer : LobbyPlayerSlot
	{
		private string _displayName;
		private string _gamerPictureString;
		private string _unoccupiedPlayerName;
		private string _unoccupiedGamerPictureString;

		/// <summary>
		/// If we don't want the gamer picture to reload all the time, use a separate texture entirely
		/// </summary>
		private Texture2D _gamerPicture;


		public LobbyPlayerSlot_RemotePlayer(string defaultPlayerName, string defaultUnoccupiedGamerPictureString)
		{
			LogicalGamerIndex = null;
			IsReady = false;
			IsOccupied = false;

			_unoccupiedPlayerName = defaultPlayerName;
			_displayName = _unoccupiedPlayerName;
			_unoccupiedGamerPictureString = defaultUnoccupiedGamerPictureString;
			_gamerPictureString = _unoccupiedGamerPictureString;
		}

		/// <summary>
		/// Specifically for this - we're looking for the RemotePlayer 
		/// </summary>
		/// <param name="currentNetworkSession"></param>
		public override void RefreshSlot(NetworkSession currentNetworkSession)
		{
			// Every non-local gamer is passed to SetNetworkGamer in turn, so the slot ends up
			// holding the last remote gamer in the collection.
			Logger.log(LogLevel.WARNING, "THE CODE FOR LobbyPlayerSlot_RemotePlayer::RefreshSlot() WAS NOT TESTED. IF YOU CALL THIS, MAKE SURE IT'S WHAT YOU WANT & MAKE SURE TO TEST IT!");
			
			if (currentNetworkSession != null && !currentNetworkSession.IsDisposed)
			{
				GamerCollection<NetworkGamer> gamers = currentNetworkSession.AllGamers;
				foreach (NetworkGamer gamer in gamers)
				{
					if (!gamer.IsLocal)
					{
						SetNetworkGamer(gamer);
					}
				}
			}
		}


		/// <summary>
		/// This allows us to not rely on being able to get their GamerPicture from the owner of the Xbox 360
		/// </summary>
		/// <param name="gamerPictureString"></param>
		public void SetGamerPictureString(string gamerPictureString)
		{
			_gamerPictureString = gamerPictureString;
			// Clearing the texture makes the next GetGamerPicture or LoadContent reload from the
			// new string.
			_gamerPicture = null;
		}


		public override bool IsPreventingBackingOutOfLobby()
		{
			return false;
		}


		public override string GetPlayerName()
		{
			return _displayName;
		}


		public void SetPlayerName(string playerDisplayName)
		{
			_displayName = playerDisplayName;
		}


		/// <summary>
		/// The picture is loaded lazily. It stays null if the string is empty or the asset fails to
		/// load.
		/// </summary>
		public override Texture2D GetGamerPicture()
		{
			if (_gamerPicture == null)
				ReloadGamerPictureFromString();

			return _gamerPicture;
		}


		public void SetGamerPicture(Texture2D gamerPicture)
		{
			_gamerPicture = gamerPicture;
		}


		public override void SetNetworkGamer(NetworkGamer networkGamer)
		{
			base.SetNetworkGamer(networkGamer);

			if (networkGamer == null)
			{
				IsReady = false;
				IsOccupied = false;

				SetGamerPictureString(_unoccupiedGamerPictureString);
				_displayName = _unoccupiedPlayerName;
			}
			else
			{
				_displayName = networkGamer.DisplayName;
				// If there is no display name, the gamertag is used instead.
				if (_displayName == null)
					_displayName = networkGamer.Gamertag;

				try
				{
					// GetProfile blocks the calling thread.
					GamerProfile profile = networkGamer.GetProfile();

					// Get their Gamer Picture
					using (System.IO.Stream gamerPictureStream = profile.GetGamerPicture())
					{
						_gamerPicture = Texture2D.FromStream(GameBase.GraphicsDevice, gamerPictureStream);
					}
				}
				catch (InvalidOperationException ex)
				{
					// this can happen if the Gamer Picture isn't downloaded yet.
					Logger.log(LogLevel.DEBUG, "Caught exception in " + MethodInfo.GetCurrentMethod().Name + ": " + ex);
					_gamerPicture = null;
					// On failure the picture string switches to the default avatar, and the next
					// GetGamerPicture loads it.
					_gamerPictureString = defaultAvatarFilename;
				}

				IsReady = networkGamer.IsReady;
				IsOccupied = true;
			}
		}


		public override void LoadContent()
		{
			base.LoadContent();

			// A picture already set from the profile or by SetGamerPicture is kept, not
			// overwritten.
			if (_gamerPicture == null)
				ReloadGamerPictureFromString();
		}


		private void ReloadGamerPictureFromString()
		{
			if (!string.IsNullOrEmpty(_gamerPictureString))
				_gamerPicture = MotiveUtil.LoadContent<Texture2D>(_gamerPictureString);
		}


		/// <summary>
		/// This allows the slot to be rendered on screen.
		/// </summary>
		/// <param name="spriteBatch"></param>
		/// <param name="boundingRectangle"></param>
		/// <param name="gameTime"></param>
		public override void Draw(RelativeSpriteBatch spriteBatch, Rectangle boundingRectangle, GameTime gameTime)
		{
			base.Draw(spriteBatch, boundingRectangle, gameTime);

			// The status line goes under the name, using the name layout the base Draw computed.
			Vector2 BasePosition = playerNamePos;
			BasePosition.Y += nameSize.Y + V_PADDING_BETWEEN_TEXT_LINES;


			// Nothing is drawn for a ready player.
			if (!IsReady)
			{
				spriteBatch.DrawString(_smallFont, "not ready yet", BasePosition, TextColor);
			}
		}
	}
}
