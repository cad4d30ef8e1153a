using System.Collections;
using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// A slot of the roulette, a row of LunpanDB, in wheel order. type and script as in
	/// LuckyTemplate: "道具" (item), "货币" (currency) or "碎片" (car chips), with "id*count".
	/// weight is how many chances the slot has in a spin.
	/// </summary>
	public class LunpanTemplate
	{
		public int templateId;
		public string type;
		public string script;
		public int weight = 1;

		public CurrencyStruct currencyData;
		public ItemStruct itemData;
		public IdCountStruct chipsData;
		public Sprite icon;

		public void CheckForLoaded()
		{
			if (weight < 0)
			{
				throw new System.Exception("权重配置错误　templateId = " + templateId);
			}

			string[] strs = script.Split('*');
			int id = int.Parse(strs[0]);
			int count = int.Parse(strs[1]);
			if (count < 1)
			{
				throw new System.Exception("数量不能小于1　templateId = " + templateId);
			}

			if (type == "道具")
			{
				itemData = new ItemStruct();
				itemData.typeEnum = (ItemType)id;
				itemData.count = count;
				if (itemData.GetTemplate() == null)
				{
					throw new System.Exception("道具不存在　templateId = " + templateId);
				}
				icon = Singleton<GameAssetMgr>.Instance.gameConfig.itemIcons[id];
			}
			else if (type == "货币")
			{
				currencyData = new CurrencyStruct();
				currencyData.typeEnum = (CurrencyType)id;
				currencyData.count = count;
				if (currencyData.typeEnum.ToString() == id + string.Empty)
				{
					throw new System.Exception("货币类型不存在　templateId = " + templateId);
				}
				icon = CurrencyTool.getMoneyIconSprite(currencyData.typeEnum);
			}
			else if (type == "碎片")
			{
				chipsData = new IdCountStruct();
				chipsData.templateId = id;
				chipsData.number = count;
				var carTemp = Singleton<GameAssetMgr>.Instance.carDB.GetRow<CarTemplate>(id);
				if (carTemp == null)
				{
					throw new System.Exception("汽车类型不存在　templateId = " + templateId);
				}
				// The icon loads asynchronously, so it stays null until the coroutine finishes.
				Singleton<Engine>.Instance.StartCoroutine(LoadSprite(carTemp.chipsIconPath));
			}
			else
			{
				throw new System.Exception("类型不存在　templateId = " + templateId);
			}
		}

		IEnumerator LoadSprite(string path)
		{
			var op = AssetManager.LoadResourceAsync(path, typeof(Sprite));
			yield return Singleton<Engine>.Instance.StartCoroutine(op);
			icon = op.Asset as Sprite;
		}

		public int GetCount()
		{
			if (itemData != null)
			{
				return itemData.count;
			}
			else if (currencyData != null)
			{
				return currencyData.count;
			}
			else if (chipsData != null)
			{
				return chipsData.number;
			}
			return 0;
		}
	}
}
