/*
 * Defines the data sent when a player leaves a lobby slot, and an abstract lobby slot that tracks
 * readiness and occupancy and draws a centered picture-and-name tile. Readiness comes from the
 * attached NetworkGamer when the slot is occupied and has one, and from a local flag otherwise.
 * Subclasses supply the name, the picture and how to refresh from a session. Draw loads the fonts
 * and button textures on first use, then records playerNamePos and nameSize so subclasses can draw
 * more lines below the name.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using AlreVan.GameCommon;

namespace AlreVan.GameCommon.Lobbies
{
   /// <summary>
   /// Built by the slot before its occupied flag is cleared, so the tag can still be read from the
   /// slot at that moment.
   /// </summary>
   public class PlayerLeftSlotArgs : EventArgs
   {
      /// <summary>
      /// Only valid if the LobbyPlayerSlot this event is coming from IsOccupied.
      /// </summary>
      public string GamerTagOfPlayerThatLeft { get; private set; }

      public PlayerLeftSlotArgs(string gamerTagOfPlayerThatLeft)
      {
         this.GamerTagOfPlayerThatLeft = gamerTagOfPlayerThatLeft;
      }
   }


   /// <summary>
   /// One player's place in a lobby screen; subclasses decide where the name and picture come from
   /// and how the slot follows a network session.
   /// </summary>
   public abstract class LobbyPlayerSlot
   {
      /// <summary>
      /// Allows a lobby to know what index tied to this slot, for things like profiles & saved settings.
      /// </summary>
      public LogicalGamerIndex? LogicalGamerIndex { get; set; }

      /// <summary>
      /// Attached through SetNetworkGamer; on an occupied slot it becomes the source of readiness.
      /// </summary>
      private NetworkGamer _networkGamer;

      /// <summary>
      /// Shows up in the Player's name area if there isn't a gamer name tag available
      /// </summary>
      public Color TextColor { get; set; }

      #region Readiness

      /// <summary>
      /// Readiness used whenever the slot is empty or has no network gamer attached.
      /// </summary>
      private bool _isReady;

      public bool IsReady
      {
         get
         {
            if (IsOccupied && _networkGamer != null)
            {
               return _networkGamer.IsReady;
            }
            else
            {
               return _isReady;
            }
         }
         set
         {
            // Only a local gamer in a session still in the Lobby state is updated through the
            // network gamer; in every other case the value goes to _isReady.
            if (IsOccupied && _networkGamer != null && _networkGamer.Session.SessionState == NetworkSessionState.Lobby && _networkGamer.IsLocal)
            {
               _networkGamer.IsReady = value;
            }
            else
            {
               _isReady = value;
            }
         }
      }
      #endregion

      #region Occupation

      /// <summary>
      /// Virtual so a subclass can do extra work, such as loading the player's details, when
      /// occupancy changes.
      /// </summary>
      public virtual bool IsOccupied { get; set; }
      #endregion
      public LobbyPlayerSlot()
      {
         this.LogicalGamerIndex = null;
         this.IsReady = false;
         // IsOccupied is virtual, so this assignment runs a subclass's setter before the subclass
         // constructor body has run.
         this.IsOccupied = false;
         this._networkGamer = null;
         TextColor = Color.Gray;
      }

      /// <summary>
      /// Useful for things with networking.  Override this as an opportunity - call the base first.
      /// </summary>
      public virtual void SetNetworkGamer(NetworkGamer networkGamer)
      {
         _networkGamer = networkGamer;
      }

      /// <summary>
      /// Useful for things with networking.
      /// </summary>
      public NetworkGamer GetNetworkGamer()
      {
         return _networkGamer;
      }

      /// <summary>
      /// Loads the two fonts and five controller-button textures used by Draw and by subclass
      /// drawing; Draw calls it if either font is still null.
      /// </summary>
      public virtual void LoadContent()
      {
         _normalFont = MotiveUtil.LoadContent<SpriteFont>("Fonts/GillSansBold32");
         _smallFont = MotiveUtil.LoadContent<SpriteFont>("Fonts/GillSansBold24");

         aButton = MotiveUtil.LoadContent<Texture2D>("Textures/xboxControllerButtonA_40");
         bButton = MotiveUtil.LoadContent<Texture2D>("Textures/xboxControllerButtonB_40");
         xButton = MotiveUtil.LoadContent<Texture2D>("Textures/xboxControllerButtonX_40");
         yButton = MotiveUtil.LoadContent<Texture2D>("Textures/xboxControllerButtonY_40");
         guideButton = MotiveUtil.LoadContent<Texture2D>("Textures/xboxControllerGuide_40");

      }

      public abstract void RefreshSlot(NetworkSession currentNetworkSession);

      /// <summary>
      /// A slot blocks leaving the lobby only when it is tied to a gamer index and is occupied.
      /// </summary>
      public virtual bool IsPreventingBackingOutOfLobby()
      {
         return LogicalGamerIndex.HasValue == true && IsOccupied == true;
      }

      public abstract string GetPlayerName();

      /// <summary>
      /// Only use this if this player slot represents a Gamer.
      /// </summary>
      public virtual string GetGamerTag()
      {
         return null;
      }

      protected SpriteFont _normalFont;
      protected SpriteFont _smallFont;
      protected Texture2D aButton;
      protected Texture2D bButton;
      protected Texture2D xButton;
      protected Texture2D yButton;
      protected Texture2D guideButton;

      /// <summary>
      /// Pixel gaps between the gamer picture and the name, and between stacked text lines.
      /// </summary>
      protected int H_PADDING_AFTER_GAMERPIC = 10;
      protected int V_PADDING_BETWEEN_TEXT_LINES = 5;

      /// <summary>
      /// Written by every Draw call so subclasses that draw after the base can place their lines
      /// under the name.
      /// </summary>
      protected Vector2 playerNamePos;
      protected Vector2 nameSize;
      /// <summary>
      /// Content path of the picture used when a gamer's own picture isn't available.
      /// </summary>
      protected string defaultAvatarFilename = "Textures/64px-Nuvola_person_icon";

      public virtual void Update(GameTime gameTime)
      {

      }

      public abstract Texture2D GetGamerPicture();


      /// <summary>
      /// Places the picture and name side by side inside boundingRectangle, centered both ways, and
      /// switches to the smaller font if the normal one doesn't fit.
      /// </summary>
      public virtual void Draw(RelativeSpriteBatch spriteBatch, Rectangle boundingRectangle, GameTime gameTime)
      {
         if (_normalFont == null || _smallFont == null)
         {
            LoadContent();
         }

         Texture2D tilePic = GetGamerPicture();
         string playerName = GetPlayerName();

         SpriteFont _font = _normalFont;
         nameSize = _normalFont.MeasureString(playerName);
         float sumWidth = tilePic.Width + H_PADDING_AFTER_GAMERPIC + nameSize.X;
         // Example: a 64-wide picture, 10 padding and a 300-wide name give 374; in a 350-wide box
         // that overflows, so the name is measured again in the small font.
         if (sumWidth > boundingRectangle.Width)
         {
            _font = _smallFont;
            nameSize = _font.MeasureString(playerName);
            sumWidth = tilePic.Width + H_PADDING_AFTER_GAMERPIC + nameSize.X;
         }

         int xPadding;
         // If even the small font overflows, the pair is left-aligned with no padding and can run
         // past the right edge.
         if (sumWidth > boundingRectangle.Width)
         {
            xPadding = 0;
         }
         else
         {
            // Example: a box 400 wide and a sumWidth of 374 give floor(26 / 2) = 13 pixels of left
            // padding.
            xPadding = (int)Math.Floor((boundingRectangle.Width - sumWidth) / 2);
         }

         int yPadding;
         // Vertical centering uses the taller of picture and name; yPadding goes negative when the
         // pair is taller than the box.
         double pairHeight = Math.Max(tilePic.Height, nameSize.Y);
         yPadding = (int)Math.Floor((boundingRectangle.Height - pairHeight) / 2);
         Rectangle bigPic = new Rectangle(boundingRectangle.X + xPadding, boundingRectangle.Y + yPadding, tilePic.Width, tilePic.Height);
         spriteBatch.Draw(tilePic, bigPic, Color.White);

         xPadding += tilePic.Width + H_PADDING_AFTER_GAMERPIC; //avoid doubling up the x padding, only using it for the text from here on out

         //now the player's name is drawn
         playerNamePos = new Vector2(boundingRectangle.X + xPadding, boundingRectangle.Y + yPadding);
         spriteBatch.DrawString(_font, playerName, playerNamePos, TextColor);

         // The status line sits one line gap below the name, using the height of whichever font
         // the name was drawn in.
         if (IsOccupied && IsReady)
         {
            Vector2 statusPos = playerNamePos;
            statusPos.Y += ( nameSize.Y + V_PADDING_BETWEEN_TEXT_LINES );
            spriteBatch.DrawString(_smallFont, "Ready", statusPos, TextColor);
         }
      }
   }
}
