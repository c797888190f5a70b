/*
 * A ScreenLayer with no behavior of its own: it passes its screen to the base and adds the
 * background and loading-screen interfaces.
 */
using AlreVan.GameCommon.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon
{
   public class BackgroundLayer : ScreenLayer, IBackgroundLayer, IScreenLayer, ILoadDuringLoadingScreen
   {
      public BackgroundLayer(IScreen screen)
         : base(screen)
      {
      }
   }
}
