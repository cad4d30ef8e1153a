namespace Jalledex
{
	/// <summary>
	/// A driver the player owns (or an NPC's driver), with its level; the role counterpart of
	/// CarUserInfo.
	/// </summary>
	public class RoleUserInfo
	{
		[Serialize]
		private int id_;
		public int id { get { return id_; } set { id_ = value; template_ = null; } }

		[Serialize]
		public int level = 0;

		private RoleTemplate template_ = null;

		public RoleTemplate template
		{
			get
			{
				if (template_ == null)
				{
					template_ = GameAssetMgr.Instance.roleDB.GetRow<RoleTemplate>(id_);
				}

				if (template_ == null)
				{
					Debugger.Error("can't find RoleTemplate:{0}", id_);
				}
				return template_;
			}
		}

		public float hpRate { get { return template.hpRate(level); } }
		public float operationRate { get { return template.operationRate(level); } }
		public float goldRate { get { return template.goldRate(level); } }
		public float cooldown { get { return template.cooldown(level); } }

		/// <summary>
		/// 是否已经达到最高等级
		/// </summary>
		public bool IsMaxUpgradeLevel
		{
			get { return level >= RoleTemplate.TotalUpgradeLevel; }
		}

		/// <summary>
		/// Upgrade rows are keyed by role id times 100 plus level.
		/// </summary>
		public int GetUpgradeId(int level)
		{
			return id * 100 + level;
		}

		/// <summary>
		/// Raises the level without checking the cap or taking any money; the caller does both.
		/// </summary>
		public void Upgrade(int upgradeLevel = 1)
		{
			level += upgradeLevel;
		}

		/// <summary>
		/// True only when the next level exists in the upgrade table and the player can pay it.
		/// </summary>
		public bool Updatable()
		{
			if (IsMaxUpgradeLevel)
			{
				return false;
			}
			RoleUpgradeTemplate upgrade = GameAssetMgr.Instance.roleUpgradeDB.GetRow<RoleUpgradeTemplate>(GetUpgradeId(level + 1));
			if (upgrade == null)
			{
				return false;
			}
			return CurrencyTool.HasEnoughMoney((CurrencyType)upgrade.curType, upgrade.price);
		}
	}
}
