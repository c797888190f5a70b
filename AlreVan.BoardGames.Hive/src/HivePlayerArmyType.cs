/*
 * Defines the two Hive armies as shared static instances whose equality and hashing are based on
 * the army's name string. OtherType switches between them, and GetValidArmyTypes reports both
 * names.
 */
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.Hive {
    public class HivePlayerArmyType : PlayerArmyType {
        public const string WHITE_STR = "White";
        public const string BLACK_STR = "Black";

        public static HivePlayerArmyType White = new HivePlayerArmyType(WHITE_STR);
        public static HivePlayerArmyType Black = new HivePlayerArmyType(BLACK_STR);

        /// <summary>
        /// Being private, this constructor limits instances to the White and Black fields.
        /// </summary>
        private HivePlayerArmyType(string armyTypeName) : base (armyTypeName) {
        }

        public override void GetValidArmyTypes(BSet<string> armyTypes) {
            armyTypes.Add(WHITE_STR);
            armyTypes.Add(BLACK_STR);
        }
        public override PlayerArmyType OtherType() {
            // Any army that is not equal to White gets White back, and only White maps to Black.
            if (this == White) {
                return Black;
            } 
            return White;
        }

        public override bool Equals(object obj) {
            if (obj is HivePlayerArmyType) {
                return base.ArmyTypeName.Equals( ((HivePlayerArmyType)obj).ArmyTypeName );
            }
            return false;
        }
        public static bool operator == (HivePlayerArmyType armyOne, HivePlayerArmyType armyTwo) {
			if (System.Object.ReferenceEquals(armyOne, armyTwo)) {
				return true;
			}
			// Returns false when exactly one side is null; two nulls are equal, and otherwise the
			// names are compared through Equals.
			if (((object)armyOne == null) != ((object)armyTwo == null)) {
				return false;
			}
			return ((object)armyOne == null && (object)armyTwo == null) || (armyOne.Equals (armyTwo));
		}
		public static bool operator != (HivePlayerArmyType armyOne, HivePlayerArmyType armyTwo) {
            return !(armyOne == armyTwo);
		}

        public override int GetHashCode() {
            // Hashes the same name string that Equals compares, so equal armies give equal hashes.
            return ArmyTypeName.GetHashCode();
        }

        public override string ToString() {
            return "HivePlayerArmyType{'" + ArmyTypeName + "'}";
        }
    }
}
