/*
 * Follow modes. The scene gives the split rigs Average and the linked rig Extents.
 */
namespace Game
{
	public enum FollowType
	{
		Average,
		Extents
	}
}
