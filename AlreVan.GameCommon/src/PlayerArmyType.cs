using System;
using System.Collections.Generic;
using System.Reflection;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Represents a "kind" of player that has different chessmen and different rules and is rendered differently and plays differently.
    /// Clearly, this class should never be used unless there are at least 2 different armies in the game whose behavior is
    /// different from one another (e.g. Tic-Tac-Toe is really only 1 army because there's only 1 player type and no diffrent games
    /// are played.
    /// 
    /// So, for example, in NIM, the initial player could be the Bland Army while the second player is the Tasty Army.  
    /// In descendents of this class you'll have a static constant to represent each Army.
    /// For purposes of being a valid choice, you also have to override the GetValidArmyTypes function to indicate that using two strings: one is the
    /// BlandArmyType property in the NimArmyType (e.g. "Bland") and the other is the TastyArmyType (e.g. "Tasty").
    /// </summary>
    public abstract class PlayerArmyType
    {
        /// <summary>
        /// Fills the provided BSet with all of the names of all of the valid army types.
        /// This should typically be stored as a set of constants in the derived class, e.g. "Bland" for Nim.
        /// </summary>
        public abstract void GetValidArmyTypes(BSet<string> armyTypes);

        /// <summary>
        /// This convenient method will return itself if your game only has a single army type (e.g. Tic-Tac-Toe).
        /// It's designed to return the "other" type if your game has exactly 2 types.
        /// It simply calls GetAllOtherArmyTypes and asserts that there's only one (throwing an exception otherwise)
        /// and then returns that single entry.
        /// </summary>
        public abstract PlayerArmyType OtherType();


        /// <summary>
        /// Validates the name against the subclass's list. Because this calls GetValidArmyTypes
        /// from the base constructor, subclass fields are not yet initialised when it runs.
        /// </summary>
        protected PlayerArmyType (string armyTypeName)
        {            
            if (IsValidArmyType(armyTypeName))
            {
                this.armyTypeName = armyTypeName;
            }
            else
            {
                BSet<string> validNames = Factory<BSet<string>>.Create();
                try
                {
                    GetValidArmyTypes(validNames);
                    string message = "Tried to create a PlayerArmyType named \"" + armyTypeName + "\"";
                    message += " but that is not a valid name.  Valid names are: ";
                    message += validNames;
                    throw new ArgumentException(message);
                }
                finally
                {
                    // The set is disposed after the exception is thrown.
                    validNames.Dispose();
                }
            }                  
        }
        
        /// <summary>
        /// This wrapper is provided for backwards compatibility with Nunit.
        /// </summary>
        /// <param name="armyTypes"></param>
        public void GetAllOtherArmyTypes(BSet<string> armyTypes)
        {
            // Removes this type's own name, leaving only the other types.
            GetValidArmyTypes(armyTypes);
            armyTypes.Remove(ArmyTypeName);
        }

        public string OtherTypeString()
        {
            string otherTypeName;
            BSet<string> armyTypes = Factory<BSet<string>>.Create();
            GetAllOtherArmyTypes(armyTypes);
            // The assert fires unless exactly one other type exists.
            if (armyTypes.Count != 1)
            {
                FakeNunit.Assert.Fail("Do not call " + MethodInfo.GetCurrentMethod().Name + " unless this is a two-player game!");
            }
            otherTypeName = armyTypes[0];
            armyTypes.Dispose();
            return otherTypeName;
        }

        private BSet<string> validArmyTypeCache;

        /// <summary>
        /// The cache set is disposed after the first use but still referenced, so later calls reuse
        /// a disposed set.
        /// </summary>
        private bool IsValidArmyType(string armyTypeName)
        {            
            if (validArmyTypeCache == null)
            {                
                validArmyTypeCache = Factory<BSet<string>>.Create();
                GetValidArmyTypes(validArmyTypeCache);
            }
            bool result = validArmyTypeCache.Contains(armyTypeName);
            validArmyTypeCache.Dispose();
            return result;
        }

        /// <summary>
        /// This is statically stored so that once a type is claimed, it can no longer be used by any other player.
        /// It's necessary because we create our PlayerArmyType choices in the main game and then claim them inside of Initialize(),
        /// which  occurs at an indeterminate time.
        /// </summary>
        private static BSet<string>unclaimedArmyTypes;

        private bool IsUnclaimedArmyType(string armyTypeName)
        {
            if (unclaimedArmyTypes == null)
            {
                unclaimedArmyTypes = Factory<BSet<string>>.Create();
                GetValidArmyTypes(unclaimedArmyTypes);                
            }
            return unclaimedArmyTypes.Contains(armyTypeName);
        }

        public bool ClaimArmyType(PlayerArmyType playerArmyTypeToClaim)
        {
            return ClaimArmyType(playerArmyTypeToClaim.armyTypeName);
        }

        /// <summary>
        /// Returns true only for the first claim of a name. Later claims and unknown names return
        /// false.
        /// </summary>
        public bool ClaimArmyType(string armyTypeName)
        {
            bool claimed = false;
            if (unclaimedArmyTypes == null)
            {
                unclaimedArmyTypes = Factory<BSet<string>>.Create();
                GetValidArmyTypes(unclaimedArmyTypes);                
            }
            if (unclaimedArmyTypes.Contains(armyTypeName))
            {
                unclaimedArmyTypes.Remove(armyTypeName);
                claimed = true;
            }
            return claimed;
        }
        private string armyTypeName;
        public string ArmyTypeName
        {
            get { return armyTypeName; }
        }


        public override string ToString()
        {
            return "PlayerArmyType{'" + armyTypeName + "'}";
        }
    }
}
