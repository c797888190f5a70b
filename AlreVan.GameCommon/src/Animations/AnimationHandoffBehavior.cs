/*
 * Values for IAnimation.HandoffBehavior; Combine and SnapshotAndReplace match IAnimation methods.
 */
namespace AlreVan.GameCommon.Animations {
	public enum AnimationHandoffBehavior {
		Combine,
		Replace,
        SnapshotAndReplace,
        Append
	}
}
