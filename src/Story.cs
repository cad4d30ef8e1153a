namespace Jalledex
{
	/// <summary>
	/// One line of a story dialogue, said by a driver in a car; roleId 0 is the player's own
	/// driver and car.
	/// </summary>
	public class Story
	{
		public int roleId;
		public int carId;
		public string content;
	}
}
