/*
 * A lobby slot for a controller on this machine, tied to a logical gamer index. Setting IsOccupied
 * to true loads the signed-in gamer's tag, display name and profile picture. When nobody is signed
 * in, it uses a numbered default name and avatar instead. Setting it to false raises
 * OnPlayerLeftSlot before the flag clears. Update reads the slot's gamepad each frame to toggle
 * readiness, leave, open sign-in or, for the host, send an invite, and Draw adds matching button
 * prompts under the base tile.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using AlreVan.GameCommon;

namespace AlreVan.GameCommon.Lobbies
{
   public class LobbyPlayerSlot_LocalPlayer : LobbyPlayerSlot
   {
      /// <summary>
      /// Shown as the name whenever the slot is empty or has no display name.
      /// </summary>
      public const string UNOCCUPIED_GAMER_NAME = "Press 'Start' to join";
      public const string UNOCCUPIED_GAMER_PIC_STRING = "Textures/xboxControllerStart_64";

      /// <summary>
      /// Template for players who aren't signed in; the '#' is replaced with the ToString text of
      /// the slot's logical gamer index.
      /// </summary>
      public string defaultName = "Player #";
      private string _gamerTag;
      private string _displayName;
      private Texture2D _gamerPicture;
      /// <summary>
      /// Set only by the occupied setter; records whether a signed-in gamer was found for this
      /// slot's index.
      /// </summary>
      private bool _isSignedIn;

      /// <summary>
      /// Loaded on the first request while the slot is empty, then reused.
      /// </summary>
      private Texture2D unoccupiedGamerPic;

      /// <summary>
      /// True if this player slot is a multiplayer host.  
      /// There is always one such player.  
      /// It may or may not be the same controller that has its own GamerProfile selected.
      /// </summary>
      public bool IsMultiplayerHost { get; set; }

      /// <summary>
      /// Horizontal gap between a button icon and its label.
      /// </summary>
      private static int H_PADDING_BUTTONS_AND_TEXT = 5;

      /// <summary>
      /// A public delegate field rather than an event; the IsOccupied setter calls it on every
      /// assignment of false, even when the slot was already empty.
      /// </summary>
      public EventHandler<PlayerLeftSlotArgs> OnPlayerLeftSlot;

      /// <summary>
      /// Unlike the base slot, this one always has a logical gamer index, which Update and Draw
      /// rely on through .Value.
      /// </summary>
      public LobbyPlayerSlot_LocalPlayer(LogicalGamerIndex logicalGamerIndex)
      {
         this.LogicalGamerIndex = logicalGamerIndex;
         this.IsReady = false;
         this.IsOccupied = false;
         this.IsMultiplayerHost = false;
         this._isSignedIn = false;
         this._displayName = UNOCCUPIED_GAMER_NAME;
      }

      public override void RefreshSlot(NetworkSession currentNetworkSession)
      {
         // Setting true again reloads sign-in data, name and picture for the slot's gamer; an
         // empty slot stays empty, and nobody has left.
         if (this.IsOccupied)
         {
            this.IsOccupied = true;
         }
      }



      /// <summary>
      /// The setter does its work before storing the flag, so OnPlayerLeftSlot handlers still see
      /// the slot as occupied and GetGamerTag still returns the old tag.
      /// </summary>
      public override bool IsOccupied
      {
         get
         {
            return base.IsOccupied;
         }
         set
         {
            if (value == true)
            {
               // Reset first so that a missing index or a gamer who isn't signed in falls through
               // to the default name and avatar below.
               _isSignedIn = false;
               if (this.LogicalGamerIndex.HasValue)
               {
                  SignedInGamer signedInGamer = LogicalGamer.GetSignedInGamer(this.LogicalGamerIndex.Value);
                  if (signedInGamer != null)
                  {
                     _isSignedIn = true;
                     _gamerTag = signedInGamer.Gamertag;

                     // A null display name falls back to the gamertag.
                     if (signedInGamer.DisplayName == null)
                     {
                        this._displayName = _gamerTag;
                     }
                     else
                     {
                        this._displayName = signedInGamer.DisplayName;
                     }
                     // If fetching the profile picture throws InvalidOperationException, the error
                     // is logged and the default avatar is used instead.
                     try
                     {
                        GamerProfile profile = signedInGamer.GetProfile();
                        using (System.IO.Stream img = profile.GetGamerPicture())
                        {
                           // The stream is disposed as soon as the texture has been created from
                           // it.
                           this._gamerPicture = Texture2D.FromStream(GameBase.GraphicsDevice, img);
                        }
                     }
                     catch (InvalidOperationException e)
                     {
                        Logger.log(LogLevel.DEBUG, "Caught exception in " + System.Reflection.MethodBase.GetCurrentMethod().Name + ": " + e);
                        this._gamerPicture = MotiveUtil.LoadContent<Texture2D>(defaultAvatarFilename);
                     }
                     // Marks the gamer's presence as starting a game once their slot is filled.
                     signedInGamer.Presence.PresenceMode = GamerPresenceMode.StartingGame;
                  }
               }
               if (!_isSignedIn)
               {
                  // With no signed-in gamer, the name comes from defaultName with '#' replaced by
                  // the index text.
                  this._displayName = defaultName.Replace("#", this.LogicalGamerIndex.Value.ToString());
                  this._gamerPicture = MotiveUtil.LoadContent<Texture2D>(defaultAvatarFilename);
               }
            }
            else
            {
               if (OnPlayerLeftSlot != null)
               {
                  // The tag is read here, while the base flag still holds its old value.
                  OnPlayerLeftSlot(this, new PlayerLeftSlotArgs(this.GetGamerTag()));
               }
            }
            base.IsOccupied = value;
         }
      }

      public override string GetPlayerName()
      {
         if (this.IsOccupied == false || this._displayName == null)
         {
            return (UNOCCUPIED_GAMER_NAME);
         }
         return (_displayName);
      }

      public override string GetGamerTag()
      {
         if (!IsOccupied)
         {
            return null;
         }
         return (_gamerTag);
      }

      /// <summary>
      /// Empty slots show the Start-button picture; occupied slots show the picture chosen when the
      /// slot was filled.
      /// </summary>
      public override Texture2D GetGamerPicture()
      {
         if (this.IsOccupied == false)
         {
            if (this.unoccupiedGamerPic == null)
            {
               unoccupiedGamerPic = MotiveUtil.LoadContent<Texture2D>(UNOCCUPIED_GAMER_PIC_STRING);
            }
            return (unoccupiedGamerPic);
         }
         return (_gamerPicture);
      }

      public override void Update(GameTime gameTime)
      {
         base.Update(gameTime);

         // Input is read only for an occupied slot, from the gamepad mapped to its logical index.
         if (IsOccupied == true)
         {
            PlayerIndex p = LogicalGamer.GetPlayerIndex(this.LogicalGamerIndex.Value);

            // While the slot is ready, only B is handled, and it just clears readiness; leaving
            // the slot takes a second B press.
            if (IsReady == true)
            {
               if (InputHelper.GamePads[p].WasPressed(Buttons.B))
               {
                  IsReady = false;
               }
            }
            else
            {
               // These checks are independent, so several presses in the same frame are all acted
               // on, in this order.
               if (InputHelper.GamePads[p].WasPressed(Buttons.A))
               {
                  IsReady = true;
               }
               if (InputHelper.GamePads[p].WasPressed(Buttons.B))
               {
                  this.IsOccupied = false;
               }
               // X opens the sign-in guide only when this pad has no signed-in gamer; the slot's
               // name and picture are reloaded only when IsOccupied is set again, for example
               // through RefreshSlot.
               if (InputHelper.GamePads[p].WasPressed(Buttons.X))
               {
                  SignedInGamer signedInGamer = Gamer.SignedInGamers[p];
                  if (signedInGamer == null)
                  {
                     GuideUtil.ShowSignIn(1, false);
                     IsReady = false;
                  }
               }
               // Only the host can invite, and not while the guide is already showing.
               if (IsMultiplayerHost && InputHelper.GamePads[p].WasPressed(Buttons.Y) && GuideUtil.IsVisible == false)
               {
                  GuideUtil.ShowGameInvite(p, null);
               }
            }
         }
      }

      /// <summary>
      /// Draws button prompts beneath the base tile, starting one line gap under the name; each
      /// label sits right of its icon and is centered vertically against it.
      /// </summary>
      public override void Draw(RelativeSpriteBatch spriteBatch, Rectangle boundingRectangle, GameTime gameTime)
      {
         base.Draw(spriteBatch, boundingRectangle, gameTime);

         Vector2 buttonTextPos = playerNamePos;
         buttonTextPos.Y += (nameSize.Y + V_PADDING_BETWEEN_TEXT_LINES);
         Vector2 textPosOffsetToAccountForButtons = buttonTextPos;
         textPosOffsetToAccountForButtons.X += (aButton.Width + H_PADDING_BUTTONS_AND_TEXT);
         // When ready, the base has already drawn 'Ready' under the name, so the prompt row moves
         // down one row height before B and 'Back' are drawn.
         if (IsReady == true)
         {
            // A row is the taller of the button icon and the small-font text, plus the line gap;
            // for example, a 40-pixel icon, 30-pixel text and a 5 gap give 45.
            float readyStringHeight = (Math.Max((float)(aButton.Height), _smallFont.MeasureString("Ready").Y) + V_PADDING_BETWEEN_TEXT_LINES);
            buttonTextPos.Y += readyStringHeight;
            textPosOffsetToAccountForButtons.Y += readyStringHeight;
            String buttonStatusTextReady = "Back";

            Vector2 buttonStatusTextDimensions = _smallFont.MeasureString(buttonStatusTextReady);
            textPosOffsetToAccountForButtons.Y += (int)Math.Floor((bButton.Height - buttonStatusTextDimensions.Y) / 2);
            spriteBatch.Draw(bButton, buttonTextPos, Color.White);
            spriteBatch.DrawString(_smallFont, "Back", textPosOffsetToAccountForButtons, TextColor);
         }
         else if (IsOccupied == true)
         {
            spriteBatch.Draw(aButton, buttonTextPos, Color.White);
            String buttonStatusText = "Ready";

            Vector2 buttonStatusTextDimensions = _smallFont.MeasureString(buttonStatusText);
            // Centering example: a 40-high icon and 30-high text move the label down floor(10 / 2)
            // = 5 pixels.
            textPosOffsetToAccountForButtons.Y += (int)Math.Floor((aButton.Height - buttonStatusTextDimensions.Y) / 2);
            spriteBatch.DrawString(_smallFont, buttonStatusText, textPosOffsetToAccountForButtons, TextColor);

            float readyStringHeight = (Math.Max((float)(aButton.Height), _smallFont.MeasureString("Ready").Y) + V_PADDING_BETWEEN_TEXT_LINES);
            buttonTextPos.Y += readyStringHeight;
            // The label Y is reset to the new row before that row's centering offset is added.
            textPosOffsetToAccountForButtons.Y = buttonTextPos.Y;
            spriteBatch.Draw(bButton, buttonTextPos, Color.White);
            buttonStatusText = "Leave";

            buttonStatusTextDimensions = _smallFont.MeasureString(buttonStatusText);
            textPosOffsetToAccountForButtons.Y += (int)Math.Floor((bButton.Height - buttonStatusTextDimensions.Y) / 2);
            spriteBatch.DrawString(_smallFont, buttonStatusText, textPosOffsetToAccountForButtons, TextColor);

            readyStringHeight = (Math.Max((float)(bButton.Height), _smallFont.MeasureString(buttonStatusText).Y) + V_PADDING_BETWEEN_TEXT_LINES);
            buttonTextPos.Y += readyStringHeight;
            textPosOffsetToAccountForButtons.Y = buttonTextPos.Y;
            // Non-host slots get a sign-in or sign-out prompt, depending on whether the pad has a
            // signed-in gamer; the host gets the invite prompt instead.
            if (this.IsMultiplayerHost == false)
            {
               SignedInGamer signedInGamer = Gamer.SignedInGamers[LogicalGamer.GetPlayerIndex(this.LogicalGamerIndex.Value)];
               if (signedInGamer == null)
               {
                  spriteBatch.Draw(xButton, buttonTextPos, Color.White);
                  buttonStatusText = "Sign in";
               }
               else
               {
                  spriteBatch.Draw(guideButton, buttonTextPos, Color.White);
                  buttonStatusText = "Sign out";
               }
               buttonStatusTextDimensions = _smallFont.MeasureString(buttonStatusText);
               // Both the X and Guide icons are centered against the guide button's height.
               textPosOffsetToAccountForButtons.Y += (int)Math.Floor((guideButton.Height - buttonStatusTextDimensions.Y) / 2);
               spriteBatch.DrawString(_smallFont, buttonStatusText, textPosOffsetToAccountForButtons, TextColor);
            }
            else
            {
               spriteBatch.Draw(yButton, buttonTextPos, Color.White);
               String buttonStatusTextInvite = "Invite a Friend";

               buttonStatusTextDimensions = _smallFont.MeasureString(buttonStatusTextInvite);
               textPosOffsetToAccountForButtons.Y += (int)Math.Floor((guideButton.Height - buttonStatusTextDimensions.Y) / 2);
               spriteBatch.DrawString(_smallFont, buttonStatusTextInvite, textPosOffsetToAccountForButtons, TextColor);
            }
         }
      }

   }
}
