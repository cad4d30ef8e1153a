using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// A driver's skill, a row of SkillDB. Each per-level column lists its values from level 0
	/// up; a level past the end takes the last value, so one value serves every level.
	/// desc and upgradeDesc are format texts: {0} duration, {1} hpModify, {2} effectTime,
	/// {3} slowDown, {4} stunTime, {5} triggerDistance, {6} boostSpeed.
	/// </summary>
	public class SkillTemplate
	{
		public int templateId;
		public string name;
		public string iconPath;
		/// <summary>
		/// The sprite shown on the race screen while the skill runs.
		/// </summary>
		public string effectPath;
		public string desc;
		public string upgradeDesc;

		public float[] duration;
		public float[] boostSpeed;
		public float[] accelSpeed;
		public float[] steerAngle;
		public int[] hpModify;
		public float[] effectTime;
		public float[] slowDown;
		public float[] stunTime;
		public float[] triggerDistance;

		public static float At(float[] values, int level)
		{
			if (values == null || values.Length == 0)
				return 0f;
			return values[Mathf.Clamp(level, 0, values.Length - 1)];
		}

		public static int At(int[] values, int level)
		{
			if (values == null || values.Length == 0)
				return 0;
			return values[Mathf.Clamp(level, 0, values.Length - 1)];
		}

		public string GetSkillDesc(int level)
		{
			return FormatDesc(desc, level);
		}

		/// <summary>
		/// What the skill does at the given (next) level.
		/// </summary>
		public string GetUpgradeDesc(int level)
		{
			return FormatDesc(upgradeDesc, level);
		}

		string FormatDesc(string format, int level)
		{
			if (string.IsNullOrEmpty(format))
				return string.Empty;
			return string.Format(format, At(duration, level), At(hpModify, level), At(effectTime, level),
				At(slowDown, level), At(stunTime, level), At(triggerDistance, level), At(boostSpeed, level));
		}
	}
}
