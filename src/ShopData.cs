using System.Collections.Generic;

namespace Jalledex
{
	/// <summary>
	/// Purchase records of the shop rows.
	/// </summary>
	public class ShopData
	{
		[Serialize]
		public List<ShopUserInfo> shopInfos = new List<ShopUserInfo>();

		/// <summary>
		/// A lookup that misses creates and stores the entry.
		/// </summary>
		public ShopUserInfo GetShopUserInfo(int templateId)
		{
			for (int i = 0; i < shopInfos.Count; i++)
			{
				if (shopInfos[i].templateId == templateId)
				{
					return shopInfos[i];
				}
			}
			ShopUserInfo info = new ShopUserInfo();
			info.templateId = templateId;
			shopInfos.Add(info);
			return info;
		}
	}
}
