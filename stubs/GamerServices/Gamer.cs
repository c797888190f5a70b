// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices gamers: player one is signed in on PlayerIndex.One
// under this machine's user name; Guide.ShowSignIn signs in the next pad. No gamer pictures.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Microsoft.Xna.Framework.GamerServices
{
    public abstract class Gamer
    {
        private static readonly List<SignedInGamer> signedIn = new List<SignedInGamer>
        {
            new SignedInGamer(PlayerIndex.One, Environment.UserName)
        };
        private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection(signedIn);

        protected Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        public string Gamertag { get; protected set; }

        /// <summary>Null when the gamer has none; callers then show the Gamertag.</summary>
        public string DisplayName { get; protected set; }

        public GamerProfile GetProfile()
        {
            // Each call gives a new empty profile, unlike XNA, which fetches the gamer's own
            // profile.
            return new GamerProfile();
        }

        /// <summary>Signs a gamer in on the first pad that has none; returns null when all four are taken.</summary>
        internal static SignedInGamer SignInNextPad()
        {
            for (PlayerIndex pad = PlayerIndex.One; pad <= PlayerIndex.Four; pad++)
            {
                if (signedInGamers[pad] == null)
                {
                    SignedInGamer gamer = new SignedInGamer(pad, Environment.UserName + " " + ((int)pad + 1));
                    signedIn.Add(gamer);
                    return gamer;
                }
            }
            return null;
        }
    }

    public sealed class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex playerIndex, string gamertag)
            : base(gamertag)
        {
            PlayerIndex = playerIndex;
            Presence = new GamerPresence();
            Privileges = new GamerPrivileges();
            GameDefaults = new GameDefaults();
        }

        public PlayerIndex PlayerIndex { get; }
        public GamerPresence Presence { get; }
        public GamerPrivileges Privileges { get; }
        public GameDefaults GameDefaults { get; }

        public static event EventHandler<SignedInEventArgs> SignedIn;
        /// <summary>
        /// Never raised in this stub, since nothing here signs a gamer out.
        /// </summary>
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        internal static void RaiseSignedIn(SignedInGamer gamer)
        {
            SignedIn?.Invoke(gamer, new SignedInEventArgs());
        }
    }

    /// <summary>
    /// Has no Gamer property here, unlike XNA's; RaiseSignedIn passes the gamer only as the event
    /// sender.
    /// </summary>
    public class SignedInEventArgs : EventArgs
    {
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; }
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        public GamerCollection(IList<T> gamers)
            : base(gamers)
        {
        }
    }

    public class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        public SignedInGamerCollection(IList<SignedInGamer> gamers)
            : base(gamers)
        {
        }

        /// <summary>The gamer signed in on that pad, or null.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                {
                    if (gamer.PlayerIndex == index)
                        return gamer;
                }
                return null;
            }
        }
    }

    public sealed class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
        public int PresenceValue { get; set; }
    }

    public sealed class GamerPrivileges
    {
        /// <summary>
        /// Fixed at true here whatever the account allows, unlike XNA, where these privileges come
        /// from the gamer's account.
        /// </summary>
        public bool AllowPurchaseContent { get { return true; } }
        public bool AllowOnlineSessions { get { return true; } }
    }

    public sealed class GameDefaults
    {
        /// <summary>
        /// Always false here; XNA reads this from the gamer's own controller settings.
        /// </summary>
        public bool MoveWithRightThumbStick { get { return false; } }
    }

    public sealed class GamerProfile
    {
        /// <summary>There are no gamer pictures here; throws so callers use their default avatar.</summary>
        public Stream GetGamerPicture()
        {
            throw new InvalidOperationException("No gamer picture is available.");
        }
    }

    public enum GamerPresenceMode
    {
        AtMenu, SettingUpMatch, StartingGame, PlayingEasyAI, PlayingMediumAI, PlayingHardAI,
        AtGameCompetitive2, AppInMarketplace, ConfiguringSettings
    }

    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException(string message)
            : base(message)
        {
        }
    }

    // Avatars: only used as field and parameter types.
    public class AvatarDescription
    {
    }

    public class AvatarRenderer
    {
    }

    public class AvatarAnimation
    {
    }

    public struct AvatarExpression
    {
    }
}
