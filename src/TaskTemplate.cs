namespace Jalledex
{
	/// <summary>
	/// A task row: counts the game event eventName (an EventDefine name) up to condition, then pays
	/// money of moneyType. Each event adds 1, except consumeDiamond, which adds the diamonds spent.
	/// </summary>
	public class TaskTemplate
	{
		public int templateId;
		public string name;
		public string desc;
		/// <summary>
		/// Item whose icon is shown; below 0 the icon is loaded from iconPath.
		/// </summary>
		public int itemId = -1;
		public string iconPath;
		public int moneyType;
		public int money;
		public int condition;
		public string eventName;

		public CurrencyType moneyTypeEnum
		{
			get { return (CurrencyType)moneyType; }
		}
	}
}
