namespace Jalledex
{
	/// <summary>
	/// Goods sold in the race shop, by item templateId.
	/// </summary>
	public enum ShopType
	{
		EmpBomb = (int)ItemType.SkillBook,
	}
}
