#region File Description
//-----------------------------------------------------------------------------
// GameBase.cs
//-----------------------------------------------------------------------------
#endregion

using Microsoft.Xna.Framework;             //for service provider
using Microsoft.Xna.Framework.Graphics;     //for graphicsdevice
using Microsoft.Xna.Framework.Storage;      //for storage
using System.Collections.Generic;           //for generic stuff
using Microsoft.Xna.Framework.GamerServices;
using AlreVan.GameCommon;                  //for game settings
using AlreVan.GameCommon.Animations;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Contianer class to keep a map of services useful for all games
    /// </summary>
    public static class GameBase
    {
        //This singleton can be used anywhere in your application to access the graphicsdevice
        public static GraphicsDevice GraphicsDevice { get; set; }
        public static StorageDevice StorageDevice { get; set; }
        public static Settings Settings { get; set; }
        /// <summary>
        /// Game fills these in: GraphicsDevice, AnimationManager and GamerServices during
        /// Initialize, and the high-score pair in BeginRun, but only when a high score screen
        /// exists. Until then they are null.
        /// </summary>
        public static GamerServicesComponent GamerServices { get; internal set; }
        public static AnimationManager AnimationManager { get; internal set; }
        public static Highscores2.IScoreStorage HighscoresStorage { get; internal set; }
        public static Highscores2.XnaNetwork HighscoresNetworking { get; internal set; }
    }
}
