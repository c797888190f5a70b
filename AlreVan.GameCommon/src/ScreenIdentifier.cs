#region File Description
//-----------------------------------------------------------------------------
// ScreenIdentifier.cs
//-----------------------------------------------------------------------------
#endregion

using System;
using System.Linq;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// A wrapper around the game screen names. To avoid enum expansion problems,
    /// this object encapsulates the screen name.
    /// </summary>
    public class ScreenIdentifier
    {
        #region States
        /// <summary>
        /// Identifiers are compared by reference everywhere, so code must use these shared
        /// instances. A new ScreenIdentifier("main menu") does not match MainMenu.
        /// </summary>
        public static ScreenIdentifier None 
            = new ScreenIdentifier(NONE_STR);

        public static ScreenIdentifier PreAllocationLoadingScreen 
            = new ScreenIdentifier(PREALLOCATION_LOADING_SCREEN_STR);

        public static ScreenIdentifier MainMenu 
            = new ScreenIdentifier(MAIN_MENU_STR);

        public static ScreenIdentifier OnlineMultiplayerMainMenu 
            = new ScreenIdentifier(ONLINE_MULTIPLAYER_MAIN_MENU);

        public static ScreenIdentifier OnlineMultiplayerLobby 
            = new ScreenIdentifier(ONLINE_MULTIPLAYER_LOBBY_STR);

        //likely a combination of "In Game" and "Online Multiplayer Game".
        public static ScreenIdentifier PlayingMainGame 
            = new ScreenIdentifier(PLAYING_MAIN_GAME);

        public static ScreenIdentifier HighScoreScreen 
            = new ScreenIdentifier(HIGHSCORE_STR);

        public static ScreenIdentifier UnlockScreen 
            = new ScreenIdentifier(UNLOCK_STR);

        public static ScreenIdentifier Exit 
            = new ScreenIdentifier(EXIT_STR);
        #endregion

        #region Constants
        /// <summary>
        /// These are compile-time constants, so the static fields above can use them even though
        /// they are declared earlier.
        /// </summary>
        private const string NONE_STR = "none";
        private const string MAIN_MENU_STR = "main menu";
        private const string ONLINE_MULTIPLAYER_MAIN_MENU = "online multiplayer main menu";
        private const string ONLINE_MULTIPLAYER_LOBBY_STR = "online multiplayer lobby";

        //likely a combination of "In Game" and "Online Multiplayer Game".
        private const string PLAYING_MAIN_GAME = "playing main game";

        private const string HIGHSCORE_STR = "high scores";
        private const string UNLOCK_STR = "unlock extras";
        private const string EXIT_STR = "exit";
        private const string PREALLOCATION_LOADING_SCREEN_STR = "pre-allocation loading screen";
        #endregion

        //Just a string container, really not that useful
        protected string screenIdentifierName;

        //This is a cache of the valid strings.
        protected BSet<string> validGameStateCache = null;

        //default constructor sets it to null
        public ScreenIdentifier()
        {
            // Skips validation and leaves the name null; ToString then shows empty quotes.
            this.screenIdentifierName = null;
        }

        public ScreenIdentifier(string gameState)
        {
            // The cache is per instance and is filled here by a virtual call made during
            // construction. An override therefore runs before its own class's constructor body and
            // must not depend on fields set there.
            if (this.IsValidGameState(gameState))
            {
                this.screenIdentifierName = gameState;
            }
            else
            {
                string msg = "Tried to create a ScreenIdentifier named \"" + gameState + "\"";
                msg += " but that is not a valid name.  Valid names are: ";
                msg = msg + GetValidScreenIdentifierStrings();
                // An unknown name throws ArgumentException instead of producing an identifier; the
                // message lists the valid names.
                throw new ArgumentException(msg);
            }
        }

        /// <summary>
        /// NOTE: Implementing Controllers MUST override this method to 
        ///       extend the list of valid identifiers. If they do not, then they
        ///       will not be able to instantiate non-default ScreenIdentifiers.
        /// </summary>
        /// <returns></returns>
        public virtual BSet<string> GetValidScreenIdentifierStrings()
        {
            return this.GetDefaultGameStates();
        }

        public virtual BSet<string> GetDefaultGameStates()
        {
            BSet<string> validGameStates = new BSet<string>();

            //This constant screen is the "no screen" screen.
            validGameStates.Add(NONE_STR);

            //Loading screen
            validGameStates.Add(PREALLOCATION_LOADING_SCREEN_STR);

            //Main start-game menu
            validGameStates.Add(MAIN_MENU_STR);

            //Get online multiplayer       
            validGameStates.Add(ONLINE_MULTIPLAYER_MAIN_MENU);

            //Online multiplayer Lobby
            validGameStates.Add(ONLINE_MULTIPLAYER_LOBBY_STR);

            //Playing the main game
            validGameStates.Add(PLAYING_MAIN_GAME);

            //High scores
            validGameStates.Add(HIGHSCORE_STR);

            //Purchase extras
            validGameStates.Add(UNLOCK_STR);

            //Exit
            validGameStates.Add(EXIT_STR);

            return validGameStates;
        }

        protected bool IsValidGameState(string gameStateName)
        {
            if (this.validGameStateCache == null)
            {
                this.validGameStateCache = GetValidScreenIdentifierStrings();
            }

            return this.validGameStateCache.Contains(gameStateName);
        }

        public override string ToString()
        {
            return ("ScreenIdentifier{'" + this.screenIdentifierName + "'}");
        }
    }
}
