/*
 * Runs the main menu screen. The static Open saves the account and finalizes any current Scene. A
 * coroutine on the Engine then loads the main scene, records camera positions, clears the panel
 * stack and pushes the Main prefab. Once opened, the panel binds currency texts and adds observers
 * for heart, heart timer, gift timer and the current car and role ids; OnClosed removes those same
 * five observers. Car or role changes rebuild the model on the Platform through
 * UpdateStrengthEffect, which the static isLoadingEffect flag serializes. Update eases the camera,
 * spins the platform, and turns touches on layer-9 models into drags or taps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

namespace Jalledex
{
    public class UIMain : UIGiftPopupBehaviour
    {

        /// <summary>
        /// One-shot callback that OnOpened runs after Instance is set and then clears, so each
        /// assignment fires on the next opening only.
        /// </summary>
        public static Action onOpenAction;
        public static Camera cam;
        /// <summary>
        /// originCamPos, destCamPos and uiCamPos are all taken from the main camera's local
        /// position after the scene loads; Update eases the camera toward destCamPos every frame,
        /// so writing destCamPos moves the camera smoothly rather than instantly.
        /// </summary>
        public static Vector3 originCamPos;
        public static Vector3 destCamPos;
        public static Vector3 uiCamPos;
        /// <summary>
        /// First child of Platform after the last model build, or null; OnResumed and
        /// UpdateStrengthEffect look for its "Seat" child.
        /// </summary>
        static Transform carObject;
        /// <summary>
        /// Last strength template applied by UpdateStrengthEffect, reset to null on each main-scene
        /// load.
        /// </summary>
        public static CarStrengthTemplate strengthTemplate;

        /// <summary>
        /// 是否显示人物
        /// </summary>
        public static bool isShowRole = true;

        //单例模式
        static UIMain instance;
        /// <summary>
        /// Assigned in OnOpened and not cleared in OnClosed, so it keeps referring to the last
        /// opened main panel.
        /// </summary>
        public static UIMain Instance { get { return instance; } }

        /// <summary>
        /// Invoked from Update when a layer-9 model is tapped; OnOpened sets it to open
        /// UIPlayerInfo.
        /// </summary>
        public static Action onModelClicked;
        
        /// <summary>
        /// 打开
        /// </summary>
        /// <param name="showGift"></param>
        public static void Open(bool showGift)
        {
            //如果场景存在，则先释放场景的资源
            if (MonoSingleton<Scene>.Instance != null)
            {
                // The account is saved before the current scene's resources are released.
                Account.Save();
                MonoSingleton<Scene>.Instance.Finalization();
            }
            // Open is static and may run while no UIMain exists, so the loading coroutine is
            // hosted on the Engine singleton.
            Singleton<Engine>.Instance.StartCoroutine(GotoMainScene(showGift));
        }

        /// <summary>
        /// Acts as a simple lock for UpdateStrengthEffect; GotoMainScene resets it so a run left
        /// unfinished by an earlier panel cannot block the new one.
        /// </summary>
        static bool isLoadingEffect = false;

        /// <summary>
        /// 载入主场景
        /// </summary>
        /// <returns></returns>
        static IEnumerator GotoMainScene(bool showGift)
        {
            var op = AssetManager.LoadLevelAsync("Scene/zhuchangjing.unity");
            // Waits for the level load to finish so Camera.main below refers to the new scene's
            // camera.
            yield return Singleton<Engine>.Instance.StartCoroutine(op);

            cam= Camera.main;
            Vector3 pos = cam.transform.localPosition;
            originCamPos = pos;
            destCamPos =pos;

            uiCamPos = pos;
            // uiCamPos keeps the camera's y and z; only x is replaced with 58.
            uiCamPos.x = 58;

            // Clearing the stack first leaves the main panel as the only open panel.
            Singleton<UIPanelManager>.Instance.Clear();

            //打开主界面
            var item = new GiftPanelItem();
            item.isModal = false;
            item.isShowGift = showGift;
            item.giftKey = "1";
            isLoadingEffect = false;
            carObject = null;
            strengthTemplate = null;

            Utility.PushUI<UIMain>("UI/Main.prefab", item);
        }

        Text giftTimeText;
        Text heartText;
        Text heartTimeText;

        public override IEnumerator OnOpened()
        {
            // Exit is disabled while the main screen is open and re-enabled in OnClosed.
            Account.plugin.EnableExitAction(false);

            onModelClicked = () => UIPlayerInfo.Open();

            //显示时间
            giftTimeText = Util.GetChildRecursion(item.panel, "Time_Gift1").GetComponent<Text>();
            // Called once with null arguments to fill the text immediately; the handlers ignore
            // both arguments and read Account directly, so later changes arrive through the
            // observer.
            onGiftTimeChanged(null, null);
            Account.Instance.currency.AddPropObserver("leftTimeGiftSeconds", onGiftTimeChanged);
           
            // Car and role changes share one handler, and either one rebuilds the whole platform
            // model.
            Account.Instance.car.AddPropObserver("curCarId", OnCarRoleChanged);
            Account.Instance.role.AddPropObserver("curRoleId", OnCarRoleChanged);
            InitSceneCarRole();
            
            //单例记录
            instance = this;

            // Runs after Instance is set, so a pending callback can use it; clearing it keeps it
            // from running on later openings.
            if (onOpenAction != null)
            {
                onOpenAction();
                onOpenAction = null;
            }

            Util.GetOrAddChildComponent<TextBind>(item.panel, "Text_Gold").Bind(Account.Instance.currency, "gold");
            Util.GetOrAddChildComponent<TextBind>(item.panel, "Text_Star").Bind(Account.Instance.currency, "star");
            Util.GetOrAddChildComponent<TextBind>(item.panel, "Text_Diamond").Bind(Account.Instance.currency, "diamond");

            //显示体力
            heartText = Util.GetChildRecursion(item.panel, "Text_Heart").GetComponent<Text>();
            onHeartChanged(null, null);
            Account.Instance.currency.AddPropObserver("heart", onHeartChanged);

            //显示体力恢复时间
            heartTimeText = Util.GetChildRecursion(item.panel, "Text_HeartTime").GetComponent<Text>();
            onHeartTimeChanged(null, null);
            Account.Instance.currency.AddPropObserver("leftAddHeartSeconds", onHeartTimeChanged);

            return base.OnOpened();
        }

        public override void OnClosed()
        {
            // Each observer added in OnOpened must be removed here, or the handlers would keep
            // writing to this panel's texts after it closes.
            Account.plugin.EnableExitAction(true);
            Account.Instance.currency.RemovePropObserver("heart", onHeartChanged);
            Account.Instance.currency.RemovePropObserver("leftAddHeartSeconds", onHeartTimeChanged);
            Account.Instance.currency.RemovePropObserver("leftTimeGiftSeconds", onGiftTimeChanged);
            Account.Instance.car.RemovePropObserver("curCarId", OnCarRoleChanged);
            Account.Instance.role.RemovePropObserver("curRoleId", OnCarRoleChanged);
        }

        public override void OnResumed()
        {
            base.OnResumed();
            // Re-shows the car's seat when the panel resumes; nothing happens if no car is built
            // or it has no Seat child.
            if (carObject != null)
            {
                var seat = Util.GetChildRecursion(carObject, "Seat");
                if (seat != null)
                {
                    seat.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// With heart 3 and a maximum of 5 this shows "3/5"; a heart above the maximum, such as 7,
        /// shows just "7".
        /// </summary>
        void onHeartChanged(string name , object value)
        {
            //体力未超过上限时,显示当前体力/上限
            if (Account.Instance.currency.heart <= CurrencyData.MaxHeartCount)
            {                
                heartText.text = string.Format("{0}/{1}", Account.Instance.currency.heart, CurrencyData.MaxHeartCount);
            }
            else
            {
                heartText.text = Account.Instance.currency.heart.ToString();
            }
        }

        void onHeartTimeChanged(string name, object value)
        {
            // The recovery timer is shown only while heart is below the maximum; otherwise the
            // text is emptied.
            bool show = Account.Instance.currency.heart < CurrencyData.MaxHeartCount;
            string val = string.Empty;

            if (show)
            {
                int totalSecond = Mathf.Max(0, (int)Account.Instance.currency.leftAddHeartSeconds);
                // The seconds are packed into a DateTime to format them; 125 seconds gives minute
                // 2 and second 5, shown as "02:05".
                DateTime dt = new DateTime(2000, 1, 1, 1, totalSecond / 60, totalSecond % 60);
                val = string.Format("{0:mm:ss}", dt);
            }
            heartTimeText.text = val;
        }

        /// <summary>
        /// Builds a pointer event at the mouse position and raycasts it through every UI raycaster;
        /// any hit counts as the pointer being over UI.
        /// </summary>
        public static bool IsPointerOverUIObject()
        {
            PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
            eventDataCurrentPosition.pressPosition = Input.mousePosition;
            eventDataCurrentPosition.position = Input.mousePosition;

            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

            return results.Count > 0;
        }

        void Update()
        {   
            //攝像機面向主角移动 
            cam.transform.localPosition = Vector3.Lerp(cam.transform.localPosition, destCamPos, Time.deltaTime * 3);

            if (Platform != null)
            {
                // Turns the platform 8 degrees per second around its y axis.
                Platform.Rotate(0, Time.deltaTime * 8, 0);
            }

            // Camera and platform still update while the pointer is over UI, but touches there
            // never select or rotate a model.
            if (Util.IsPointerOverUIObject())
            {
                return;
            }

            //鼠标抬起
            if (Util.IsTouchUp())
            {
                // A tap counts only if this touch began on a model; the click check runs before
                // the branch below drops the selection.
                if (isDown && selectedTransform != null)
                {

                    // Movement under 10 pixels between press and release is a tap: a press at
                    // (100,200) released at (105,204) moves about 6.4 and triggers onModelClicked.
                    if ((Util.GetTouchPnt() - downPnt).magnitude < 10)
                    {
                        if (onModelClicked != null)
                        {
                            onModelClicked();
                        }
                    }
                }

                isDown = false;
            }

            //鼠标按下
            if (Util.IsTouchDown())
            {
                isDown = true;

                Vector3 pnt = Util.GetTouchPnt();
                downPnt = lastPnt = pnt;

                Ray ray = Camera.main.ScreenPointToRay(pnt);
                RaycastHit hit;
                // The mask 1<<9 limits the ray to layer 9, up to 10000 units away.
                if (Physics.Raycast(ray, out hit, 10000, 1 << 9))
                {
                    selectedTransform = hit.collider.transform;
                }
                else
                {
                    selectedTransform = null;
                }
            }
            //鼠标按住
            else if (Util.IsTouchHold())
            {
                if (selectedTransform != null)
                {
                    Vector3 pnt = Util.GetTouchPnt();
                    // The angle is the horizontal drag times 10 times deltaTime: going from x=300
                    // to x=280 at dt 0.02 turns the model 4 degrees around world up.
                    selectedTransform.Rotate(Vector3.up, (lastPnt.x - pnt.x) * 10 * Time.deltaTime, Space.World);

                    lastPnt = pnt;
                }
            }
            else
            {
                // When the touch is neither pressed nor held, the selection is dropped.
                selectedTransform = null;
            }

        }

        void onGiftTimeChanged(string name, object value)
        {
            bool show = Account.Instance.currency.leftTimeGiftSeconds > 0;
            string val = string.Empty;
            if (show)
            {
                // 3725 seconds gives hour 1, minute 2 and second 5, shown as "01:02:05".
                int totalSecond = Mathf.Max(0, (int)Account.Instance.currency.leftTimeGiftSeconds);
                int hour = totalSecond / 3600;
                int minute = (totalSecond - hour * 3600) / 60 ;
                DateTime dt = new DateTime(2000, 1, 1, hour, minute, totalSecond % 60);
                val = dt.ToString("HH:mm:ss");
            }
            giftTimeText.text = val;

            // The parent container is toggled only when its state differs, so it is hidden while
            // no gift time remains.
            if (show != giftTimeText.transform.parent.gameObject.activeSelf)
            {
                giftTimeText.transform.parent.gameObject.SetActive(show);
            }

        }

        void OnCarRoleChanged(string name, object value)
        {
            InitSceneCarRole();
        }

        /// <summary>
        /// 初始化场景车辆和人物
        /// </summary>
        void InitSceneCarRole()
        {      
            RoleUserInfo roleUserInfo = Account.Instance.role.GetCurRoleUserInfo();
            CarUserInfo carUserInfo = Account.Instance.car.GetCurCarUserInfo();
            // Passes carChanged=true so the platform is rebuilt, and no strength template so the
            // equipped one is looked up.
            StartCoroutine(UpdateStrengthEffect(true, carUserInfo.template, roleUserInfo.template));
        }

        Transform platform;
        public Transform Platform
        {
            get
            {
                // Unity's overloaded null check treats a destroyed Transform as null, so after a
                // scene reload the cached platform is found again by name.
                if (platform == null)
                {
                    platform = GameObject.Find("Platform").transform;
                }

                return platform;
            }
        }

        /// <summary>
        /// 更新改装效果
        /// </summary>
        /// <param name="carTemplate"></param>
        /// <param name="strengthTemplate"></param>
        /// <returns></returns>
        public IEnumerator UpdateStrengthEffect(bool carChanged,CarTemplate carTemplate, RoleTemplate roleTemplate, CarStrengthTemplate strengthTemplate = null)
        {
            // Polls once per frame until no other run holds the flag.
            while (isLoadingEffect)
            {
                yield return null;
            }

            isLoadingEffect = true;
            // Panel input stays off for the whole run so buttons cannot start another change
            // midway.
            Singleton<UIPanelManager>.Instance.panelStack.EnableInput(false);

            if (carChanged)
            {
                // Immediate destruction matters because GetChild(0) below must not see the old
                // model, which a deferred destroy would still leave in place this frame.
                Util.DestroyChildrenImmediate(Platform.gameObject);

                yield return StartCoroutine(Utility.ShowRoleModel(this, () => Platform.gameObject, carTemplate, roleTemplate));
            }

            if (Platform.childCount > 0)
            {
                // The car is expected to be the first child that ShowRoleModel puts under the
                // platform.
                carObject = Platform.GetChild(0);
            }
            else
            {
                carObject = null;
            }
 
            //还原人物
            if (carObject != null)
            {
                var seat = Util.GetChildRecursion(carObject, "Seat");
                if (seat != null)
                {
                    seat.gameObject.SetActive(isShowRole);
                }
            }

            //显示车辆改装效果
            if (carObject != null)
            {

                // The previous effect is cleared before a new one is applied, so effects do not
                // stack.
                Utility.ClearCarStrengthEffect(carObject.gameObject);

                // A null parameter means the equipped strength is used; with none equipped no
                // effect is shown and the static template becomes null.
                if (strengthTemplate == null)
                {
                    var userInfo = Account.Instance.car.GetEquippedStrengthUserInfo();
                    if (userInfo != null)
                    {
                        strengthTemplate = userInfo.template;
                    }
                }
                
                if (strengthTemplate != null)
                {
                    yield return StartCoroutine(Utility.ShowCarStrengthEffect(this, carObject.gameObject, strengthTemplate));
                }
            }

            // The class prefix is needed because the strengthTemplate parameter shadows the static
            // field.
            UIMain.strengthTemplate = strengthTemplate;
            Singleton<UIPanelManager>.Instance.panelStack.EnableInput(true);
            // The flag is released only here, after input is re-enabled.
            isLoadingEffect = false;
        }

        bool isDown = false;
        Vector3 lastPnt;
        Vector3 downPnt;
       
        Transform selectedTransform = null;

        /// <summary>
        /// 获取对象监听对象
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, EventTrigger.PointerHandler> GetClickedHandlers()
        {
            //get the handlers
            Dictionary<string, EventTrigger.PointerHandler> handlers = new Dictionary<string, EventTrigger.PointerHandler>();

            // Keys are child paths below the panel, with slashes for nested children;
            // Dictionary.Add throws on a duplicate key.
            handlers.Add("Button_Back", new EventTrigger.PointerHandler(OnBackClicked));
            handlers.Add("Button_Level", new EventTrigger.PointerHandler(OnLevelClicked));

            handlers.Add("System/Button_s1", new EventTrigger.PointerHandler(OnS1Clicked));
            handlers.Add("System/Button_s2", new EventTrigger.PointerHandler(OnS2Clicked));
            handlers.Add("System/Button_s3", new EventTrigger.PointerHandler(OnS3Clicked));

            handlers.Add("System/Button_Setting", new EventTrigger.PointerHandler(OnSettingClicked));
            handlers.Add("Menu/Button_m1", new EventTrigger.PointerHandler(OnM1Clicked));
            handlers.Add("Menu/Button_m2", new EventTrigger.PointerHandler(OnM2Clicked));
            handlers.Add("Menu/Button_m3", new EventTrigger.PointerHandler(OnM3Clicked));
            handlers.Add("Menu/Button_m4", new EventTrigger.PointerHandler(OnM4Clicked));

            handlers.Add("activityIcon/Button_a1", new EventTrigger.PointerHandler(OnA1Clicked));
            handlers.Add("activityIcon/Button_a2", new EventTrigger.PointerHandler(OnA2Clicked));

            //礼包
            handlers.Add("Button_Gift1", new EventTrigger.PointerHandler(OnTimeGiftClicked));

            handlers.Add("Button_Shop", new EventTrigger.PointerHandler(OnShopClicked));
            handlers.Add("Button_AddHeart", new EventTrigger.PointerHandler(OnAddHeartClicked));
            handlers.Add("Button_AddGold", new EventTrigger.PointerHandler(OnAddGoldClicked));
            handlers.Add("Button_AddDiamond", new EventTrigger.PointerHandler(OnAddDiamondClicked));
            handlers.Add("Button_Help", new EventTrigger.PointerHandler(OnHelpClicked));
   
            return handlers;
        }

        void OnSettingClicked(EventTrigger go, PointerEventData data)
        {
            UISetting.Open(false);
        }

        void OnShopClicked(EventTrigger go, PointerEventData data)
        {
            UIShop.Open(false, UIShop.PageType.Diamond);
        }

        void OnAddHeartClicked(EventTrigger go, PointerEventData data)
        {
            UIShop.Open(true, UIShop.PageType.Heart);
        }

        void OnAddGoldClicked(EventTrigger go, PointerEventData data)
        {
            UIShop.Open(true, UIShop.PageType.Gold);
        }

        void OnAddDiamondClicked(EventTrigger go, PointerEventData data)
        {
            UIShop.Open(true, UIShop.PageType.Diamond);
        }

        void OnHelpClicked( EventTrigger go,PointerEventData data)
        {
            UIHelp.Open();
        }

        void OnBackClicked(EventTrigger go, PointerEventData data)
        {
            // All panels are cleared before the start screen opens.
            Singleton<UIPanelManager>.Instance.Clear();
            UIStart.Open();
        }

        void OnLevelClicked(EventTrigger go, PointerEventData data)
        {
            // The level screen opens only after a car is chosen; the chosen car info is not used
            // here.
            UICarSelect.Open( (carUserInfo) =>
            {             
                UILevel.Open();
            });
        }

        void OnS1Clicked(EventTrigger go, PointerEventData data)
        {
            UIWonderful.Open();
        }

        void OnS2Clicked(EventTrigger go, PointerEventData data)
        {
            UILuckyBox.Open();
        }

        void OnS3Clicked(EventTrigger go, PointerEventData data)
        {
            UIItem.Open(true, 0, true);
        }

        void OnM1Clicked(EventTrigger go, PointerEventData data)
        {
            UICar.Open(true);
        }

        void OnM2Clicked(EventTrigger go, PointerEventData data)
        {
            UIRole.Open(true);
        }

        void OnM3Clicked(EventTrigger go, PointerEventData data)
        {
            UITask.Open();
        }

        void OnM4Clicked(EventTrigger go, PointerEventData data)
        {
            UILunpan.Open();
        }

        void OnA1Clicked(EventTrigger go, PointerEventData data)
        {
            UIDailySigned.Open();
        }

        void OnA2Clicked(EventTrigger go, PointerEventData data)
        {
            UIEveryDayChallenge.Open();
        }

        void OnTimeGiftClicked(EventTrigger go, PointerEventData data)
        {
            ShopTemplate template = Singleton<GameAssetMgr>.Instance.shopDB.GetRow<ShopTemplate>(18);

            // On a successful purchase the remaining gift time is set to zero, so
            // onGiftTimeChanged hides the timer container the next time it runs.
            UIBuyGift.Open(template, (success) =>
                {
                    if (success)
                    {//购买成功,则清零剩余时间
                        Account.Instance.currency.leftTimeGiftSeconds = 0;
                    }
                },
                false,true);
        }
    }
}
