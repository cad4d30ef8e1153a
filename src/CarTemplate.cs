/*
 * Describes one car row: display paths, price and the per-level stat bounds. It turns an upgrade
 * level into actual driving values by mapping those bound percentages onto the global ranges read
 * from gameConfig on each access. The Calc* helpers convert raw values into the numbers shown to
 * the player.
 */
using UnityEngine;
using System;

namespace Jalledex
{
	public class CarTemplate
	{
		public const int TotalUpgradeLevel = 10;
        public const int Car_JianCheHu = 8000;
        public const int Car_GuangSu = 7000;

        public int templateId;
        public string name;
		public string modelPath;
		public string headIconPath;
        public string chipsIconPath;
        public int minMaxSpeed;
        public int minAccel;
        public int minOperation;
        public int minHp;
        public int maxMaxSpeed;
        public int maxAccel;
        public int maxOperation;
        public int maxHp;
        public int curType;
        public int price;
		public int chip;
		public bool isMonster;

        /// <summary>
        /// Replaces everything from the last dot with Show.prefab, e.g. Cars/a.prefab becomes
        /// Cars/aShow.prefab; a path without a dot makes Substring throw.
        /// </summary>
        public string showModelPath
        {
            get
            {
                return modelPath.Substring(0, modelPath.LastIndexOf(".")) + "Show.prefab";
            }
        }

        /// <summary>
        /// Interpolates the percentage from min at level 0 to max at level 10, then places it
        /// within range_x to range_y; e.g. level 5, min 20, max 60, range 10 to 30: 20 + 40 × 0.5 =
        /// 40, then 40/100 × 20 = 8, result 18.
        /// </summary>
        public static float calc(int level,int min,int max,float range_x, float range_y)
        {
            return range_x + (min + (max - min) * (level / 10f)) / 100f *(range_y - range_x);
        }

        public float maxSpeed(int level)
        {
            return calc(level, minMaxSpeed, maxMaxSpeed, CarTemplate.MaxSpeedRange.x, CarTemplate.MaxSpeedRange.y);
        }

        public float accel(int level)
        {
            return calc(level, minAccel, maxAccel, CarTemplate.AccelSpeedRange.x, CarTemplate.AccelSpeedRange.y);
        }

        public float operation(int level)
        {
            return calc(level, minOperation, maxOperation, CarTemplate.MaxSteerAngleRange.x, CarTemplate.MaxSteerAngleRange.y);
        }

		public float hp(int level)
		{
			return calc(level, minHp, maxHp, CarTemplate.HpRange.x, CarTemplate.HpRange.y);
		}

        public static Vector2 MaxSpeedRange
        {
            get
            {
                return Singleton<GameAssetMgr>.Instance.gameConfig.MaxSpeedRange;
            }
        }

        public static Vector2 AccelSpeedRange
        {
            get
            {
                return Singleton<GameAssetMgr>.Instance.gameConfig.AccelSpeedRange;
            }
        }

        public static Vector2 MaxSteerAngleRange
        {
            get
            {
                return Singleton<GameAssetMgr>.Instance.gameConfig.MaxSteerAngleRange;
            }
        }

		public static Vector2 HpRange
		{
			get
			{
				return Singleton<GameAssetMgr>.Instance.gameConfig.HpRange;
			}
		}

        /// <summary>
        /// Scales by 3600/1000 = 3.6, subtracts 30 and clamps at zero; e.g. 20 gives 72 − 30 = 42,
        /// while any value up to about 8.3 shows 0.
        /// </summary>
        public static float CalcShowMaxSpeed(float value)
        {
            return Mathf.Max(0, value * 3600/1000 - 30);
        }

        public static float CalcShowSkillSpeed(float value)
        {
            return Mathf.Max(0, value * 3600/1000);
        }

		public static float CalcShowOperation(float value)
		{
			return value * 10;
		}

        public bool Affordable()
        {
            return CurrencyTool.HasEnoughMoney((CurrencyType)curType, price);
        }
    }
}
