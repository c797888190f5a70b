/*
 * Base for a menu entry with enabled and hovered state, delegates run on hover, hover-out and
 * selection, and a hover highlight texture drawn over its bounds. By default, hovering just sets
 * and clears IsHovered.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon.Menus
{
   public abstract class MenuOption
   {
      //These all get ignored if you use the constructor which doesn't set both these
      public delegate void OnHover();
      private OnHover onHoverHandler;
      public delegate void OnHoverOut();
      private OnHoverOut onHoverOutHandler;

      public delegate void OnSelected();
      private OnSelected onSelectedHandler;

      public bool IsEnabled
      {
         get;
         set;
      }

      public bool IsHovered
      {
         get;
         private set;
      }
      private Texture2D hoverTexture;
      public bool drawHoverHighlight = false;

      public MenuOption()
      {
         IsEnabled = true;
         IsHovered = false;
         this.onHoverHandler = DefaultHoverHandler;
         this.onHoverOutHandler = DefaultHoverOutHandler;
         this.onSelectedHandler = null;
      }

      public MenuOption(OnSelected onSelectedDelegate)
      {
         IsEnabled = true;
         this.onHoverHandler = DefaultHoverHandler;
         this.onHoverOutHandler = DefaultHoverOutHandler;
         this.onSelectedHandler = onSelectedDelegate;
      }

      /// <summary>
      /// A custom hover delegate replaces the default, so IsHovered stays false unless that
      /// delegate calls DefaultHoverHandler; hovering out still clears it.
      /// </summary>
      public MenuOption(OnSelected onSelectedDelegate, OnHover onHoverDelegate)
      {
         IsEnabled = true;
         this.onHoverHandler = onHoverDelegate;
         this.onHoverOutHandler = DefaultHoverOutHandler;
         this.onSelectedHandler = onSelectedDelegate;
      }

      public void SetSelected()
      {
         if (this.IsEnabled)
         {
            onSelectedHandler();
         }
         //but ignore if it's disabled
      }

      public void SetHovered()
      {
         // Hover and hover-out run whatever IsEnabled is.
         onHoverHandler();
      }

      public void SetNotHovered()
      {
         onHoverOutHandler();
      }

      public void DefaultHoverHandler()
      {
         IsHovered = true;
      }

      public void DefaultHoverOutHandler()
      {
         IsHovered = false;
      }

      protected virtual void LoadContent()
      {
         hoverTexture = MotiveUtil.LoadContent<Texture2D>("Textures/menu_cursor_overlay");
      }

      public virtual void Draw(RelativeSpriteBatch relativeSpriteBatch, Rectangle boundaries)
      {
         // The texture is loaded on first draw through the virtual LoadContent; the
         // GameSettingMenuOption override calls the base, so the texture still loads there.
         if (this.hoverTexture == null)
         {
            LoadContent();
         }

         // The highlight is stretched over the whole bounds and drawn only when drawHoverHighlight
         // is set, which is false unless a subclass turns it on.
         if (IsHovered && drawHoverHighlight)
         {
            relativeSpriteBatch.Draw(hoverTexture, boundaries, Color.White);
         }
      }
   }
}
