/*
 * Provides a common base for Hive plies: placement, movement and pass. Equality is judged by hash
 * code, so that AI transposition tables treat equal plies alike. For the network, Write sends the
 * ply type name first and subclasses append their own fields; Read parses that name and hands the
 * rest of the stream to the matching subclass's BuildFromReader. Instances are pooled through
 * Factory: Copy gets a copy from it and Dispose returns the ply to it.
 */
using System;
using System.IO;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.GameCommon;
using Microsoft.Xna.Framework.Net;

namespace AlreVan.BoardGames.Hive.Plies
{
    public enum HivePlyType {
        HivePly_Placement, HivePly_Movement, HivePly_Pass
    }

    public abstract class HivePly<T> : IHivePly, IPly, IFactoryCreatable<T>, IDisposable
        where T : HivePly<T>, IFactoryCreatable<T>, new()
    {
        private double _myMostRecentScore = 0;
        public double MostRecentScore {
            get { return this._myMostRecentScore; }
            set { this._myMostRecentScore = value; }
        }

        // IMPORTANT: We need to override the Equals and GetHashCodes methods so
        // that transposition tables always work correctly.
        // Equal HivePlys MUST give the same results in calls to the AI.
        public abstract override int GetHashCode();

        public abstract void PlaySound(IGameController gameController);

        #region Equals, HashCode

        public override bool Equals(object other) {
            if (other is HivePly<T>) {
                // Two plies of this type are equal whenever their hash codes match, so each
                // subclass's GetHashCode alone decides equality.
                return (this.GetHashCode() == other.GetHashCode());
            }
            return false;
        }
        public static bool operator == (HivePly<T> plyOne, HivePly<T> plyTwo) {
			if (System.Object.ReferenceEquals(plyOne, plyTwo)) {
				return true;
			}
			if (((object)plyOne == null) != ((object)plyTwo == null)) {
				return false;
			}
			return ((object)plyOne == null && (object)plyTwo == null) || (plyOne.Equals (plyTwo));
		}
		public static bool operator != (HivePly<T> plyOne, HivePly<T> plyTwo) {
            return !(plyOne == plyTwo);
		}
        public abstract HivePlyType GetHivePlyType();
        #endregion

        #region Networking
        public virtual void Write(PacketWriter packetWriter) {
            // The type name goes first because Read consumes it to choose which subclass parses
            // the remaining fields.
            packetWriter.Write(GetHivePlyType().ToString());
        }

        public static IHivePly Read(BinaryReader packetReader) {
            string plyTypeStr = packetReader.ReadString();
            // Parsing ignores case. A numeric string such as "7" parses to an undefined value,
            // reaches the default branch, and leaves the result null.
            HivePlyType plyType = (HivePlyType) Enum.Parse(
                typeof(HivePlyType), plyTypeStr, true);
            IHivePly returnPly = null;
            switch (plyType) {
            case HivePlyType.HivePly_Placement:
                returnPly = HivePly_Placement.BuildFromReader(packetReader);
                break;
            case HivePlyType.HivePly_Movement:
                returnPly = HivePly_Movement.BuildFromReader(packetReader);
                break;
            case HivePlyType.HivePly_Pass:
                returnPly = HivePly_Pass.BuildFromReader(packetReader);
                break;
            default:
                Logger.log(LogLevel.Fatal, "Could not ready player's move from "
                        + "network. HivePlyType was not found: " + plyType);
                MessageBoxUtil.Notify("Could not read player's move from network."
                        + " Please check your connection.");
                break;
            }
            return returnPly;
        }
        #endregion
    
        public void Initialize() {
        }
        public virtual void Initialize(bool Setting) {
        }
        public void Initialize(int Capacity) {
        }
        public virtual void Initialize(object A) {
        }
        public virtual void Initialize(object A, object B) {
        }
        
        /// <summary>
        /// Copy the data of this instance to Dest.
        /// </summary>
        public T Copy() {
            // The copy comes from Factory rather than a constructor, so subclasses put their field
            // copying in CopyTo.
            return Factory<T>.Copy((T)this);
        }
        public virtual void CopyTo(T Dest) {
        }

        public virtual void Dispose() {
            // Returns this instance to the Factory pool; subclasses clear their own fields after
            // calling this.
            Factory<T>.Release((T)this);
        }
    }
}
