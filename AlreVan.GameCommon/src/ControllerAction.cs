/*
 * Names the controller actions as int-backed values numbered from zero.
 */
namespace AlreVan.GameCommon
{
	public enum ControllerAction : int
	{
		HardDrop = 0,
		Rotate = 1,
	}
}
