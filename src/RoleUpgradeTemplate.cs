/*
 * The currency type and price of one driver upgrade level.
 */
namespace Jalledex
{
	public class RoleUpgradeTemplate
	{
		// templateId = roleId*100+level
		public int templateId;
		public int curType;
		public int price;
	}
}
