/*
 * Carries which gamepad player produced the event, or null when it came from the keyboard.
 */
using Microsoft.Xna.Framework;
using System;

namespace KonamiCodeXna
{
    public class KonamiCodeEventArgs : EventArgs
    {
        public PlayerIndex? PlayerIndex { get; private set; }

        public KonamiCodeEventArgs(PlayerIndex? playerIndex)
        {
            PlayerIndex = playerIndex;
        }
    }
}
