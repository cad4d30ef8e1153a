using System.Collections.Generic;

namespace Jalledex
{
	/// <summary>
	/// The drivers the player owns and the one in use ("curRoleId" is notified).
	/// </summary>
	public class RoleData : PropObserver
	{
		[Serialize]
		protected int curRoleId = -1;

		/// <summary>
		/// Owned drivers only, in the order they were gained.
		/// </summary>
		[Serialize]
		public List<RoleUserInfo> roleInfos = new List<RoleUserInfo>();

		public int CurRoleId
		{
			get { return curRoleId; }
			set { curRoleId = value; NotifyPropChanged("curRoleId", value); }
		}

		/// <summary>
		/// Null when the player does not own this driver.
		/// </summary>
		public RoleUserInfo GetRoleUserInfo(int id)
		{
			for (int i = 0; i < roleInfos.Count; i++)
			{
				if (id == roleInfos[i].id)
				{
					return roleInfos[i];
				}
			}
			return null;
		}

		/// <summary>
		/// The driver in use; with none chosen (or one not owned), the first owned driver.
		/// </summary>
		public RoleUserInfo GetCurRoleUserInfo()
		{
			RoleUserInfo info = GetRoleUserInfo(curRoleId);
			if (info == null && roleInfos.Count > 0)
			{
				info = roleInfos[0];
				curRoleId = info.id;
			}
			return info;
		}

		public void AddRole(int roleTemplateId)
		{
			if (GetRoleUserInfo(roleTemplateId) != null) return;   //角色已经获得了，直接返回
			if (GameAssetMgr.Instance.roleDB.GetRow<RoleTemplate>(roleTemplateId) == null)
			{
				UIConfirmDialog.Open("AddRole failed:" + roleTemplateId);
				return;
			}
			RoleUserInfo role = new RoleUserInfo();
			role.id = roleTemplateId;
			roleInfos.Add(role);
			Singleton<EventDispatcher>.Instance.Dispatch(EventDefine.addRole, roleTemplateId);
		}
	}
}
