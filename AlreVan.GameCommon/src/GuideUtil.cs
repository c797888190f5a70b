using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// The game's one way to the Guide (system UI): message boxes, keyboard input, sign-in, invites,
    /// trial mode and the purchase offer.
    /// </summary>
    public static class GuideUtil
    {
        public static bool IsVisible
        {
            get { return Guide.IsVisible; }
        }

        public static bool IsTrialMode
        {
            get { return Guide.IsTrialMode; }
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return Guide.BeginShowMessageBox(player, title, text, buttons, focusButton, icon, callback, state);
        }

        /// <summary>The chosen button's index, or null when cancelled.</summary>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return Guide.EndShowMessageBox(result);
        }

        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText,
            AsyncCallback callback, object state)
        {
            return Guide.BeginShowKeyboardInput(player, title, description, defaultText, callback, state);
        }

        /// <summary>The entered text, or null when cancelled.</summary>
        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return Guide.EndShowKeyboardInput(result);
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Guide.ShowSignIn(paneCount, onlineOnly);
        }

        public static void ShowGameInvite(PlayerIndex player, IEnumerable<Gamer> recipients)
        {
            Guide.ShowGameInvite(player, recipients);
        }

        /// <summary>Shows that player the offer to buy the full game.</summary>
        public static void UserWantsToBuy(PlayerIndex player)
        {
            Guide.ShowMarketplace(player);
        }

        /// <summary>Waits (at most a second) for the Guide to close; callers check IsVisible afterwards.</summary>
        public static void WaitUntilGuideIsNotVisible()
        {
            for (int waited = 0; Guide.IsVisible && waited < 1000; waited += 10)
            {
                Thread.Sleep(10);
            }
        }
    }
}
