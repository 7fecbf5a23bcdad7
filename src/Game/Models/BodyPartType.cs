/*
 * Three knight body sections. Each part object is named after its value, such as "Upper Body".
 */
namespace Game
{
	public enum BodyPartType
	{
		Upper,
		Mid,
		Lower
	}
}
