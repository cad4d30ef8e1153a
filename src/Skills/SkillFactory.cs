/*
 * Builds the Skill subclass that matches the template id of a SkillUserInfo and binds it to the
 * kart role.
 */
namespace Jalledex.Skills
{
	public static class SkillFactory
	{
		public static Skill CreateSkill(SkillUserInfo skillUserInfo, KartRole kartRole)
		{
			Skill skill = null;
			switch((SkillType)skillUserInfo.template.templateId)
			{
			case SkillType.EldestBrother:
				skill = new EldestBrother ();
				break;
			case (SkillType.SixthBorther):
				skill = new SixthBorther();
				break;
			case SkillType.SeventhBrother:
				skill = new SeventhBrother ();
				break;
			case SkillType.GreatGrandfather:
				skill = new GreatGrandfather ();
				break;
			case SkillType.Pangolins:
				skill = new Pangolins ();
				break;
			case SkillType.Centipede:
				skill = new Centipede ();
				break;
			case SkillType.Scorpion:
				skill = new Scorpion ();
				break;
			case SkillType.Snake:
				skill = new Snake ();
				break;
			case SkillType.Carving:
				skill = new Carving ();
                break;
			}
			// An id with no matching case leaves skill null, so null is returned unbound and
			// callers must handle it.
			if (skill != null)
				skill.SetData (kartRole, skillUserInfo);
			return skill;
		}
	}
}
