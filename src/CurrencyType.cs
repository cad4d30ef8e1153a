namespace Jalledex
{
	/// <summary>
	/// Currencies of the account. Heart, Gold and Diamond share their numbers with UIShop.PageType,
	/// and GameConfig.currencyNames/currencyIcons are indexed by these values (slot 0 is unused).
	/// </summary>
	public enum CurrencyType
	{
		Star = 1,
		Heart = 2,
		Gold = 3,
		Diamond = 4,
	}
}
