namespace Jalledex
{
	/// <summary>
	/// The skill classes; each value is the SkillDB templateId of that skill.
	/// </summary>
	public enum SkillType
	{
		EldestBrother = 1,
		SixthBorther = 2,
		SeventhBrother = 3,
		GreatGrandfather = 4,
		Pangolins = 5,
		Centipede = 6,
		Scorpion = 7,
		Snake = 8,
		Carving = 9,
	}
}
