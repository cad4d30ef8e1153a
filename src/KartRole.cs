/*
 * Holds one racer's race state (health, ranking, focus energy, held item and skill) and turns
 * changes to it into events that the HUD and the controllers subscribe to. Only LoadResource
 * creates the skill, so it must run before Initiation and GameStart for either of them to see one;
 * Finalization then tears down the skill, the HUD and the hit warning. Initiation copies car and
 * role stats into the KartController, randomising them for computer racers. It also hooks the
 * controller's move and drift callbacks, so steering drives the rider animator and drifting fills
 * focusEnergy. Damage and healing go through ModifyHealth, which can end the racer's race and
 * start settlement for the player.
 */
using System;
using System.Diagnostics;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Jalledex
{
	/// <summary>
	/// Unity adds a KartController alongside this component, so the
	/// GetComponent&lt;KartController&gt; call in Initiation always finds one.
	/// </summary>
	[RequireComponent(typeof(KartController))]
	public class KartRole : TimerBehaviour, SceneNode
	{
		/// <summary>
		/// 技能
		/// </summary>
		public Skills.Skill skill { get; private set; }

		/// <summary>
		/// Set only for the player, in Initiation; when present it scales ground traction there and
		/// scales every value passed to ModifyHealth.
		/// </summary>
		public CarStrengthUserInfo strengthInfo { get; set;}
		/// <summary>
		/// 角色
		/// </summary>
		public RoleUserInfo roleUserInfo { get; set; }
		/// <summary>
		/// 车
		/// </summary>
		public CarUserInfo carUserInfo { get; set; }
		/// <summary>
		/// 生命值
		/// </summary>
		public int maxHealth { get; private set; }
		/// <summary>
		/// Kept within 0..maxHealth by ModifyHealth; both values are set only in Initiation, and
		/// only when carUserInfo and gameConfig are present.
		/// </summary>
		public int health { get; private set; }
		public DeathType deathType { get; private set; }
        public Action<Item> ShopItemUse;
        public int shieldStatus { get; set; }
        /// <summary>
        /// An absolute Time.time value; PlayerController zeroes steering input until Time.time
        /// passes it.
        /// </summary>
        public float lockPlayerInputTime { get; set; }
        public int gotGoldCount { get; set; }

		/// <summary>
		/// 获得道具
		/// </summary>
		public event Action<Item> ObtainedItemChange;
		/// <summary>
		/// 聚力
		/// </summary>
		public event Action<float> FocusEnergyChange;
		/// <summary>
		/// 排名
		/// </summary>
		public event Action<int, int> RankChange;
		/// <summary>
		/// Hp变动
		/// </summary>
		public event Action<int, int> HpModifyChange;
		/// <summary>
		/// deathType变动
		/// </summary>
		public event Action<DeathType> deathTypeChange;
		/// <summary>
		/// kill别人时的事件
		/// </summary>
		public event Action<KartRole> killRoleChange;
		public event Action UpdateFunction;

		protected Animator[] animators { get; private set; }
		protected Animator riderAnimator { get; private set; }
		public KartController carController { get; private set; }
		/// <summary>
		/// 模型
		/// </summary>
		public GameObject rider;
		/// <summary>
		/// 头像
		/// </summary>
		public Sprite headIcon;
		private int ranking_;
		/// <summary>
		/// Lower numbers are better places, so moving to a smaller value fires TryTiaoXin.
		/// RankChange gets the old rank and then the new one because ranking_ is written last;
		/// going from 4 to 2 calls RankChange(4, 2).
		/// </summary>
		public int ranking{ get { return ranking_; } set {
			if (value < ranking_)
			{
			    TryTiaoXin();
			}
			if (RankChange != null)
			{
                RankChange(ranking_, value);
			}
			ranking_ = value; } }
		public int turnNumber{ get; set; }
		/// <summary>
		/// 是否完成比赛
		/// </summary>
		public bool completed{ get; set; }
		/// <summary>
		/// 完成比赛的时间
		/// </summary>
		public float finishedTime{ get; set; }
		/// <summary>
		/// HUD
		/// </summary>
		public GameObject headUpDisplay { get; private set; }
		public GameObject hitWarning { get; private set; }
		/// <summary>
		/// 聚力值
		/// </summary>
		private float focusEnergy_;
		/// <summary>
		/// Every assignment raises FocusEnergyChange, even when the value is unchanged;
		/// NpcController relies on this to boost once the value reaches 1.
		/// </summary>
		public float focusEnergy { get{ return focusEnergy_; } set{ focusEnergy_ = value; if(FocusEnergyChange != null) FocusEnergyChange(focusEnergy_); } } 
		/// <summary>
		/// 获取一个道具
		/// </summary>
		public Item obtainedItem{ get; private set; }

		/// <summary>
		/// 跑了多长距离
		/// </summary>
		public float racingDistance { get { return controller.racingDistance; } }
		/// <summary>
		/// Set in Initiation; racingDistance reads through it, so racingDistance needs Initiation
		/// to have run.
		/// </summary>
		private WaypointAIController controller;
		private bool isPlayer;
		/// <summary>
		/// Time.time of the last accepted TryTiaoXin, used to enforce its two-second gap.
		/// </summary>
		private float lastTiaoXinTime { get; set; }
		/// <summary>
		/// The single effect clip this racer is playing; starting a new effect stops it, and so
		/// does disabling the racer.
		/// </summary>
		private AudioSource currentAudio;

		/// <summary>
		/// Builds the skill from the role template's skillId and the role level, then returns the
		/// skill's own loading coroutine, or null when no skill data exists, so callers must handle
		/// a null enumerator.
		/// </summary>
		public IEnumerator LoadResource()
		{

			var info = DataFactory<SkillUserInfo, SkillTemplate>.Create(roleUserInfo.template.skillId, roleUserInfo.level);
			skill = info == null ? null : Skills.SkillFactory.CreateSkill(info, this); 
			if (skill != null)
			{
				return skill.LoadResource();
			}
			return null;
		}

		public void Initiation()
		{
			isPlayer = Scene.Instance.player == this;
			controller = GetComponent<WaypointAIController>();
			carController = GetComponent<KartController> ();

			// Replaces the prefab reference with a scene instance, so from here on rider means the
			// copy; it is parented under the child named Seat, found recursively, or under the car
			// body.
			rider = UnityEngine.Object.Instantiate (rider);
			riderAnimator = rider.GetComponent<Animator> ();
			rider.transform.SetParent (Util.GetChildRecursion(transform, "Seat") ?? carController.bodyTransform, false);

			headIcon = Instantiate (headIcon);
			// Collected after the rider is attached so that the rider's Animator can be among
			// those the SetAnimator helpers drive.
			animators = GetComponentsInChildren<Animator> ();

			carController.OnMoveChanged += OnMoveChanged;
			carController.OnDriftCallback += OnDriftCallback;
			// Must come after isPlayer is set, because it enables kart audio and tire effects only
			// for the player.
			SwitchKartEffect ();

			if (this.carUserInfo != null && GameAssetMgr.Instance.gameConfig != null)
			{
				CarUserInfo carInfo;
				RoleUserInfo roleInfo;
				// A computer racer whose car level is negative copies the player's car and role
				// stats, each shifted by one shared random offset in [-3, 3]. For example, player
				// hp 100 with offset 2.4 gives maxHealth 102 after truncation.
				if (!IsPlayer && this.carUserInfo.level < 0) // 等级小于0给电脑用
				{
					carInfo = Scene.Instance.player.carUserInfo;
					roleInfo = Scene.Instance.player.roleUserInfo;
					float realOffset = UnityEngine.Random.Range(-3f, 3f);
					var health = (int)(carInfo.GetRealHp(roleInfo) + realOffset);
					this.maxHealth = health;
					this.health = health;
					this.carController.TargetMaxSpeed = this.carController.maxSpeed = carInfo.GetRealMaxSpeed(roleInfo) + realOffset;
					this.carController.accelSpeed = carInfo.GetRealAccel(roleInfo) + realOffset;
					this.carController.maxSteerAngle = carInfo.GetRealMaxSteerAngle(roleInfo) + realOffset;
				}
				else
				{
					var health = (int)this.carUserInfo.GetRealHp(roleUserInfo);
					this.maxHealth = health;
					this.health = health;
					this.carController.TargetMaxSpeed = this.carController.maxSpeed = carUserInfo.GetRealMaxSpeed(roleUserInfo);
					this.carController.accelSpeed = this.carUserInfo.GetRealAccel(roleUserInfo);
					this.carController.maxSteerAngle = this.carUserInfo.GetRealMaxSteerAngle(roleUserInfo);
				}
			}

			var delayTime = Scene.Instance.aiDelayTime;
			// The player uses the scene's AI delay as it is. Computer racers get that delay
			// jittered by up to half a second, plus random steering and look-ahead tuning, so they
			// drive differently from each other.
			if (IsPlayer)
			{
			    strengthInfo = Account.Instance.car.GetEquippedStrengthUserInfo ();
                if (this.strengthInfo != null )
			    {
			        // Multiplies the existing traction by the equipped template's groundScale.
			        this.carController.groundTractionFactor *= this.strengthInfo.template.groundScale;
			    }

				controller.delayTime = delayTime;
			}
			else
			{
				controller.delayTime = delayTime + UnityEngine.Random.Range(-0.5f, 0.5f);
				controller.steerSensitivity = UnityEngine.Random.Range(25.0f, 45.0f);
				controller.forwardFactor = UnityEngine.Random.Range(0.3f, 0.8f);
				controller.forwardDistance = UnityEngine.Random.Range(5.0f, 20.0f);
			}

			gotGoldCount = 0;
			deathType = DeathType.None;
			// Must follow the health assignments, because the HUD text shows health as soon as it
			// is built.
			headUpDisplay = CreateHud ();
			if (skill != null)
			{
				skill.Initiation ();
			}
		}

		public void Finalization ()
		{
			if (skill != null)
			{
				skill.Finalization ();
			}
			if (headUpDisplay != null)
			{
				DestroyObject (headUpDisplay);
			}
			// A missile still on its way when the race is left never clears the warning itself.
			DestroyWarning ();
		}

		public void GameStart ()
		{
			if (skill != null)
			{
				skill.StartCooldown ();
				// Only NpcController racers get CastSkillAssist, and only when they have a skill.
				if (controller is NpcController)
				{
					gameObject.AddComponent<CastSkillAssist> ();
				}
			}
		}

		/// <summary>
		/// ModifyHealth and Elimination disable the racer, which lands here: the physics object is
		/// hidden along with the racer and its current clip stops.
		/// </summary>
		protected override void OnDisable()
		{
			base.OnDisable ();
			if (carController != null && carController.Motor.PhysicsGameObject != null)
			{
				carController.Motor.PhysicsGameObject.SetActive (false);
			}
			if (currentAudio != null)
			{
				currentAudio.Stop ();
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable ();
			// carController stays null until Initiation, so an enable before that skips the
			// physics object.
			if (carController != null)
			{
				carController.Motor.PhysicsGameObject.SetActive (true);
			}
		}

		/// <summary>
		/// Runs every UpdateFunction subscriber once per timer tick and always returns true.
		/// </summary>
		protected bool OnTimerUpdate(float deltaTime)
		{
			if (UpdateFunction != null)
			{
				UpdateFunction ();
			}
			return true;
		}

		public bool IsPlayer
		{
			get { return isPlayer; }
		}

		/// <summary>
		/// Walks the account's use-item list in order and spends, through UIMatch, the first owned
		/// item of the given type with a count above zero; returns false if none matches.
		/// </summary>
		bool UseItem(ItemType type)
		{
			for(int i = 0; i < Account.Instance.item.useItems.Count; i++)
			{
				var itemId = Account.Instance.item.useItems[i];
				var useItem = Account.Instance.item.FindUserItem(itemId);
				if(useItem != null && useItem.number > 0 && useItem.template.itemTypeEnum == type)
				{
					UIMatch.Instance.UseShopItem(useItem, false);
				    return true;
				}
			}
			return false;
		}


		/// <summary>
		/// 护罩
		/// </summary>
		public void AutoUseShieldItem(Action callback)
		{
			// Computer racers and already-shielded racers skip the shield, but the callback still
			// fires. Every path below ends in the callback, either directly or from the gift
			// prompt's answer.
			if (!IsPlayer || shieldStatus > 0)
			{
				if(callback != null) callback();
				return;
			}
			bool success = false;
			// The held race item is tried before items from the account.
			if (obtainedItem != null && obtainedItem.type == ItemType.HuZhao)
			{
				UseObtainedItem ();
				success = true;
			}
			else if (UseItem(ItemType.HuZhao))
			{
			    success = true;
			}

            // 新手教学，不显示广告弹窗
		    if (!success && !NewbieGuideStart.IsBattleGuide)
		    {
                if (!Scene.Instance.forbidChuangGuanGift)
		        {					
		            // When the prompt shows, the callback waits for its answer. A yes tries the
		            // account shield again, and a no sets forbidChuangGuanGift so later calls skip
		            // the prompt. If the prompt is not shown, the callback runs at once.
		            bool show = SwitchDefine.ShowGift("9", delegate (bool t)
		            {
		                if (t)
		                    UseItem(ItemType.HuZhao);
		                else
		                    Scene.Instance.forbidChuangGuanGift = true;

		                if(callback != null) callback();
		            }, false);
					if (!show && callback != null)
					{
						callback ();
					}
				} 
				else if (callback != null)
				{
					callback ();
				}
		    }
		    else if (callback != null)
		    {
                callback();
		    }
		}

		/// <summary>
		/// Negative values damage and positive values heal, and strengthInfo scales both: -20 with
		/// itemAttackScale 0.5 becomes -10. Truncation toward zero turns -1 times 0.5 into 0, which
		/// then hits the early return.
		/// </summary>
		public void ModifyHealth(KartRole source, int value)
		{
			if (strengthInfo != null)
			{
				value = (int)(value * strengthInfo.template.itemAttackScale);
			}
			var hp = Mathf.Clamp (health + value, 0, maxHealth);
			// No change in health, or a racer that has finished, returns here without events or a
			// HUD popup.
			if (health == hp || completed)
			{
				return;
			}
			health = hp;

			if (HpModifyChange != null)
			{
				HpModifyChange (health, maxHealth);
			}

			if (health <= 0)
			{
				// A finishedTime of 0 means none has been recorded yet, so an earlier finish time
				// is kept.
				if (finishedTime == 0f)
				{
					finishedTime = Time.time - Scene.Instance.startTime;
				}
				deathType = DeathType.Destroy;
				if (deathTypeChange != null)
				{
					deathTypeChange (deathType);
				}
				// The killer, if there is one, learns of the kill after deathTypeChange has fired.
				if (source != null && source.killRoleChange != null)
				    source.killRoleChange(this);
				gameObject.SetActive (false);

				var destroyEffect = GameObjectPool.Instantiate(
					GameAssetMgr.Instance.gameConfig.CarDestroyPrefab, transform.position, Quaternion.identity);
				destroyEffect.AddComponent<AutoDestroyEffect> ();
				if (IsPlayer)
				{
					SettlementManager.Instance.Settlement ();
				}
				else
				{
					EventDispatcher.Instance.Dispatch ("destroyCar");
				}
			}

			// Picks the decHp popup for zero or negative values and incHp otherwise, and shows the
			// scaled amount.
			var display = Util.GetChildRecursion(headUpDisplay, value <= 0 ? "decHp" : "incHp");
			var animator = display.GetComponent<Animator> ();
			display.GetComponent<Text> ().text = value.ToString ();
			animator.SetTrigger ("up");
		}

		/// <summary>
		/// Does the same finish-time and deathType bookkeeping as destruction. The player stays
		/// active while settlement runs, and other racers are simply disabled.
		/// </summary>
		public void Elimination()
		{
			if (finishedTime == 0f)
			{
				finishedTime = Time.time - Scene.Instance.startTime;
			}
			deathType = DeathType.Elimination;
			if (deathTypeChange != null)
			{
				deathTypeChange (deathType);
			}
			if (IsPlayer)
			{
				SettlementManager.Instance.Settlement ();
			}
			else
			{
				gameObject.SetActive (false);
			}
		}

		void SwitchKartEffect()
		{
			var audio = this.GetComponent<KartAudio>();
			if (audio != null)
			{
				audio.enabled = IsPlayer;
			}
			var tireEffects = GetComponentsInChildren<WheelEffects>();
			foreach (var tireEffect in tireEffects)
			{
				tireEffect.EnableTireEffect = IsPlayer;
			}
		}

		public void AddObtainedItem(ItemType itemType)
		{
			// Overwrites any item already held without using it.
			this.obtainedItem = new Item(itemType, this);
			if (ObtainedItemChange != null)
			{
				ObtainedItemChange (obtainedItem);
			}
		}

		/// <summary>
		/// 使用道具
		/// </summary>
		public bool UseObtainedItem()
		{
			// The item is cleared only when Item.Use reports success; a failed use keeps it held
			// and returns false. Listeners receive null to mark the slot empty.
			if (obtainedItem != null && obtainedItem.Use(this))
			{
				obtainedItem = null;
				if (ObtainedItemChange != null)
				{
					ObtainedItemChange (null);
				}
				return true;
			}
			return false;
		}

		public void ExecuteSkill()
		{	
			// Requires a skill created by LoadResource.
			skill.Execute ();
		}

		/// <summary>
		/// After the optional delay, stops the current clip before loading, so a newer effect cuts
		/// off an older one. The clip loads asynchronously and starts once loading finishes.
		/// </summary>
		IEnumerator PlayAudioEffectInternal(string path, float delay = 0.0f)
		{
			if (delay > 0.0f)
			{
				yield return new WaitForSeconds (delay);
			}
			if (currentAudio != null)
			{
				currentAudio.Stop ();
			}
			var op = AssetManager.LoadResourceAsync (path);
			yield return StartCoroutine (op);
			currentAudio = SoundManager.Instance.PlayEffect (op.Asset as AudioClip, false);
		}

	    /// <summary>
	    /// Accepts at most one trigger every two seconds, and none in the first five seconds after
	    /// the race start. A call 3 s into the race is ignored and leaves lastTiaoXinTime
	    /// unchanged.
	    /// </summary>
	    public void TryTiaoXin()
	    {
            if (Time.time - lastTiaoXinTime < 2f)
                return;

            if (Time.time - Scene.Instance.startTime <= 5f)
                return;

            lastTiaoXinTime = Time.time;
            if (riderAnimator != null)
            {
                riderAnimator.SetTrigger("TiaoXin");
            }
	    }

	    public void PlayAudioEffect(int audioIndex, float delay = 0.0f)
		{
			string path = Utility.GetAudioEffectPath (this, audioIndex);
			// Unity cannot start a coroutine on an inactive object, hence the enabled and
			// activeInHierarchy checks.
			if ( string.IsNullOrEmpty(path) || !this.enabled || !gameObject.activeInHierarchy)
			{
				return;
			}
			StartCoroutine (PlayAudioEffectInternal (path, delay));
		}

		public void SetAnimatorTrigger(string key)
		{
			// animators is filled in Initiation, so these helpers need it to have run.
			for (int i = 0; i < animators.Length; ++i)
			{
				animators [i].SetTrigger (key);
			}
		}

		public void SetAnimatorBool(string key, bool value)
		{
			for ( int i = 0; i < animators.Length; ++i )
			{
				animators [i].SetBool (key, value);
			}
		}

		public void SetAnimatorFloat(string key, float value)
		{
			for ( int i = 0; i < animators.Length; ++i )
			{
				animators [i].SetFloat (key, value);
			}
		}

		public void SetAnimatorFloat(string key, float value, float dampTime, float deltaTime)
		{
			for ( int i = 0; i < animators.Length; ++i )
			{
				animators [i].SetFloat (key, value, dampTime, deltaTime);
			}
		}

		/// <summary>
		/// 执行聚力
		/// </summary>
		public void ExecuteFocusEnergy()
		{
			// Boost strength scales with the stored energy: energy 0.5 with focusEnergyFactor 4
			// passes 2 as the last argument. The energy is then reset to 0, which raises
			// FocusEnergyChange again.
			var accelEffect = Util.GetOrAddComponent<AccelerationEffect> (gameObject);
			var gameConfig = Singleton<GameAssetMgr>.Instance.gameConfig;
			accelEffect.Execute (gameConfig.boostSpeed, gameConfig.accelSpeed, gameConfig.steerAngle, 
				focusEnergy * gameConfig.focusEnergyFactor);
			focusEnergy = 0.0f;
		}

		private void OnMoveChanged(float steer, float thrust)
		{
			if (riderAnimator != null)
			{
				var val = riderAnimator.GetFloat ("Steer");
				// Eases Steer toward the input at a rate of 10 per second instead of snapping to
				// it; thrust is ignored.
				riderAnimator.SetFloat ("Steer", Mathf.Lerp (val, steer, 10.0f * Time.deltaTime));
			}
		}

		private void OnDriftCallback(float deltaTime)
		{
			// Fills 0.06 per second of drifting, capped at 1, so a full bar takes about 16.7
			// seconds of drift.
			focusEnergy = Mathf.Clamp01 (focusEnergy + deltaTime * 0.06f);		
		}

		/// <summary>
		/// 创建道具瞄准镜
		/// </summary>
		public GameObject CreateHitWarning(ItemType itemType)
		{
			// Each call pools a new ZhunXin pointer at the origin of the ZhunXin child, and
			// AutoDestroyEffect removes it later. The hit warning is created once and reused; only
			// its icon changes, to the itemIcons entry indexed by the item type.
			var pointer = BasePool<GameObjectPool, GameObject>.Instantiate(
				Singleton<GameAssetMgr>.Instance.gameConfig.zhunXinPrefab);
			pointer.transform.SetParent(Util.GetChildRecursion(transform, "ZhunXin"), false);
			pointer.transform.localPosition = Vector3.zero;
			Util.GetOrAddComponent<AutoDestroyEffect>(pointer);
			if (hitWarning == null)
			{
				hitWarning = BasePool<GameObjectPool, GameObject>.Instantiate(
					Singleton<GameAssetMgr>.Instance.gameConfig.hitWarningPrefab);
				AddUIFollow(hitWarning, gameObject, -0.25f, -0.5f);
			}
			var image = hitWarning.GetComponentInChildren<Image>();
			image.sprite = Singleton<GameAssetMgr>.Instance.gameConfig.itemIcons[(int)itemType];
			return hitWarning;
		}

		public void DestroyWarning()
		{
			// Returns the warning to the pool and nulls the field, so the next CreateHitWarning
			// builds a fresh one and a second call does nothing.
			if (hitWarning != null)
			{
				BasePool<GameObjectPool, GameObject>.DestroyObject(hitWarning);
				hitWarning = null;
			}
		}

		private GameObject CreateHud()
		{
			var hudObject = Instantiate(Singleton<GameAssetMgr>.Instance.gameConfig.hudPrefab);
			hudObject.gameObject.name = roleUserInfo.template.name;

			var slider = hudObject.GetComponentInChildren<Slider> ();
			var image = slider.fillRect.GetComponent<Image> ();
			image.color = Singleton<GameAssetMgr>.Instance.gameConfig.hudFriendColor;
			var hpText = hudObject.transform.Find ("hpText").GetComponent<Text>();
			var titleText = hudObject.transform.Find ("Title").GetComponent<Text>();
			titleText.text = roleUserInfo.template.name;
			hpText.text = health.ToString();
			titleText.color = image.color;
			AddUIFollow(hudObject, gameObject,  2.5f);

			// The handler captures the slider and texts, and the subscription outlives the HUD
			// after Finalization. Unity's equality makes a destroyed hpText compare equal to null,
			// so the handler returns early then.
			HpModifyChange += (health, maxHealth) =>
			{
				if (hpText == null)
				{
					return;
				}
				slider.maxValue = maxHealth;
				slider.value = health;
				hpText.text = health.ToString();
			};
			return hudObject;
		}

		/// <summary>
		/// Moves the object under the UI stack and has it follow the entity, with the required y
		/// offset and an optional x offset.
		/// </summary>
		static void AddUIFollow(GameObject gameObject, GameObject worldEntity, float offset_y, float offset_x = 0.0f)
		{
			var uiFollow = Util.GetOrAddComponent<UIFollowWorldEntity>(gameObject);
			uiFollow.WorldEntity = worldEntity;
			uiFollow.Offset = new Vector3(offset_x, offset_y, 0.0f);
			gameObject.transform.SetParent(Singleton<UIPanelManager>.Instance.UIStack.transform, false);
		}


	}
}
