using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// Feature switches, read from SwitchDB (OnInitSwitch) and from the channel's "control" map
	/// (OnRecvSwitch), which overrides the table. A gift key ("1", "2", ... the places the game
	/// offers a gift) holds the ShopDB rows it offers, e.g. "12,13": the offer shown is the row at
	/// the key's gift index, which GiftIndexPlusPlus moves on (kept in PlayerPrefs). An empty value
	/// or "0" turns the offer off. "unlockCar" set to 1 lets the garage open on a car to unlock.
	/// </summary>
	public static class SwitchDefine
	{
		public const string UnlockCarKey = "unlockCar";
		const string GiftIndexKey = "GiftIndex_";

		static readonly Dictionary<string, string> tableSwitches = new Dictionary<string, string>();
		static readonly Dictionary<string, string> remoteSwitches = new Dictionary<string, string>();

		/// <summary>
		/// Reads SwitchDB; called once the tables are loaded.
		/// </summary>
		public static void OnInitSwitch()
		{
			tableSwitches.Clear();
			ExcelDatabase db = Singleton<GameAssetMgr>.Instance.switchDB;
			foreach (int id in db.GetKeys())
			{
				SwitchTemplate row = db.GetRow<SwitchTemplate>(id);
				tableSwitches[row.key] = row.value;
			}
		}

		/// <summary>
		/// Switches sent by the channel.
		/// </summary>
		public static void OnRecvSwitch(Dictionary<string, string> kv)
		{
			foreach (KeyValuePair<string, string> pair in kv)
			{
				remoteSwitches[pair.Key] = pair.Value;
			}
		}

		/// <summary>
		/// The value of a switch, or null when nothing sets it.
		/// </summary>
		static string GetSwitch(string key)
		{
			string value;
			if (remoteSwitches.TryGetValue(key, out value) || tableSwitches.TryGetValue(key, out value))
			{
				return value;
			}
			return null;
		}

		static bool IsSwitchOn(string key)
		{
			string value = GetSwitch(key);
			if (value == null)
			{
				return false;
			}
			value = value.Trim();
			return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
		}

		public static bool IsSwitchUnlockCar
		{
			get { return IsSwitchOn(UnlockCarKey); }
		}

		static List<int> GetGiftIds(string key)
		{
			List<int> ids = new List<int>();
			string value = GetSwitch(key);
			if (string.IsNullOrEmpty(value))
			{
				return ids;
			}
			foreach (string part in value.Split(','))
			{
				int id;
				if (int.TryParse(part.Trim(), out id) && id > 0)
				{
					ids.Add(id);
				}
			}
			return ids;
		}

		/// <summary>
		/// The shop row the gift key offers now, or null when the offer is off.
		/// </summary>
		public static ShopTemplate GetGift(string key)
		{
			List<int> ids = GetGiftIds(key);
			if (ids.Count == 0)
			{
				return null;
			}
			int index = PlayerPrefs.GetInt(GiftIndexKey + key, 0) % ids.Count;
			return Singleton<GameAssetMgr>.Instance.shopDB.GetRow<ShopTemplate>(ids[index]);
		}

		/// <summary>
		/// Moves the gift key on to its next offer.
		/// </summary>
		public static void GiftIndexPlusPlus(string key)
		{
			PlayerPrefs.SetInt(GiftIndexKey + key, PlayerPrefs.GetInt(GiftIndexKey + key, 0) + 1);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Opens the gift popup of this key and returns whether it opened; onResult then hears
		/// whether the gift was bought. Nothing opens when the offer is off or bought up to its
		/// limit; force opens it even when gifts are disabled in GameConfig.
		/// </summary>
		public static bool ShowGift(string key, Action<bool> onResult = null, bool force = false)
		{
			ShopTemplate gift = GetGift(key);
			if (gift == null)
			{
				return false;
			}
			if (gift.buyCount > 0 && Account.Instance.shop.GetShopUserInfo(gift.templateId).buyCount >= gift.buyCount)
			{
				return false;
			}
			return UIBuyGift.Open(gift, onResult, force);
		}
	}
}
