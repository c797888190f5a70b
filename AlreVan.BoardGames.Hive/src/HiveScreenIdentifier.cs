/*
 * Defines this game's named screens as shared static instances that are validated by name when
 * constructed. The constructor accepts a name only if the base class's IsValidGameState approves
 * it, and otherwise throws ArgumentException. The error message lists the set from
 * GetValidScreenIdentifierStrings, which is the base defaults plus this game's ten names.
 */
#region Using Directives

using AlreVan.GameCommon;

#endregion

namespace AlreVan.BoardGames.Hive
{
	public class HiveScreenIdentifier : ScreenIdentifier
	{
		#region Gam.ScreenIdentifierName string constants

		/// <summary>
		/// A new screen name needs a constant here, a static instance below and an Add in
		/// GetValidScreenIdentifierStrings.
		/// </summary>
		private const string SPLASH_ALREVAN_STR		=		"alrevan splash screen";
		private const string SPLASH_FENMETIA_STR			=		"fenmetia splash screen";
		private const string SINGLE_PLAYER_LOBBY_STR	=		"single player ai menu";
		private const string HOTSEAT_LOBBY_STR			=		"hotseat lobby";
		private const string LOCAL_MULTIPLAYER_LOBBY_STR=		"local multiplayer lobby";
		private const string GAME_SETTINGS_SCREEN_STR	=		"game settings screen";
		private const string GAME_SETTINGS_SCREEN_ONLINE_STR =	"game settings screen for online";
		private const string GAME_SETTINGS_SCREEN_WITH_AI_STR=	"game settings screen with ai";
		private const string CREDITS_STR				=		"credits";
		private const string INSTRUCTIONS_STR			=		"instructions";

		#endregion

		#region Gam.ScreenIdentifierName static objects

		/// <summary>
		/// These instances are built when the type initialises, so a rejected name would throw from
		/// the type initialiser and leave the whole type unusable.
		/// </summary>
		public static HiveScreenIdentifier AlreVanSplashScreen = new HiveScreenIdentifier( SPLASH_ALREVAN_STR );
		public static HiveScreenIdentifier Gen42SplashScreen = new HiveScreenIdentifier( SPLASH_FENMETIA_STR );
		public static HiveScreenIdentifier SinglePlayerLobby = new HiveScreenIdentifier( SINGLE_PLAYER_LOBBY_STR );
        public static HiveScreenIdentifier HotseatLobby = new HiveScreenIdentifier(HOTSEAT_LOBBY_STR);
		public static HiveScreenIdentifier LocalMultiplayerLobby = new HiveScreenIdentifier( LOCAL_MULTIPLAYER_LOBBY_STR );
		public static HiveScreenIdentifier GameSettingsScreen = new HiveScreenIdentifier( GAME_SETTINGS_SCREEN_STR );
		public static HiveScreenIdentifier GameSettingsScreen_Online = new HiveScreenIdentifier( GAME_SETTINGS_SCREEN_ONLINE_STR );
		public static HiveScreenIdentifier GameSettingsScreen_WithAi = new HiveScreenIdentifier( GAME_SETTINGS_SCREEN_WITH_AI_STR );
		public static HiveScreenIdentifier Credits = new HiveScreenIdentifier( CREDITS_STR );
		public static HiveScreenIdentifier Instructions = new HiveScreenIdentifier( INSTRUCTIONS_STR );

		#endregion

		#region Constructors

		public HiveScreenIdentifier( string screenIdentifierName )
		{
			if( base.IsValidGameState( screenIdentifierName ) )
			{
				this.screenIdentifierName = screenIdentifierName;
			}
			else
			{
				// The message quotes the rejected name and then appends the valid-name set through
				// its own string conversion.
				string errorString = "Tried to create a ScreenIdentifier named \"" + screenIdentifierName + "\"" ;
				errorString += " but that is not a valid name.  Valid names are: ";
				errorString += this.GetValidScreenIdentifierStrings();
				throw new System.ArgumentException( errorString );
			}
		}

		#endregion

		#region Property declarations

        /**
         * Return the List of GameState strings.  
         * These are brought in from the base class and all gams.
         */

		public override BSet<string> GetValidScreenIdentifierStrings()
		{
			// Starts from the base defaults and adds this class's ten names to them.
			BSet<string> validGameStates = base.GetDefaultGameStates();

			validGameStates.Add( SPLASH_ALREVAN_STR );
			validGameStates.Add( SPLASH_FENMETIA_STR );
			validGameStates.Add( SINGLE_PLAYER_LOBBY_STR );
			validGameStates.Add( HOTSEAT_LOBBY_STR );
			validGameStates.Add( LOCAL_MULTIPLAYER_LOBBY_STR );
			validGameStates.Add( GAME_SETTINGS_SCREEN_STR );
			validGameStates.Add( GAME_SETTINGS_SCREEN_ONLINE_STR );
			validGameStates.Add( GAME_SETTINGS_SCREEN_WITH_AI_STR );
			validGameStates.Add( CREDITS_STR );
			validGameStates.Add( INSTRUCTIONS_STR );

			return validGameStates;
		}

		#endregion
	}
}
