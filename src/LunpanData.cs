using System;
using System.Collections.Generic;

namespace Jalledex
{
	/// <summary>
	/// The roulette: one spin a day; the slot won is granted and the day's spin recorded.
	/// </summary>
	public class LunpanData : LoadfinishedCall
	{
		/// <summary>
		/// The slots in wheel order; slot i (1-based) is AllTemplateList[i - 1].
		/// </summary>
		public List<LunpanTemplate> AllTemplateList = new List<LunpanTemplate>();

		/// <summary>
		/// 1-based slot numbers, each as many times as its weight, to draw a spin from.
		/// </summary>
		public List<int> AllIndexList = new List<int>();

		/// <summary>
		/// The day (yyyymmdd) of the last spin.
		/// </summary>
		[Serialize]
		public int lastUsedDate;

		public void OnLoaded()
		{
			AllTemplateList.Clear();
			AllIndexList.Clear();
			ExcelDatabase db = Singleton<GameAssetMgr>.Instance.lunpanDB;
			foreach (int id in db.GetKeys())
			{
				LunpanTemplate template = db.GetRow<LunpanTemplate>(id);
				template.CheckForLoaded();
				AllTemplateList.Add(template);
				for (int i = 0; i < template.weight; i++)
				{
					AllIndexList.Add(AllTemplateList.Count);
				}
			}
		}

		static int Today()
		{
			DateTime today = DateTime.Today;
			return today.Year * 10000 + today.Month * 100 + today.Day;
		}

		public bool CanUseLunpan()
		{
			return lastUsedDate != Today();
		}

		/// <summary>
		/// Grants the slot won and uses up today's spin.
		/// </summary>
		public void OpenReward(LunpanTemplate temp)
		{
			lastUsedDate = Today();
			if (temp.itemData != null)
			{
				Account.Instance.item.AddItem(temp.itemData.typeEnum, temp.itemData.count);
			}
			if (temp.currencyData != null)
			{
				Account.Instance.currency.AddMoney(temp.currencyData.typeEnum, temp.currencyData.count);
			}
			if (temp.chipsData != null)
			{
				Account.Instance.car.AddChips(temp.chipsData.templateId, temp.chipsData.number);
			}
		}
	}
}
