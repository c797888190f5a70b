/*
 * A Hive pass ply that records whether the pass was made automatically. Instances come from
 * Factory and are set through Initialize; CopyTo, GetHashCode and Write each cover the
 * WasAutomatic flag, and BuildFromReader reads it back as a single boolean.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.GameCommon;
using Microsoft.Xna.Framework.Net;

namespace AlreVan.BoardGames.Hive.Plies
{
    public class HivePly_Pass : HivePly<HivePly_Pass>
    {
        [ObsoleteAttribute]
        public HivePly_Pass()
            : base()
        {
        }

        [ObsoleteAttribute]
        public HivePly_Pass(bool wasAutomatic)
            : base()
        {
            WasAutomatic = wasAutomatic;
        }

        public override HivePlyType GetHivePlyType()
        {
            return HivePlyType.HivePly_Pass;
        }

        public override void Initialize(bool Setting)
        {
            WasAutomatic = Setting;
        }

        public override void CopyTo(HivePly_Pass Dest)
        {
            base.CopyTo(Dest);
            Dest.WasAutomatic = WasAutomatic;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override string ToString()
        {
            return
                MethodBase.GetCurrentMethod().DeclaringType + "{" +
                    "WasAutomatic: " + this.WasAutomatic +
                "}";
        }

        /// <summary>
        /// Plays the Denied sound whatever controller is passed in.
        /// </summary>
        public override void PlaySound(IGameController gameController)
        {
            Sound.PlayDirect(HiveSound.Denied);
        }

        public bool WasAutomatic;

        public override int GetHashCode()
        {
            // The hash is 17 for a manual pass and 18 for an automatic one.
            int result = 17;

            result += (WasAutomatic ? 1 : 0);

            return result;
        }

        public override void Write(PacketWriter packetWriter)
        {
            base.Write(packetWriter);
            packetWriter.Write(WasAutomatic);
        }

        /// <summary>
        /// Reads the one boolean that Write appends after the base data and passes it to
        /// Factory&lt;HivePly_Pass&gt;.Create.
        /// </summary>
        public static HivePly_Pass BuildFromReader(BinaryReader packetReader)
        {
            bool wasAutomatic = packetReader.ReadBoolean();
            return Factory<HivePly_Pass>.Create(wasAutomatic);
        }
    }
}
