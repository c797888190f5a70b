/*
 * A background layer that fills the screen with one color by stretching a tinted 1x1 white texture
 * over a rectangle the size of the back buffer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using AlreVan.GameCommon;

namespace AlreVan.GameCommon.Screens.ScreenLayers
{
   public class SolidColorBackgroundLayer : BackgroundLayer
   {
      private Color _bgColor;
      private Texture2D _pixelTexture;
      /// <summary>
      /// Captured once in the constructor, so later changes to the back buffer size are not picked
      /// up.
      /// </summary>
      private Rectangle _entireScreen;

      public SolidColorBackgroundLayer(IScreen screen, Color bgColor)
         : base (screen)
      {
         this._bgColor = bgColor;
         this._entireScreen = new Rectangle(
            0,
            0,
            GameBase.GraphicsDevice.PresentationParameters.BackBufferWidth,
            GameBase.GraphicsDevice.PresentationParameters.BackBufferHeight);
      }

      public override void LoadContent_DuringLoadingScreen()
      {
         base.LoadContent_DuringLoadingScreen();

         // White multiplied by the _bgColor tint at draw time gives exactly the solid color.
         _pixelTexture = new Texture2D(GameBase.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
         _pixelTexture.SetData<Color>(new Color[] { Color.White });
      }

      public override void Draw(GameTime gameTime, AlreVan.GameCommon.RelativeSpriteBatch spriteBatch)
      {
         base.Draw(gameTime, spriteBatch);

         // Nothing is drawn until LoadContent_DuringLoadingScreen has created the texture.
         if (_pixelTexture != null)
         {
            spriteBatch.Draw(_pixelTexture, _entireScreen, _bgColor);
         }

      }
   }
}
