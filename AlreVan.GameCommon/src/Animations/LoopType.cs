/*
 * Three looping directions: forward, backward, or bounce.
 */
namespace AlreVan.GameCommon.Animations {
	public enum LoopType {
		Forward,
		Backward,
		Bounce
	}
}
