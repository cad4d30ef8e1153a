using UnityEngine;

namespace Jalledex
{
    /// <summary>
    /// Event name constants; the string values are the names that get sent, so renaming a
    /// constant's value changes the event.
    /// </summary>
    public class AnalyticsDefine
    {
		/// <summary>
		/// 点击开始游戏按键
		/// </summary>
		public const string Sys_PressStartGame = "Sys_PressStartGame";

		/// <summary>
		/// 签到
		/// </summary>
		public const string Sys_SignDaily = "Sys_SignDaily";

		/// <summary>
		/// 打开幸运夺宝
		/// </summary>
		public const string Sys_OpenLuckyTreasure = "Sys_OpenLuckyTreasure";

		/// <summary>
		/// 进行1次幸运夺宝需求钻石
		/// </summary>
		public const string Sys_OpenLucky10Diamond = "Sys_OpenLucky10Diamond";

		/// <summary>
		/// 进行10次幸运夺宝需求钻石
		/// </summary>
		public const string Sys_OpenLucky90Diamond = "Sys_OpenLucky90Diamond";

		/// <summary>
		/// 进行每日挑战UI
		/// </summary>
		public const string Sys_EnterEveryDayChannengeUI = "Sys_EnterEveryDayChannengeUI";

		/// <summary>
		/// 进行每日挑战
		/// </summary>
		public const string Sys_EnterEveryDayChannengeMatch = "Sys_EnterEveryDayChannengeMatch";

		/// <summary>
		/// 1star
		/// </summary>
		public const string Sys_GetEveryDayChannenge1Star = "Sys_GetEveryDayChannenge1Star";

		/// <summary>
		/// Events for reaching two and three stars in the daily challenge.
		/// </summary>
		public const string Sys_GetEveryDayChannenge2Star = "Sys_GetEveryDayChannenge2Star";

		public const string Sys_GetEveryDayChannenge3Star = "Sys_GetEveryDayChannenge3Star";

		/// <summary>
		/// 获得的金币
		/// </summary>
		public const string Item_GetGold = "Item_GetGold";

		/// <summary>
		/// 获得的钻石
		/// </summary>
		public const string Item_GetDiamond = "Item_GetDiamond";

		/// <summary>
		/// 通过金币购买的道具
		/// </summary>
		public const string Item_BuyGold = "Item_BuyGold";

		/// <summary>
		/// 通过钻石购买的道具
		/// </summary>
		public const string Item_BuyDiamond = "Item_BuyDiamond";

		/// <summary>
		/// 通过金币消耗的金币
		/// </summary>
		public const string Item_ConsumeGold = "Item_ConsumeGold";

		/// <summary>
		/// 通过钻石消耗
		/// </summary>
		public const string Item_ConsumeDiamond = "Item_ConsumeDiamond";

		/// <summary>
		/// 手动升级车子类型
		/// </summary>
		public const string Item_UpgradeCar = "Item_UpgradeCar";

		/// <summary>
		/// 手动升级人物
		/// </summary>
		public const string Item_UpgradeRole = "Item_UpgradeRole";
	}
}
