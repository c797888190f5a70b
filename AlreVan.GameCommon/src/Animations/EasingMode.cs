/*
 * Three easing choices: ease in, ease out, or both.
 */
namespace AlreVan.GameCommon.Animations {
    public enum EasingMode {
        EaseIn,
        EaseOut,
        EaseInOut
    }
}
