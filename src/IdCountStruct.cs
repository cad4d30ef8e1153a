namespace Jalledex
{
	/// <summary>
	/// A template id with a count, e.g. the chips of one car.
	/// </summary>
	public class IdCountStruct
	{
		public int templateId;
		public int number;
	}
}
