namespace Jalledex
{
	/// <summary>
	/// A row of ShopDB: currency packs (type = the CurrencyType / UIShop.PageType page, count of
	/// it) and gift packs (type 5, giftItems). priceType is the CurrencyType paid with; 0 or less
	/// means real money through the channel plugin (productId).
	/// </summary>
	public class ShopTemplate
	{
		public int templateId;
		public string name;
		public string iconPath;
		public string bgPath;
		public int type;
		public int count;
		public int priceType;
		public float price;
		/// <summary>
		/// How many times it may be bought; below 0 is unlimited.
		/// </summary>
		public int buyCount;
		public string productId;
		/// <summary>
		/// Flat pairs of (reward adapter id, count), see ItemAdapterManager.
		/// </summary>
		public int[] giftItems;
	}
}
