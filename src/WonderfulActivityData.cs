using System.Collections.Generic;

namespace Jalledex
{
	/// <summary>
	/// The offers of WonderfulActivityDB and which of them the player has bought.
	/// </summary>
	public class WonderfulActivityData : LoadfinishedCall
	{
		public List<ActivityTemplate> AllTemplateList = new List<ActivityTemplate>();
		public Dictionary<int, ActivityTemplate> AllTemplateMap = new Dictionary<int, ActivityTemplate>();

		[Serialize]
		public List<int> buyedIds = new List<int>();

		public void OnLoaded()
		{
			AllTemplateList.Clear();
			AllTemplateMap.Clear();
			ExcelDatabase db = Singleton<GameAssetMgr>.Instance.wonderfulActivityDB;
			foreach (int id in db.GetKeys())
			{
				ActivityTemplate template = db.GetRow<ActivityTemplate>(id);
				template.CheckForLoaded();
				AllTemplateList.Add(template);
				AllTemplateMap[template.templateId] = template;
			}
		}

		public bool isBuyed(int templateId)
		{
			return buyedIds.Contains(templateId);
		}

		/// <summary>
		/// Records the purchase and grants the offer's contents.
		/// </summary>
		public void notifyBuyed(ActivityTemplate template)
		{
			if (!buyedIds.Contains(template.templateId))
			{
				buyedIds.Add(template.templateId);
			}
			if (template.giftItems != null)
			{
				for (int i = 0; i + 1 < template.giftItems.Length; i += 2)
				{
					ItemAdapterManager.RewardItemAdapter(template.giftItems[i], template.giftItems[i + 1]);
				}
			}
		}
	}
}
