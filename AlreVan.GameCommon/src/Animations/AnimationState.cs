/*
 * Values returned by IAnimation<T>.GetState and by ITimelineInstance.State.
 */
namespace AlreVan.GameCommon.Animations {
	public enum AnimationState {
		WaitingToStart,
		Stopped,
		Delayed,
		Playing,
		Filling,
    }
}
