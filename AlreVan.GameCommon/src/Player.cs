/*
 * Models a player as a data object plus a controller. The constructor creates the player data and
 * stores the army type in it, and the controller decides whether the player is human. Presence
 * updates go to the signed-in gamer named by the data's logical gamer index. LocalPlayer is the
 * concrete form whose IsLocal is always true, so its IsLocalHuman depends only on the controller.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;

namespace AlreVan.GameCommon
{
    public abstract class Player<TPlayerData, TPlayerArmyType> : IPlayer, IPlayer<TPlayerData>
        where TPlayerData : IPlayerData, new()
        where TPlayerArmyType: PlayerArmyType
    {
        public abstract bool IsLocal { get; }

        #region Implement IPlayer 

        IPlayerController IPlayer.Controller
        {
            get
            {
                return Controller;
            }
            set
            {
                // The cast throws InvalidCastException for a controller not typed for TPlayerData,
                // while null passes through.
                Controller = (IPlayerController<TPlayerData>) value;
            }
        }
        public IPlayerController<TPlayerData> Controller { get; set; }

        #endregion

        #region Implement IPlayer<TPlayerData>
        IPlayerData IPlayer.Data
        {
            get { return Data; }
        }

        
        protected TPlayerData data;
        public TPlayerData Data
        {
            get { return data; }
        }
        #endregion


        public bool IsHuman
        {
            // Reads the controller directly, so Controller must be set before this or IsLocalHuman
            // is used.
            get { return Controller.IsHuman; }
        }

        public bool IsLocalHuman
        {
            get { return IsLocal && IsHuman; }
        }

        public Player(TPlayerArmyType ArmyType)
        {
            // For a struct TPlayerData the default value is non-null and is used; for a class the
            // default is null, so a new instance is built.
            data = default(TPlayerData) != null ? default(TPlayerData) : new TPlayerData();

            this.data.PlayerArmyType = ArmyType;
        }

        public void SetGamerPresence(GamerPresenceMode presenceMode)
        {
            SetGamerPresence(presenceMode, default(int?));
        }

        public void SetGamerPresence(GamerPresenceMode presenceMode, int presenceValue)
        {
            SetGamerPresence(presenceMode, (int?)presenceValue );
        }

        /// <summary>
        /// Does nothing unless a logical gamer index is set and that gamer is signed in. Without a
        /// value, as from the one-argument overload, the previous PresenceValue is left as it was.
        /// </summary>
        private void SetGamerPresence(GamerPresenceMode presenceMode, int?presenceValue)
        {
            if (this.Data.LogicalGamerIndex != null)
            {
                SignedInGamer signedInGamer = LogicalGamer.GetSignedInGamer(this.Data.LogicalGamerIndex.Value);
                if (signedInGamer != null)
                {
                    signedInGamer.Presence.PresenceMode = presenceMode;
                    if (presenceValue != null)
                        signedInGamer.Presence.PresenceValue = presenceValue.Value;
                }
            }
        }

    }

    public class LocalPlayer<TPlayerData, TPlayerArmyType> : Player<TPlayerData, TPlayerArmyType>
        where TPlayerData : IPlayerData, new()
        where TPlayerArmyType : PlayerArmyType
    {
        public override bool IsLocal
        {
            get { return true; }
        }

        

        public LocalPlayer(TPlayerArmyType ArmyType)
            : base(ArmyType)
        {
        }
    }
}
