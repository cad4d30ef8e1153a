namespace Jalledex
{
	/// <summary>
	/// What the player has bought of one shop row ("buyCount" is notified).
	/// </summary>
	public class ShopUserInfo : PropObserver
	{
		[Serialize]
		public int templateId;

		[Serialize]
		protected int buyCount_;

		public int buyCount
		{
			get { return buyCount_; }
			set { buyCount_ = value; NotifyPropChanged("buyCount", value); }
		}
	}
}
