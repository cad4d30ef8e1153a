using System.Collections;
using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// An offer of the "wonderful activity" page, a row of WonderfulActivityDB. Buying it grants
	/// giftItems, flat pairs of (reward adapter id, count) as in ItemAdapterManager.
	/// </summary>
	public class ActivityTemplate
	{
		public int templateId;
		public string name;
		public int price;
		public bool canBuyRepeatedly;
		public string bgPath;
		public string iconPath;
		public int[] giftItems;

		public Sprite bgSprite;
		public Sprite iconSprite;

		/// <summary>
		/// The sprites load asynchronously, so they stay null until their coroutines end.
		/// </summary>
		public void CheckForLoaded()
		{
			if (giftItems != null && giftItems.Length % 2 != 0)
			{
				throw new System.Exception("活动奖励配置错误　templateId = " + templateId);
			}
			if (!string.IsNullOrEmpty(bgPath) || !string.IsNullOrEmpty(iconPath))
			{
				Singleton<Engine>.Instance.StartCoroutine(LoadSprites());
			}
		}

		IEnumerator LoadSprites()
		{
			if (!string.IsNullOrEmpty(bgPath))
			{
				var op = AssetManager.LoadResourceAsync(bgPath, typeof(Sprite));
				yield return Singleton<Engine>.Instance.StartCoroutine(op);
				bgSprite = op.Asset as Sprite;
			}
			if (!string.IsNullOrEmpty(iconPath))
			{
				var op = AssetManager.LoadResourceAsync(iconPath, typeof(Sprite));
				yield return Singleton<Engine>.Instance.StartCoroutine(op);
				iconSprite = op.Asset as Sprite;
			}
		}
	}
}
