/*
 * Drives the in-race display: on opening it finds its widgets by name under the panel, builds the
 * shop-item buttons, the skill button, a progress bar with one head icon per kart and, in
 * elimination matches, a countdown, then subscribes to the player's item, focus-energy and rank
 * events, which OnClosed removes again. Each frame, Update turns touches on the screen edges into
 * a steering value exposed through the static Horizontal property. It refreshes speed, lap, clock,
 * gold and skill cooldown only when they change, and runs the progress, countdown, acceleration,
 * skill-duration and screen-effect parts only while their objects are active. An upward swipe, the
 * focus-energy button and the item buttons all lead to UseFocusEnergy or UseShopItem, which spend
 * account items and apply them to the scene's player.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Jalledex.Skills;

namespace Jalledex
{
	/// <summary>
	/// 比赛界面
	/// </summary>
	public class UIMatch : UIScriptBehaviour 
	{
		/// <summary>
		/// Set in OnOpened and cleared in OnClosed, so it is null whenever no match panel is open.
		/// </summary>
		public static UIMatch Instance { get; private set; }

		/// <summary>
		/// The cached values start at -1 so the first UpdateUI call always differs and writes the
		/// text; for the clock, 0 - (-1) = 1 already meets the one-second refresh test.
		/// </summary>
		private int displaySpeed = -1;
		private int turnNumber = -1;
		private int gotGoldCount = -1;
		private float gameTime = -1;
		/// <summary>
		/// Reused buffer that is emptied and refilled on each clock refresh.
		/// </summary>
		private StringBuilder gameTimeText = new StringBuilder();

		private Scene scene;

		private Text speedText;				//速度
		private Text rankingText;			//排名
		private Text turnNumberText;		//圈数
		private Text timeText;				//用时
		private Text gotGold;				//获得的金币数
		private Text tips;					//Tip提示
		private Image obtainedItemIcon;			//道具
		private Animator overtakeAni;		//超车动画
		private GameObject steerObj;		//方向控制按钮
		/// <summary>
		/// Grey tint applied to a steering button while its screen edge is held; normalColor
		/// restores it.
		/// </summary>
		private Color pressedColor = new Color(88 / 255f, 88 / 255f, 88 / 255f, 1);

		[SerializeField]private Slider carProgress;                                         //赛车距离进度条

		[SerializeField]private Button focusEnergyButton;                  //专注能量按钮
		[SerializeField]private Image focusEnergyImage;                     //专注能量图片
		private bool focusEnergyInteractable;								//专注能量按钮是否可以点击

		[SerializeField]private Button skillItem;							//技能按钮

		private Image skillCooldown;										//技能按钮cd
		private GameObject buyCDText;                                       //cd加速道具按钮上面的文字
		private GameObject buySkillText;									//技能书按钮上面的文字

		private GameObject carsProgress;                                    //比赛的进度条UI
		private Animator skillInfoAnimator;                                 //技能信息的动画播放器
		private Image skillInfoRoleImage;                                   //技能信息的头像
		/// <summary>
		/// Shown as the price text on the BuyCDText label of the skill button.
		/// </summary>
		public const int DisCDGold = 300;									//冷却加速的gold值

		private Image leftButton;            //上左
		private Image rightButton;           //上右　
		/// <summary>
		/// Captured from the left button in OnOpened and used to restore both buttons.
		/// </summary>
		private Color normalColor;           //按钮正常状态下的颜色
		private bool isLeftDown = false;
		private bool isRightDown = false;
		private Canvas canvas;

		private GameObject eliminationCountdown;    //淘汰赛的倒计时
		private Text eliminationTime;               //淘汰赛的倒计时的事件
		private GameObject eliminationText;         //淘汰赛的时间为0时，Elimination
		private float eliminationStartTime;         //淘汰赛开始的时间
		/// <summary>
		/// Length in seconds of the current elimination round, counted down from
		/// eliminationStartTime.
		/// </summary>
		private float eliminationIntervalTime;

		private Text accelerationText;              //加速道具的冷却计数
		private Text skillDurationText;             //技能的持续时间的文字控制
		private Dictionary<KartRole,Image> kartRoleMap;

		private GameObject skillScreenEffect;		//屏幕技能特效
		/// <summary>
		/// Seconds left for the shared screen effect; each skill cast resets it to 1.8.
		/// </summary>
		private float skillEffectTime;              //屏幕特效的时间

		/// <summary>
		/// The steering state is static, so it outlives a panel instance; Open resets it before
		/// each race.
		/// </summary>
		private static bool isSteerPressed;
		private static float dir;
		private static float horizontal;

		/// <summary>
		/// Places gained in a row since the last lost place; it picks which overtake sound plays.
		/// </summary>
		private int rankUpTimes = 0;

		/// <summary>
		/// While true, the overtake animation is closed 1.5 seconds after rankShowTime.
		/// </summary>
		private bool isShowRank = false;
		private float rankShowTime = 0;

		public static float Horizontal
		{
			// With the accelerometer setting on, the tilt x is scaled by 1.5 and clamped, so 0.4
			// gives 0.6 and 0.8 gives 1.2, clamped to 1; otherwise the touch value built in
			// UpdateInput is returned.
			get { return Account.Instance.setting.isUseAccel ? Mathf.Clamp(Input.acceleration.x * 1.5f, -1, 1) : horizontal; }
			private set { horizontal = value; }
		}
		//打开界面
		public static void Open()
		{
			// Clearing the static steering first keeps a held direction from a previous race from
			// carrying into the new one.
			isSteerPressed = false;
			dir = horizontal = 0;
			Utility.PushUI<UIMatch>("UI/Match.prefab", new UIPanelItem{ isModal = false});
		}

		//界面打开时的回调
		public override IEnumerator OnOpened()
		{
			Instance = this;
            scene = Scene.Instance;
            // The platform exit action is disabled for the race and enabled again in OnClosed.
            Account.plugin.EnableExitAction(false);
			canvas = item.panel.GetComponent<Canvas>();
			steerObj = Util.GetChildRecursion(item.panel, "Steer");
			speedText = Util.GetChildRecursion(item.panel, "KMHSpeed").GetComponent<Text>();
            overtakeAni = Util.GetChildRecursion(item.panel, "Overtake").GetComponent<Animator>();
            rankingText = Util.GetChildRecursion(item.panel, "Ranking").GetComponent<Text>();
            turnNumberText = Util.GetChildRecursion(item.panel, "TurnNumber").GetComponent<Text>();
            timeText = Util.GetChildRecursion(item.panel, "GameTime").GetComponent<Text>();
            gotGold = Util.GetChildRecursion(item.panel, "GotGold").GetComponent<Text>();
			tips = Util.GetChildRecursion(item.panel, "TipText").GetComponent<Text>();
			obtainedItemIcon = Util.GetChildRecursion(item.panel.transform, "BagItems/ObtainedItem/Icon").GetComponent<Image>();

            carsProgress = Util.GetChildRecursion(item.panel, "CarsProgress");
            eliminationCountdown = Util.GetChildRecursion(item.panel, "EliminationCountdown");
            accelerationText = Util.GetChildRecursion(item.panel, "Acceleration").GetComponent<Text>();
            accelerationText.gameObject.SetActive(false);
            skillDurationText = Util.GetChildRecursion(item.panel,"SkillDurationText").GetComponent<Text>();
            skillDurationText.gameObject.SetActive(false);

            GameObject skillInfo = Util.GetChildRecursion(item.panel, "SkillInfo");
            skillInfoAnimator = skillInfo.GetComponent<Animator>();
            skillInfoRoleImage = Util.GetChildRecursion(skillInfo, "RoleImage").GetComponent<Image>();

            leftButton = Util.GetChildRecursion(item.panel, "Button_Left").GetComponent<Image>();
            rightButton = Util.GetChildRecursion(item.panel, "Button_Right").GetComponent<Image>();
            normalColor = leftButton.color;

            //星星守卫通过条件的显示
            GameObject starPanel = Util.GetChildRecursion(item.panel, "StarPanel");
            StarCondition[] starConditions = SettlementManager.Instance.starConditions;
            // One text per star condition, found as Star1, Star2 and so on, so the panel needs at
            // least as many star children as there are conditions.
            for (int i = 0; i < starConditions.Length; i++)
            {
                Text text = Util.GetChildRecursion(starPanel.transform, "Star" + (i + 1)).GetComponent<Text>();
                text.text = starConditions[i].ToString();
            }

            focusEnergyButton = Util.GetChildRecursion(item.panel,"FocusEnergy").GetComponent<Button>();
            focusEnergyImage = focusEnergyButton.gameObject.GetComponent<Image>();
            focusEnergyImage.fillAmount = 0;
            // The click result is ignored; the button is greyed but still clickable below the 0.5
            // threshold.
            focusEnergyButton.onClick.AddListener(()=> 
                { 
                    UseFocusEnergy();
                }
            );
            // Starts locked and greyed until OnUpdateFocusEnergy reports at least 0.5.
            focusEnergyInteractable = false;
            focusEnergyImage.material = Singleton<GameAssetMgr>.Instance.gameConfig.uiGray;

            //如果是圈数赛，显示圈数进度条，否则就不显示进度条
            bool isCircleMatch = SettlementManager.Instance.matchCondition.turnNumber > 0;
            // A positive lap count marks a lap race; otherwise the lap text and progress bar stay
            // hidden, so Update never calls UpdateCarProgress and kartRoleMap is never built.
            turnNumberText.gameObject.SetActive(isCircleMatch);
            carsProgress.SetActive(isCircleMatch);
            if (isCircleMatch)
            {
                InitCarsProgress(carsProgress);
            }

			// Only elimination matches subscribe to the countdown event; the countdown object
			// itself appears through ShowEliminationCountdown.
			if(SettlementManager.Instance.matchCondition is EliminationMatch)
            {
                InitEliminationCountdown();
            }

			InitShopItems(Util.GetChildRecursion(item.panel, "ShopItems").transform);
            // The held-item icon starts hidden until the player's ObtainedItemChange event
            // supplies a sprite.
            SetObtainedItemIcon(null);
            InitSkillItem();
            InitTouchKit();
			InitSkillInfo();

			// These handlers must be removed in OnClosed, since the player outlives this panel.
			scene.player.ObtainedItemChange += OnObtainedItemChange;
			scene.player.FocusEnergyChange += OnUpdateFocusEnergy;
			scene.player.RankChange += OnRankChange;
			return null;
		}

		//界面关闭时的回调
		public override void OnClosed()
		{
			// This clears every TouchKit recognizer, not only the swipe added in InitTouchKit.
			TouchKit.removeAllGestureRecognizers();
			scene.player.ObtainedItemChange -= OnObtainedItemChange;
			scene.player.FocusEnergyChange -= OnUpdateFocusEnergy;
			scene.player.RankChange -= OnRankChange;
			Instance = null;
            Account.plugin.EnableExitAction(true);
		}

        void InitTouchKit()
        {
            //上滑手势的识别
            TKSwipeRecognizer swipe = new TKSwipeRecognizer(TKSwipeDirection.Vertical);
            swipe.gestureRecognizedEvent += (TKSwipeRecognizer g) =>
            {
                // The recognizer is vertical, so downward swipes also arrive here and are ignored.
                if (g.completedSwipeDirection == TKSwipeDirection.Up)
                {
                    //如果没有专注能量可以使用，那么就使用道具栏的道具
                    if (!focusEnergyInteractable || !UseFocusEnergy())
                    {
                        // Reached when focus energy is locked or UseFocusEnergy fails: a held
                        // DanQi item is used first, otherwise every equipped DanQi shop item with
                        // stock is used, one unit each, since the loop does not stop at the first.
                        if(scene.player.obtainedItem != null && scene.player.obtainedItem.type == ItemType.DanQi)
                        {
                            scene.player.UseObtainedItem();
                        }
                        else
                        {
                            //轮询使用道具
                            for (int i = 0; i < Account.Instance.item.useItems.Count; i++)
                            {
                                // useItems holds item ids, resolved to the player's owned entries;
                                // missing or empty entries are skipped.
                                int itemId = Account.Instance.item.useItems[i];
                                Item_userInfo item = Account.Instance.item.FindUserItem(itemId);
                                if (item == null || item.number <= 0)
                                    continue;
                                if (item.template.itemTypeEnum == ItemType.DanQi)
                                {
                                    UseShopItem(item);
                                }
                            }
                        }
                       
                    }
                }
                
            };
            TouchKit.addGestureRecognizer(swipe);
        }

        void InitEliminationCountdown()
        {
            // Looked up from the countdown object found in OnOpened, so that lookup must come
            // first.
            eliminationTime = Util.GetChildRecursion(eliminationCountdown.transform, "Time").GetComponent<Text>();
            eliminationText = Util.GetChildRecursion(eliminationCountdown.transform, "Elimination").gameObject;
            EliminationMatch eliminationMatch = SettlementManager.Instance.matchCondition as EliminationMatch;
            eliminationMatch.EliminationCountdown += EliminationCountdownTime;
        }

		/// <summary>
		/// A lower number is a better place; gains in the first aiDelayTime seconds after the start
		/// are ignored, and losing a place resets the streak.
		/// </summary>
		void OnRankChange(int oldRank, int newRank)
		{
			//在AI出发后到x秒之内的排名上升不播放动画
			if (newRank < oldRank)
			{
				if (Time.time - scene.startTime >= scene.aiDelayTime)
				{
					// Example: rising from 5th to 3rd adds 2, so a streak of 0 becomes 2 and plays
					// chaoche2; the next single gain gives 3, and after that the modulo wraps back
					// to chaoche0.
					rankUpTimes += (oldRank - newRank);
                    Utility.PlayAudioEffect(this, "Audio/chaoche" + (rankUpTimes % 4) + ".mp3");
                    overtakeAni.SetTrigger("open");
                    rankShowTime = Time.time;
                    isShowRank = true;
                }
			}
			else if (newRank > oldRank)
				rankUpTimes = 0;

            // Guards against the rank text being destroyed while the event still fires.
            if(rankingText == null || rankingText.transform == null)
                return;
			rankingText.text = newRank.ToString();
            // The first four children of the rank text are badges for 1st, 2nd, 3rd and any lower
            // place, so exactly one is shown.
            rankingText.transform.GetChild(0).gameObject.SetActive(newRank == 1);
            rankingText.transform.GetChild(1).gameObject.SetActive(newRank == 2);
            rankingText.transform.GetChild(2).gameObject.SetActive(newRank == 3);
            rankingText.transform.GetChild(3).gameObject.SetActive(newRank > 3);
		}

		void OnObtainedItemChange(Item obtainedItem)
        {
			SetObtainedItemIcon(obtainedItem == null ? null : obtainedItem.icon);
		}

		void OnUpdateFocusEnergy(float focusEnergy)
        {
			// The fill amount is only written when the value differs.
			if (focusEnergy != focusEnergyImage.fillAmount)
            {
                focusEnergyImage.fillAmount = focusEnergy;
            }

            //0.5表示专注为50%，当专注条满了走0.5时，就可以点击使用专注值效果，为了小伙伴们方便专注条的显示
            focusEnergyInteractable = focusEnergy >= 0.5f;
            focusEnergyImage.material = focusEnergyInteractable ? null : Singleton<GameAssetMgr>.Instance.gameConfig.uiGray;
        }

        /// <summary>
        /// Checks only that the player has energy above zero; the 0.5 threshold is applied by the
        /// swipe through focusEnergyInteractable. Returns whether energy was spent, and shows a tip
        /// for 1.5 seconds when it was not.
        /// </summary>
        public bool UseFocusEnergy()
        {
            //如果没有专注能量，就不能使用专注能量
            if (scene.player.focusEnergy <= 0)
            {
                StartCoroutine(ShowTip(Utility.GetTxt("ui/key34")));
                return false;
            }

            scene.player.ExecuteFocusEnergy();
            return true;
        }

        public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers()
        {
            // Maps child object names to their click handlers.
            Dictionary<string, EventTrigger.PointerHandler> clickedHandlers = new Dictionary<string, EventTrigger.PointerHandler>();
            clickedHandlers.Add("Button_Open_Setting", OnOpenSettingClicked);
            clickedHandlers.Add("ObtainedItem", OnObtainedItemClicked);
            return clickedHandlers;
        }

        //显示淘汰赛的倒计时组件
        public void ShowEliminationCountdown()
        {
            eliminationCountdown.SetActive(true);
        }

        //显示加速道具的文本组件
        public void ShowAcceleration()
        {
            accelerationText.gameObject.SetActive(true);
        }

        //显示技能持续时间的文本
        public void ShowSkillText()
        {
            skillDurationText.gameObject.SetActive(true);
        }

        //用来控制淘汰赛倒计时的函数
        public void EliminationCountdownTime(float time)
        {
            // Restarts the countdown from now for the given seconds and hides the Elimination
            // label until it reaches zero again.
            eliminationStartTime = Time.time;
            eliminationIntervalTime = time;
            eliminationText.SetActive(false);
        }

        //用来控制淘汰赛的倒计时
        void UpdateEliminationCountdown()
        {
            // Example: a 30-second round after 12.4 seconds leaves 17.6, shown as 17S; any
            // negative remainder shows 0S and reveals the Elimination label.
            float intervalTime =  eliminationIntervalTime - (Time.time - eliminationStartTime);
            int sec = intervalTime >= 0 ? (int)intervalTime : 0;
            eliminationTime.text = String.Format("{0}S",sec);
            if(sec == 0)
                eliminationText.SetActive(true);
        }

        void UpdateAccelerationText()
        {
            // An AccelerationEffect component on the player marks an active boost; once it is gone
            // the text is hidden and stops updating until ShowAcceleration is called again.
            AccelerationEffect accelerationEffect = scene.player.GetComponent<AccelerationEffect>();
            if (accelerationEffect == null)
            {
                accelerationText.gameObject.SetActive(false);
            }
            else
            {
                accelerationText.text = String.Format(Utility.GetTxt("match/acceleration"),accelerationEffect.remainTime);
            }
        }

        void UpdateSkillText()
        {
            Skill skill = scene.player.skill;
            if (skill.isExecuting)
            {
                // Remaining time is duration minus the time since the cast, so a 5-second skill
                // cast 1.2 seconds ago shows 3.8.
                skillDurationText.text = String.Format(Utility.GetTxt("match/skillText"), skill.skillUserInfo.duration - (Time.time - skill.startTime));
            }
            else
            {
                skillDurationText.gameObject.SetActive(false);
            }
        }

        public void InitShopItems(Transform shopItems)
		{
			// The first child is the template: it is reused for entry 0 and cloned for each
			// further entry, giving one button per equipped item.
			Transform shopItem0 = shopItems.GetChild(0);
			for (int i = 0; i < Account.Instance.item.useItems.Count; ++i)
			{
				Transform shopItem = i == 0 ? shopItem0 : UnityEngine.Object.Instantiate(shopItem0);
				shopItem.SetParent(shopItem0.parent, false);
                int itemId = Account.Instance.item.useItems[i];
				Item_userInfo item = Account.Instance.item.FindUserItem(itemId);
				SetShopItem(shopItem, Account.Instance.item, item);
			}
		}

		//初始化技能按钮
		private void InitSkillItem()
		{
            // The skill book is found by casting its ItemType to a template id; it must be owned,
            // since its template price is read below.
            Item_userInfo skillBookItem = Account.Instance.item.FindUserItem((int)ItemType.SkillBook);
            skillItem = Util.GetChildRecursion(item.panel, "SkillItem").GetComponent<Button>();
            skillCooldown = Util.GetChildRecursion(skillItem.transform, "Cooldown").GetComponent<Image>();
            GameObject number = Util.GetChildRecursion(skillItem.transform, "Number").gameObject;
            FunctionBind functionBind = number.GetOrAddComponent<FunctionBind>();
            TextBind tbind = number.GetOrAddComponent<TextBind>();
            // Keeps the Number text in step with the book's number field.
            tbind.Bind(skillBookItem,"number");
            
            skillItem.onClick.AddListener(OnSkillClick);
            buyCDText = Util.GetChildRecursion(skillItem.gameObject, "BuyCDText");
            buySkillText = Util.GetChildRecursion(skillItem.gameObject, "BuySkillText");
            buyCDText.GetComponent<Text>().text = DisCDGold.ToString();
            buySkillText.GetComponent<Text>().text = skillBookItem.template.price.ToString();
            ResetBuySkill();
		}

        //初始化技能信息
	    private void InitSkillInfo()
	    {
	        // Every kart with a skill gets a callback: any cast plays the skill-info animation,
	        // loads the caster's portrait and restarts the 1.8-second screen effect, but only the
	        // player's cast shows the duration text.
	        for (int i = 0; i < scene.kartRoleList.Count; i++)
	        {
	            KartRole kartRole = scene.kartRoleList[i];
	            if (kartRole.skill != null)
	            {
	                kartRole.skill.ExecuteSkillCallback += (startTime, cooldown) =>
	                {
	                    skillInfoAnimator.SetTrigger("Open");
	                    skillEffectTime = 1.8f;
                        // A single effect instance is shared, so a cast during a running effect
                        // only resets its timer.
                        if(skillScreenEffect == null)
                        {
                            skillScreenEffect = GameObjectPool.Instantiate(Singleton<GameAssetMgr>.Instance.gameConfig.skillScreenPrefab,Vector3.zero,Quaternion.identity);
                            skillScreenEffect.transform.SetParent(transform,false);
                        }
                        StartCoroutine(Utility.SetImageSprite(skillInfoRoleImage, kartRole.skill.skillUserInfo.template.effectPath));
	                    if (kartRole.IsPlayer)
	                    {
	                        ShowSkillText();
	                    }
                    };
	            }
	        }
	    }

        void ResetBuySkill()
        {
        }

		//点击了技能按钮的回调
		private void OnSkillClick()
		{
            var skill = MonoSingleton<Scene>.Instance.player.skill;
		    // Nothing happens without a skill or while it is still running.
		    if (skill == null || skill.isExecuting)
		        return;

		    Item_userInfo skillBookItem = Account.Instance.item.FindUserItem((int)ItemType.SkillBook);

            bool isSkill = false;
            //背包没有技能书
            if (skillBookItem.number <= 0)
            {
				//显示文字
                StartCoroutine(ShowTip(Utility.GetTxt("ui/key37")));
                SwitchDefine.ShowGift("8");
            }
            else if (!scene.player.skill.isCooldown)
            {
                SwitchDefine.ShowGift("8");
            }
            //是技能消耗
            else
            {
                Account.Instance.item.DeleteItem(ItemType.SkillBook, 1);
                Account.plugin.LogEvent("UseItem_" + (int)ItemType.SkillBook);
                isSkill = true;
            }

		    // ExecuteSkill and the useSkill event only follow a spent book.
		    if (isSkill)
		    {
		        scene.player.ExecuteSkill();
                Singleton<EventDispatcher>.Instance.Dispatch("useSkill");
            }
			ResetBuySkill();
		}

        void SetShopItem(Transform itemTransform, ItemData itemData, Item_userInfo itemInfo)
		{
			Button button = itemTransform.GetComponent<Button>();
			Image icon = Util.GetChildRecursion(itemTransform, "Icon").GetComponent<Image>();
			// The icon is taken from itemIcons by template id, so that table must cover every
			// equipped template.
			icon.sprite = Singleton<GameAssetMgr>.Instance.gameConfig.itemIcons[ itemInfo.templateId ];
			GameObject number = Util.GetChildRecursion(itemTransform, "Number").gameObject;
			Text numberText = number.GetComponent<Text>();
			FunctionBind binding = number.GetOrAddComponent<FunctionBind>();

            //因为这个动画的悲剧命运，要在这里处理文字的改变，绑定数据的处理同样是在动画时进行的
            binding.SetFunc(((x, y) => { numberText.text = itemInfo.number.ToString(); }));
			binding.Bind(itemInfo, "number");

			button.onClick.AddListener(() => {
                // In ShenHe gift mode the click passes showGift as false.
                UseShopItem(itemInfo, Singleton<GameAssetMgr>.Instance.gameConfig.giftMode != UIBuyGift.GiftMode.ShenHe);
            });
		}

        //使用道具，是点击按钮后需要消耗道具的
        public void UseShopItem(Item_userInfo itemInfo, bool showGift = true)
        {
            // Out of stock opens gift 8; otherwise the item is applied only if DeleteItem
            // succeeds, so a failed deletion uses nothing.
            bool isDeleted = false;
            bool isDispatch = true;
            if (itemInfo.number <= 0)
            {
                SwitchDefine.ShowGift("8");
            }
            else if (Account.Instance.item.DeleteItem((ItemType)itemInfo.templateId, 1))
            {
                Account.plugin.LogEvent("UseItem_" + itemInfo.templateId);
                isDeleted = true;
            }

            if (isDeleted)
            {
				// A fresh Item of the same type is built for the player, used, reported through
				// ShopItemUse and then dispatched as useItem.
				Item item = new Item((ItemType)itemInfo.templateId, Scene.Instance.player);
				item.Use(scene.player);
				if (Scene.Instance.player.ShopItemUse != null)
					Scene.Instance.player.ShopItemUse.Invoke(item);
                if (isDispatch)
                {
                    Singleton<EventDispatcher>.Instance.Dispatch("useItem", item.type);
                }
			}
        }

		//设置道具图标
		public void SetObtainedItemIcon(Sprite sprite)
        {
            obtainedItemIcon.sprite = sprite;
			// A null sprite hides the image instead of showing an empty one.
			obtainedItemIcon.enabled = sprite != null;
		}

		//处理玩家输入
		void UpdateInput(float deltaTime)
		{
            // In accelerometer mode touches are ignored completely, and Horizontal reads the tilt.
            if (Account.Instance.setting.isUseAccel)
                return;
            //如果触模点不在界面上，并且是触模点按下或保持状态
            if (!Util.IsPointerOverUIObject() && Util.IsTouchDown())
            {
                // Viewport x runs from 0 to 1, so only the outer quarters steer (x ≤ 0.25 left, x
                // ≥ 0.75 right); each new press resets horizontal to 0 so steering ramps up from
                // the centre.
                Vector2 pos = Camera.main.ScreenToViewportPoint(Util.GetTouchPnt());
                isLeftDown = pos.x <= 0.25f;
                isRightDown = pos.x >= 0.75f;
                if (isLeftDown || isRightDown)
                {
                    dir = pos.x < 0.5f ? -1 : 1;
                    horizontal = 0;
                    isSteerPressed = true;
                }
            }
            // Lifting every finger releases steering and both buttons.
            if (Util.GetTouchCount() <= 0)
            {
                dir = horizontal = 0;
                isLeftDown = isRightDown = isSteerPressed = false;
            }
            leftButton.color = isLeftDown ? pressedColor : normalColor;
            rightButton.color = isRightDown ? pressedColor : normalColor;
            leftButton.transform.localScale = isLeftDown ? new Vector3(0.9f, 0.9f, 1) : Vector3.one;
            rightButton.transform.localScale = isRightDown ? new Vector3(0.9f, 0.9f, 1) : Vector3.one;
            if (isSteerPressed)
            {
                // Steering ramps at 1.5 per second: at 60 frames per second that is about 0.025 a
                // frame, reaching full lock in about 0.67 seconds.
                horizontal += dir * deltaTime * 1.5f;
                horizontal = Mathf.Clamp(horizontal, -1, 1);
            }
		}

		//更新界面
		void UpdateUI()
		{
			//速度
			int tempSpeed = Utility.RoundToInt(CarTemplate.CalcShowMaxSpeed(scene.player.carController.CurrentSpeed));
			// The text is rewritten only when the rounded display speed changes.
			if (tempSpeed != displaySpeed)
			{
				displaySpeed = tempSpeed;
				speedText.text = String.Format (Utility.GetTxt("match/speedFormat"), displaySpeed);
			}

			// The steering buttons are shown only in touch mode and follow the setting live.
			if (steerObj.activeSelf != !Account.Instance.setting.isUseAccel)
				steerObj.SetActive(!Account.Instance.setting.isUseAccel);

			//圈数
			if (turnNumberText.gameObject.activeSelf)
			{
				int playerTurnNumber = scene.player.turnNumber;
				// The lap text shows the player's lap out of the match's lap count, rewritten only
				// when the lap changes.
				if (playerTurnNumber != turnNumber)
				{
					turnNumber = playerTurnNumber;
					turnNumberText.text = String.Format (Utility.GetTxt("match/turnNumberFormat"), scene.player.turnNumber,SettlementManager.Instance.matchCondition.turnNumber);
				}
			}

			//时间
			float time = Time.time - scene.startTime;
			// Refreshes once per second; for example 125.3 seconds gives 02 : 05.
			if (time - gameTime >= 1)
			{
				gameTime = time;
				gameTimeText.Remove(0, gameTimeText.Length);
				gameTimeText.AppendFormat("{0:00} : {1:00}", Mathf.FloorToInt(gameTime / 60), Mathf.FloorToInt(gameTime % 60));
				timeText.text = gameTimeText.ToString();
			}

			//获得的金币数量
			if (gotGoldCount != scene.player.gotGoldCount)
			{
				gotGoldCount = scene.player.gotGoldCount;
                gotGold.text = String.Format("x{0}", gotGoldCount);
			}

			//技能cd时间进度条
			float fill = 0;
		    var skill = scene.player.skill;
            // While isCooldown is false the overlay fills by 1 minus cooldownRate; otherwise it is
            // empty.
            if (skill != null && !skill.isCooldown)
			{
				fill = 1 - skill.cooldownRate;
			}
			if (skillCooldown.fillAmount != fill)
				skillCooldown.fillAmount = fill;

		    // Closes the overtake animation 1.5 seconds after the last counted gain.
		    if (isShowRank && Time.time - rankShowTime >= 1.5f)
		    {
		        isShowRank = false;
		        overtakeAni.SetTrigger("close");
		    }
		}

	    /// <summary>
	    /// Only called while an effect exists; when the timer runs out, AutoDestroyEffect is
	    /// attached and the reference dropped, so the next cast creates a new effect.
	    /// </summary>
	    public void UpdateSkillEffect(float deltaTime)
	    {
	        skillEffectTime -= deltaTime;
	        if (skillEffectTime <= 0)
	        {
	            skillScreenEffect.AddComponent<AutoDestroyEffect>();
	            skillScreenEffect = null;
	        }
	    }

		void Update()
		{
			float deltaTime = Time.deltaTime;
			// Input runs before UpdateUI so the steering buttons show this frame's touches.
			UpdateInput (deltaTime);
			UpdateUI ();

		    if (carsProgress.activeSelf)
		    {
		        UpdateCarProgress();
		    }

            if (eliminationCountdown.activeSelf)
            {
                UpdateEliminationCountdown();
            }

            if (accelerationText.gameObject.activeSelf)
                UpdateAccelerationText();

            if (skillDurationText.gameObject.activeSelf)
                UpdateSkillText();

            if (skillScreenEffect != null)
                UpdateSkillEffect(deltaTime);

			// The Escape key, which is the back button on Android, asks to leave the match.
			if(Input.GetKeyUp(KeyCode.Escape))
				AskExitMatch();
		}

		public void AskExitMatch()
		{
			// The game stays paused while the dialog is open; confirming resumes, clears every UI
			// panel and opens the main screen, while cancelling only resumes.
			Utility.PauseGame(true);
			UIConfirmDialog.Open(Utility.GetTxt("ui/key32"), () => {
				Utility.ResumeGame();
				Singleton<UIPanelManager>.Instance.Clear();
                UIMain.Open(true);
            }, () => { 
				Utility.ResumeGame();
			});
		}

		//点击了设置回调
		void OnOpenSettingClicked(EventTrigger go, UnityEngine.EventSystems.PointerEventData data)
        {
			UISetting.Open(true);
        }

		//使用了道具回调
		void OnObtainedItemClicked(EventTrigger go, UnityEngine.EventSystems.PointerEventData data)
        {
			// UseObtainedItem returning false means nothing was used, which shows a tip.
			if (!Scene.Instance.player.UseObtainedItem())
            {
				StartCoroutine(ShowTip(Utility.GetTxt("ui/key35")));
			}
		}

        //初始化赛车进度条
        private void InitCarsProgress(GameObject carsProgress)
	    {
	        // The slider's Handle image is the template: the first kart uses it and each further
	        // kart gets a clone under the same parent, named after the kart's template.
	        carProgress = carsProgress.GetComponent<Slider>();
	        Image startHandle = Util.GetChildRecursion(carProgress.gameObject, "Handle").GetComponent<Image>();
	        kartRoleMap = new Dictionary<KartRole, Image>();
	        Transform parent = startHandle.transform.parent;
	        for (int i = 0; i < Scene.Instance.kartRoleList.Count; i++)
	        {
	            KartRole role = Scene.Instance.kartRoleList[i];

	            Image image = i == 0 ? startHandle : GameObject.Instantiate(startHandle.gameObject).GetComponent<Image>();
	            image.transform.SetParent(parent,false);
	            image.gameObject.name = role.roleUserInfo.template.name;
                image.sprite = role.headIcon;
	            // Any change of death type greys that kart's head icon.
	            role.deathTypeChange += (DeathType deathType) =>
	            {
	                if (image != null)
	                {
	                    image.material = Singleton<GameAssetMgr>.Instance.gameConfig.uiGray;
	                }
	            };

	            kartRoleMap.Add(role, image);
	        }
	    }

        //更新赛车进度条的距离
        public void UpdateCarProgress()
	    {
	        //赛道比赛总距离
	        float totalDis = SettlementManager.Instance.totalMileage;
	        // Every kart in kartRoleList must have been there when the bar was built, or the
	        // dictionary lookup throws.
	        for (int i = 0; i < Scene.Instance.kartRoleList.Count; i++)
	        {
	            KartRole role = Scene.Instance.kartRoleList[i];
	            Image handle = kartRoleMap[role];

	            //赛车已经比赛的距离
	            float dis = role.racingDistance;
	            // Example: 1200 of 3000 gives 0.4; distance past the total is clamped to 1.
	            float finalDis = Mathf.Clamp01(dis/totalDis);

	            Vector2 anchorMin = handle.rectTransform.anchorMin;
	            Vector2 anchorMax = handle.rectTransform.anchorMax;

	            // Setting both anchors to the same x pins the head icon at that fraction of the
	            // bar.
	            anchorMin.x = anchorMax.x = finalDis;
	            handle.rectTransform.anchorMin = anchorMin;
	            handle.rectTransform.anchorMax = anchorMax;
	        }
	    }

        /// <summary>
        /// Shows the tip's parent panel for 1.5 seconds of scaled time, then hides it again.
        /// </summary>
        IEnumerator ShowTip(string text)
		{
			tips.text = text;
			tips.transform.parent.gameObject.SetActive(true);
			yield return new WaitForSeconds(1.5f);
			tips.transform.parent.gameObject.SetActive(false);
		}
    }
}
