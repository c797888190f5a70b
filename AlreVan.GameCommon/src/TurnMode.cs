/*
 * A named turn state whose name must be in the set returned by GetValidTurnModes, with shared
 * Inactive and Active instances. That method is virtual, so a subclass can allow more names. An
 * unknown name throws ArgumentException listing the valid set.
 */
using System;

namespace AlreVan.GameCommon
{
   public class TurnMode
   {
      public static TurnMode Inactive = new TurnMode(INACTIVE_STR);
      public static TurnMode Active = new TurnMode(ACTIVE_STR);

      /// <summary>
      /// These are constants, so the static instances above can use them even though they are
      /// declared later.
      /// </summary>
      private const string INACTIVE_STR = "inactive";
      private const string ACTIVE_STR = "active";

      private string turnModeName;
      /// <summary>
      /// Filled on the first validation and kept per instance.
      /// </summary>
      private BSet<string> validTurnModesCache;

      public virtual BSet<string> GetValidTurnModes()
      {
         BSet<string> result = new BSet<string>();

         result.Add(INACTIVE_STR);
         result.Add(ACTIVE_STR);

         return result;
      }

      public string TurnModeName
      {
         get { return turnModeName; }
      }

      public TurnMode(string turnModeName)
      {
         if (IsValidTurnMode(turnModeName))
         {
            this.turnModeName = turnModeName;
         }
         else
         {
            string exMsg = "Tried to create a TurnMode named \"" + turnModeName + "\"";
            exMsg += " but that is not a valid name.  Valid names are: ";
            // Appends the set's ToString text as the list of valid names.
            exMsg += this.GetValidTurnModes();
            throw new ArgumentException(exMsg);
         }
      }

      private bool IsValidTurnMode(string turnModeName)
      {
         if (validTurnModesCache == null)
         {
            validTurnModesCache = GetValidTurnModes();
         }
         return (validTurnModesCache.Contains(turnModeName));
      }

      public override string ToString()
      {
         return "TurnMode{'" + turnModeName + "'}";
      }
   }
}
