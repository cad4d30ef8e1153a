namespace Jalledex
{
	/// <summary>
	/// Item kinds. A real item's value is its ItemDB templateId, and GameConfig.items, itemIcons
	/// and itemAudioPaths are indexed by these values.
	/// </summary>
	public enum ItemType
	{
		None = 0,
		DaoDan = 1,
		ShuiDan = 2,
		DanQi = 3,
		HuZhao = 4,
		TuoLuo = 5,
		SkillBook = 6,
		IceFireMaxItem = 7,
		Gold = 8,
		Random = 9,
		// A scene pickup of type Random is the item that rolls; both names are the same value.
		RandomItem = Random,
	}
}
