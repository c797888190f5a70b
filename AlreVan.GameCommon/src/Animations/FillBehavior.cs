/*
 * Type of IAnimation.FillBehavior, with four choices: Hold, Apply, Stop, Loop.
 */
namespace AlreVan.GameCommon.Animations {
    public enum FillBehavior {
        Hold,
        Apply,
        Stop,
        Loop
    }
}
