namespace Jalledex
{
	/// <summary>
	/// One purchase sent to the channel plugin.
	/// </summary>
	public class PayInfo
	{
		public float ProductPrice { get; set; }
		public string ProductName { get; set; }
		public int ProductCount { get; set; }
		public string ProductId { get; set; }
	}
}
