/*
 * Maps each controller action to one game pad button, using the action's integer value as the
 * dictionary key.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// A collection of <see cref="ControllerAction"/>s to game pad buttons.
    /// </summary>
    public class ControllerMapping 
    {
        private Dictionary<int, Buttons> mappings;

        public ControllerMapping()
        {
            mappings = new Dictionary<int, Buttons>();
        }

        public void SetMapping(ControllerAction action, Buttons button)
        {
            // An existing entry is removed first, so mapping an action again replaces its button
            // instead of making Add throw on a duplicate key.
            if (mappings.ContainsKey((int)action))
            {
                mappings.Remove((int)action);
            }
            mappings.Add((int)action, button);
        }

        public Buttons Get(ControllerAction action)
        {
            // Asking for an action that was never mapped throws an ArgumentException rather than
            // returning a default button.
            if (!mappings.ContainsKey((int)action))
            {
                throw new ArgumentException("The action \"" + action + "\" is not defined in the ControllerMappnig.");
            }
            return mappings[(int)action];
        }
    }
}
