/*
 * A menu option bound to a game setting: a caller-supplied delegate copies the current setting
 * into the option at construction and whenever Refresh is called. This base turns on the hover
 * highlight and leaves value drawing and input to subclasses.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon.Menus
{
   public class GameSettingMenuOption : MenuOption
   {
      public delegate void RefreshValueFromSettings(GameSettingMenuOption gameSettingMenuOptionReference);
      private RefreshValueFromSettings _refreshValueFromSettingsDelegate;

      public virtual bool HasTextures
      {
         get
         {
            return false;
         }
      }

      public GameSettingMenuOption(RefreshValueFromSettings refreshValueFromSettingsDelegate) : base()
      {
         _refreshValueFromSettingsDelegate = refreshValueFromSettingsDelegate;
         drawHoverHighlight = true;
         // This runs before any subclass constructor body, so the delegate must not rely on fields
         // that body sets.
         Refresh();
      }

      protected override void LoadContent()
      {
         base.LoadContent();
      }

      public virtual int GetExampleTextureHeight()
      {
         return 0;
      }

      public void Refresh()
      {
         _refreshValueFromSettingsDelegate(this);
      }

      public virtual void Draw(RelativeSpriteBatch relativeSpriteBatch, Rectangle boundaries, SpriteFont font)
      {
         base.Draw(relativeSpriteBatch, boundaries);
      }

      public virtual void Update(GameTime gameTime, PlayerIndex playerWithControl)
      {
      }
   }
}
