// ReSharper disable once CheckNamespace
// Intentionally left in the same namespace as the original project file to "upgrade" it to the new XNA 4.0 Framework
namespace AlreVan.GameCommon.Animations
{
    /// <summary>
    /// Output equals Time cubed. For example, 0.5 eases in to 0.125.
    /// </summary>
    public class CubicEase : EasingFunction
    {
        protected override float EaseIn(float Time)
        {
            return Time * Time * Time;
        }
    }
}
