/*
 * Holds shared tuning values and asset references in a ScriptableObject that GameAssetMgr loads
 * from Config/GameConfig.asset and exposes as gameConfig. Values saved in the asset replace the
 * initializers shown here, which only seed newly created instances.
 */
using UnityEngine;

namespace Jalledex
{
    public class GameConfig : ScriptableObject
    {
        [SerializeField] public float steerAngle;
        /// <summary>
        /// Each range packs two bounds into x and y; here the defaults are 20 and 40 for a new
        /// asset.
        /// </summary>
        [SerializeField] public Vector2 MaxSpeedRange = new Vector2(20, 40);
        [SerializeField] public Vector2 AccelSpeedRange = new Vector2(30, 60);
        [SerializeField] public Vector2 MaxSteerAngleRange = new Vector2(25, 40);
        [SerializeField] public Vector2 HpRange = new Vector2(0, 100);

        public GameObject hudPrefab;
        public GameObject hitWarningPrefab;
        public GameObject gotGodPrefab;
        public GameObject gotItemPrefab;
        public GameObject circlingPrefab;
        public GameObject guidedMissileHitPrefab;
        public GameObject CarDestroyPrefab;
        public GameObject skillScreenPrefab;//进入技能屏效果
        public GameObject zhunXinPrefab;//自由瞄准

        /// <summary>
        /// HUD colours are set in the asset; unset they stay at default(Color), fully transparent
        /// black.
        /// </summary>
        public Color hudFriendColor;
        public Color hudEnemyColor;
        public Sprite[] rankNumbers;
        public GameObject[] items;
        public Sprite[] itemIcons;
        public Sprite[] itemRandomicons;
        public string[] itemAudioPaths;
        public GameObject spinningTopPrefab;
        public GameObject guidedMissilePrefab;
        public GameObject bubbleMissilePrefab;
        public GameObject bubblePrefab;
        public GameObject shieldPrefab;
        public GameObject burnPrefab;
        public Material uiGray;
        public Material carAlphaBlend;
        public GameObject collideEffect;
        public int showVoiceAudioIndex;
        public int hitAudioIndex;
        public int collisionAudioIndex;
        public AudioClip circlingAudio;
        //currency
        public string[] currencyNames;
        public Sprite[] currencyIcons;

        /// <summary>
        /// Plain numeric defaults; as with every field, the value stored in the asset wins once it
        /// has been saved.
        /// </summary>
        public float boostSpeed = 6;
        public float accelSpeed = 5;
        public float focusEnergyFactor = 3;
        public bool enableGift = true;
        /// <summary>
        /// New instances start in the ShenHe mode; the asset's stored value overrides it.
        /// </summary>
        public UIBuyGift.GiftMode giftMode = UIBuyGift.GiftMode.ShenHe;
    }
}
