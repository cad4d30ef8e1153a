namespace Jalledex
{
	/// <summary>
	/// The outcome of one lucky-box draw: the row drawn (0 when nothing was left) and the text
	/// that tells the player what was won.
	/// </summary>
	public class BingoOneResult
	{
		public int bingoTemplateId;
		public string tips = string.Empty;
	}
}
