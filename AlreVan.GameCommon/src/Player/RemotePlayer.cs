using AlreVan.GameCommon;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace AlreVan.GameCommon.Player
{
    /// <summary>
    /// Encapsulates a remote player -- that is, a NetworkGamer.  
    /// </summary>
    public class RemotePlayer<TPlayerData, TPlayerArmyType> : Player<TPlayerData, TPlayerArmyType>
        where TPlayerArmyType : PlayerArmyType
        where TPlayerData : IRemotePlayerData, new()
    {        
        public RemotePlayer(TPlayerArmyType ArmyType, NetworkGamer networkGamer)
            : base(ArmyType)
        {
            // Set on the field itself, so a struct TPlayerData is changed in place, not in a copy.
            data.NetworkGamer = networkGamer;
        }

        

        /// <summary>
        /// A remote player is never local.
        /// </summary>
        public override bool IsLocal
        {
            get { return false; }
        }
    }
}
