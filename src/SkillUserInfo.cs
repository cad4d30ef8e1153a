namespace Jalledex
{
	/// <summary>
	/// A skill's values at one level, made by DataFactory&lt;SkillUserInfo, SkillTemplate&gt;.
	/// </summary>
	public class SkillUserInfo : IUserInfo<SkillTemplate>
	{
		/// <summary>
		/// How close (in racing distance) a homing missile must come before it locks on.
		/// </summary>
		public class MissileAddiction
		{
			public float triggerDistance;
		}

		public SkillTemplate template { get; private set; }
		public int level { get; private set; }

		public float duration;
		public float boostSpeed;
		public float accelSpeed;
		public float steerAngle;
		/// <summary>
		/// Health change on hit: negative damages, positive heals.
		/// </summary>
		public int hpModify;
		public float effectTime;
		/// <summary>
		/// Speed change of a slowed kart (negative).
		/// </summary>
		public float slowDown;
		public float stunTime;
		public MissileAddiction missileAddiction = new MissileAddiction();

		public ExcelDatabase database
		{
			get { return GameAssetMgr.Instance.skillDB; }
		}

		public void SetData(SkillTemplate template, int level)
		{
			this.template = template;
			this.level = level;
			duration = SkillTemplate.At(template.duration, level);
			boostSpeed = SkillTemplate.At(template.boostSpeed, level);
			accelSpeed = SkillTemplate.At(template.accelSpeed, level);
			steerAngle = SkillTemplate.At(template.steerAngle, level);
			hpModify = SkillTemplate.At(template.hpModify, level);
			effectTime = SkillTemplate.At(template.effectTime, level);
			slowDown = SkillTemplate.At(template.slowDown, level);
			stunTime = SkillTemplate.At(template.stunTime, level);
			missileAddiction.triggerDistance = SkillTemplate.At(template.triggerDistance, level);
		}
	}
}
