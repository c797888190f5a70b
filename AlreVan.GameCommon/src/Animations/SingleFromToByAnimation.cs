using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace AlreVan.GameCommon.Animations
{
   /// <summary>
   /// An animation that holds (Single) values.
   /// </summary>
   public class SingleFromToByAnimation
      : FromToByAnimation<float, SingleFromToByAnimation>
   {
      /// <summary>
      /// Gets the animation value traits defining the behavior of the animation.
      /// </summary>
      public override IAnimationValueTraits<float> Traits
      {
         get { return traits; }
      }

      static IAnimationValueTraits<float> traits =
         new SingleAnimationValueTraits();

      /// <summary>
      /// Marked Obsolete to warn against direct construction.
      /// </summary>
      [Obsolete]
      public SingleFromToByAnimation() { }
   }
}
