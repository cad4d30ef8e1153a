namespace Jalledex
{
	/// <summary>
	/// A driver, a row of RoleDB. Each rate moves linearly from its min* value at level 0 to its
	/// max* value at level 10 (the cooldown usually shrinks, so its max is the smaller one).
	/// </summary>
	public class RoleTemplate
	{
		public const int TotalUpgradeLevel = 10;

		public int templateId;
		public string name;
		public string desc;
		public string modelPath;
		public string headIconPath;
		/// <summary>
		/// Voice clips under Audio/, by index (GameConfig.showVoiceAudioIndex, hitAudioIndex...).
		/// </summary>
		public string[] audioPaths;
		public int skillId;
		public bool isMonster;
		public int curType;
		public int price;

		public float minHpRate;
		public float maxHpRate;
		public float minOperationRate;
		public float maxOperationRate;
		public float minGoldRate;
		public float maxGoldRate;
		public float minCooldown;
		public float maxCooldown;

		public static float calc(int level, float min, float max)
		{
			return min + (max - min) * (level / (float)TotalUpgradeLevel);
		}

		/// <summary>
		/// Percent added to the car's hp.
		/// </summary>
		public float hpRate(int level)
		{
			return calc(level, minHpRate, maxHpRate);
		}

		/// <summary>
		/// Percent of handling.
		/// </summary>
		public float operationRate(int level)
		{
			return calc(level, minOperationRate, maxOperationRate);
		}

		/// <summary>
		/// Percent added to the gold picked up in a race.
		/// </summary>
		public float goldRate(int level)
		{
			return calc(level, minGoldRate, maxGoldRate);
		}

		/// <summary>
		/// Seconds between two uses of the skill.
		/// </summary>
		public float cooldown(int level)
		{
			return calc(level, minCooldown, maxCooldown);
		}

		public bool Affordable()
		{
			return CurrencyTool.HasEnoughMoney((CurrencyType)curType, price);
		}
	}
}
