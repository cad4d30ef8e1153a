namespace Jalledex
{
	/// <summary>
	/// A dialogue played before a race (LevelTemplate.storyId), a row of StoryDialogue. The storys
	/// cell is a JSON array: [{"roleId":0,"carId":0,"content":"..."}, ...].
	/// </summary>
	public class StoryDialogueTemplate
	{
		public int templateId;
		public Story[] storys;
	}
}
