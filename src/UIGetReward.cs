/*
 * Reward popup driven by static fields. Every Open overload reduces its input to flat int arrays
 * of id-or-type and count pairs and ends in the five-array Open. That method saves the account,
 * stores the arrays, resets OnConfirm, Tips and ButtonText, and pushes a modal panel. OnOpened
 * reads the statics to set the texts, hook the OK button and build one entry per pair from a
 * template row. AddRewardToAccount reads the same statics to credit the account, but nothing in
 * this class calls it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalledex
{
    public class UIGetReward : UIScriptBehaviour
    {
        /// <summary>
        /// Pairs of item id and count: even indices hold ids, odd indices hold counts.
        /// </summary>
        public static int[] items;

        /// <summary>
        /// Pairs of currency type and amount.
        /// </summary>
        public static int[] currencys;

        /// <summary>
        /// Role ids at even indices. Odd slots are skipped, and each role displays and grants as
        /// one.
        /// </summary>
        public static int[] roles;

        /// <summary>
        /// Pairs of car template id and chip count.
        /// </summary>
        public static int[] carChips;

        /// <summary>
        /// Car template ids at even indices with a stride of 2, like roles; each is shown with
        /// count 1.
        /// </summary>
        public static int[] cars;

        /// <summary>
        /// Invoked after OK pops the popup. Every five-array Open resets it to null, so a value set
        /// before the call is lost.
        /// </summary>
        public static Action OnConfirm;

        public static string Tips;

        public static string ButtonText;

        /// <summary>
        /// Currency-only popup; for example, {gold type, 100} produces one entry.
        /// </summary>
        public static void Open(int[] currencys)
        {
            Open(null, currencys, null, null, null);
        }

        /// <summary>
        /// Wraps a single type and count as the items array.
        /// </summary>
        public static void Open(int itemType, int number)
        {
            Open(new int[2]
            {
            itemType,
            number
            }, null, null, null, null);
        }

        /// <summary>
        /// Splits a mixed reward list into item, currency, role and chip arrays through the
        /// adapters, with each record itemLenPerReward ints long. The cars array is not filled.
        /// </summary>
        public static void Open(int[] rewards, int itemLenPerReward)
        {
            Open(ItemAdapterManager.GetItemArray(rewards, ItemAdapterManager.ItemAdapter, itemLenPerReward), ItemAdapterManager.GetItemArray(rewards, ItemAdapterManager.CurrencyAdapter, itemLenPerReward), ItemAdapterManager.GetItemArray(rewards, ItemAdapterManager.RoleAdapter, itemLenPerReward), ItemAdapterManager.GetItemArray(rewards, ItemAdapterManager.CarChipsAdapter, itemLenPerReward), null);
        }

        /// <summary>
        /// Each present part of the template becomes a single pair; absent parts stay null and draw
        /// no entry.
        /// </summary>
        public static void Open(LuckyTemplate temp)
        {
            int[] itemRewards = null;
            int[] currencyRewards = null;
            int[] chipRewards = null;
            if (temp.itemData != null)
            {
                itemRewards = new int[2]
                {
                (int)temp.itemData.typeEnum,
                temp.itemData.count
                };
            }
            if (temp.currencyData != null)
            {
                currencyRewards = new int[2]
                {
                (int)temp.currencyData.typeEnum,
                temp.currencyData.count
                };
            }
            if (temp.chipsData != null)
            {
                chipRewards = new int[2]
                {
                temp.chipsData.templateId,
                temp.chipsData.number
                };
            }
            Open(itemRewards, currencyRewards, null, chipRewards, null);
        }

        /// <summary>
        /// The same mapping as the LuckyTemplate overload, applied to the other template type.
        /// </summary>
        public static void Open(LunpanTemplate temp)
        {
            int[] itemRewards = null;
            int[] currencyRewards = null;
            int[] chipRewards = null;
            if (temp.itemData != null)
            {
                itemRewards = new int[2]
                {
                (int)temp.itemData.typeEnum,
                temp.itemData.count
                };
            }
            if (temp.currencyData != null)
            {
                currencyRewards = new int[2]
                {
                (int)temp.currencyData.typeEnum,
                temp.currencyData.count
                };
            }
            if (temp.chipsData != null)
            {
                chipRewards = new int[2]
                {
                temp.chipsData.templateId,
                temp.chipsData.number
                };
            }
            Open(itemRewards, currencyRewards, null, chipRewards, null);
        }

        /// <summary>
        /// Concatenates the pairs of all templates in list order. Missing parts yield empty arrays
        /// rather than null, and these draw no rows either.
        /// </summary>
        public static void Open(List<LuckyTemplate> temps)
        {
            List<int> itemRewards = new List<int>();
            List<int> currencyRewards = new List<int>();
            List<int> chipRewards = new List<int>();
            foreach (LuckyTemplate temp in temps)
            {
                if (temp.itemData != null)
                {
                    itemRewards.Add((int)temp.itemData.typeEnum);
                    itemRewards.Add(temp.itemData.count);
                }
                if (temp.currencyData != null)
                {
                    currencyRewards.Add((int)temp.currencyData.typeEnum);
                    currencyRewards.Add(temp.currencyData.count);
                }
                if (temp.chipsData != null)
                {
                    chipRewards.Add(temp.chipsData.templateId);
                    chipRewards.Add(temp.chipsData.number);
                }
            }
            Open(itemRewards.ToArray(), currencyRewards.ToArray(), null, chipRewards.ToArray(), null);
        }

        public static void Open(int[] items, int[] currencys, int[] roles, int[] carChips, int[] cars)
        {
            // The account is saved before any static field changes.
            Account.Save();
            UIGetReward.items = items;
            UIGetReward.currencys = currencys;
            UIGetReward.roles = roles;
            UIGetReward.carChips = carChips;
            UIGetReward.cars = cars;
            OnConfirm = null;
            Tips = string.Empty;
            ButtonText = string.Empty;
            UIPanelItem item = new UIPanelItem();
            item.hideBelowUI = false;
            item.isModal = true;
            Utility.PushUI<UIGetReward>("UI/GetReward.prefab", item);
        }

        public override System.Collections.IEnumerator OnOpened()
        {
            Util.GetChildRecursion(item.panel, "Text_Tips").GetComponent<Text>().text = Tips;
            // The prefab's own button label is kept unless a non-empty ButtonText was given.
            if (!string.IsNullOrEmpty(ButtonText))
            {
                Util.GetChildRecursion(item.panel, "Text_Button").GetComponent<Text>().text = ButtonText;
            }
            // GetOrAddComponent guarantees an EventTrigger on Button_OK before the click handler
            // is attached.
            Util.GetOrAddComponent<EventTrigger>(Util.GetChildRecursion(item.panel, "Button_OK")).onClicked += OnConfirmClicked;
            InitItems();
            return null;
        }

        /// <summary>
        /// The base version prints only the count; a subclass can override it to use the name as
        /// well.
        /// </summary>
        protected virtual void InitTextNumber(Text text, string name, int number)
        {
            text.text = number.ToString();
        }

        protected void InitItems()
        {
            GameObject content = Util.GetChildRecursion(item.panel, "Content");
            // The first child of Content is the entry template. Clones are appended in the order
            // currencies, items, roles, chips, cars, and the template is destroyed at the end.
            GameObject entryTemplate = content.transform.GetChild(0).gameObject;
            GameObject entry = null;
            if (currencys != null)
            {
                for (int i = 0; i < currencys.Length; i += 2)
                {
                    int currencyType = currencys[i];
                    int count = currencys[i + 1];
                    entry = Instantiate(entryTemplate);
                    entry.transform.SetParent(content.transform, false);
                    // Currency icons and names come from CurrencyTool rather than a table row.
                    Util.GetChildRecursion(entry, "Image_Icon").GetComponent<Image>().sprite = CurrencyTool.getMoneyIconSprite((CurrencyType)currencyType);
                    InitTextNumber(Util.GetChildRecursion(entry, "Text_Number").GetComponent<Text>(), CurrencyTool.getMoneyTypeNameCN((CurrencyType)currencyType), count);
                }
            }
            if (items != null)
            {
                for (int j = 0; j < items.Length; j += 2)
                {
                    int itemId = items[j];
                    int count = items[j + 1];
                    // Item entries read their icon and name from the item table row keyed by the
                    // even-index value.
                    ItemTemplate itemTemplate = Singleton<GameAssetMgr>.Instance.itemDB.GetRow<ItemTemplate>(itemId);
                    entry = Instantiate(entryTemplate);
                    entry.transform.SetParent(content.transform, false);
                    Util.GetChildRecursion(entry, "Image_Icon").GetComponent<Image>().sprite = itemTemplate.iconSprite;
                    InitTextNumber(Util.GetChildRecursion(entry, "Text_Number").GetComponent<Text>(), itemTemplate.name, count);
                }
            }
            if (roles != null)
            {
                for (int k = 0; k < roles.Length; k += 2)
                {
                    entry = Instantiate(entryTemplate);
                    entry.transform.SetParent(content.transform, false);
                    RoleTemplate roleTemplate = Singleton<GameAssetMgr>.Instance.roleDB.GetRow<RoleTemplate>(roles[k]);
                    // Role icons, like car icons, load by path through ImageSpriteLoader.
                    Util.GetOrAddComponent<ImageSpriteLoader>(Util.GetChildRecursion(entry, "Image_Icon")).SetPath(roleTemplate.headIconPath);
                    InitTextNumber(Util.GetChildRecursion(entry, "Text_Number").GetComponent<Text>(), roleTemplate.name, 1);
                }
            }
            if (carChips != null)
            {
                for (int l = 0; l < carChips.Length; l += 2)
                {
                    entry = Instantiate(entryTemplate);
                    entry.transform.SetParent(content.transform, false);
                    CarTemplate carTemplate = Singleton<GameAssetMgr>.Instance.carDB.GetRow<CarTemplate>(carChips[l]);
                    int count = carChips[l + 1];
                    Util.GetOrAddComponent<ImageSpriteLoader>(Util.GetChildRecursion(entry, "Image_Icon")).SetPath(carTemplate.chipsIconPath);
                    InitTextNumber(Util.GetChildRecursion(entry, "Text_Number").GetComponent<Text>(), carTemplate.name, count);
                }
            }
            if (cars != null)
            {
                for (int m = 0; m < cars.Length; m += 2)
                {
                    entry = Instantiate(entryTemplate);
                    entry.transform.SetParent(content.transform, false);
                    CarTemplate carTemplate = Singleton<GameAssetMgr>.Instance.carDB.GetRow<CarTemplate>(cars[m]);
                    // Whole cars reuse the chip icon path of their car template.
                    Util.GetOrAddComponent<ImageSpriteLoader>(Util.GetChildRecursion(entry, "Image_Icon")).SetPath(carTemplate.chipsIconPath);
                    InitTextNumber(Util.GetChildRecursion(entry, "Text_Number").GetComponent<Text>(), carTemplate.name, 1);
                }
            }
            // Unity's Destroy is deferred to the end of the frame, so the template stays in the
            // hierarchy until then.
            Destroy(entryTemplate);
        }

        /// <summary>
        /// Credits the account from whatever the static arrays hold, using the same pair layout as
        /// the display. It does not call Account.Save itself.
        /// </summary>
        public static void AddRewardToAccount()
        {
            if (currencys != null)
            {
                for (int i = 0; i < currencys.Length; i += 2)
                {
                    int type = currencys[i];
                    int count = currencys[i + 1];
                    Account.Instance.currency.AddMoney((CurrencyType)type, count, false);
                }
            }
            if (items != null)
            {
                for (int j = 0; j < items.Length; j += 2)
                {
                    int itemType = items[j];
                    int itemCount = items[j + 1];
                    Account.Instance.item.AddItem((ItemType)itemType, itemCount);
                }
            }
            if (roles != null)
            {
                for (int k = 0; k < roles.Length; k += 2)
                {
                    Account.Instance.role.AddRole(roles[k]);
                }
            }
            if (carChips != null)
            {
                for (int l = 0; l < carChips.Length; l += 2)
                {
                    CarUserInfo carUserInfo = Account.Instance.car.GetCarUserInfo(carChips[l]);
                    int chipCount = carChips[l + 1];
                    // Chips are added straight onto the stored chip count of that car's user info.
                    carUserInfo.chipCount += chipCount;
                }
            }
            if (cars != null)
            {
                for (int m = 0; m < cars.Length; m += 2)
                {
                    Account.Instance.car.AddCar(cars[m]);
                }
            }
        }

        private void OnConfirmClicked(EventTrigger go, PointerEventData data)
        {
            // The panel is popped before OnConfirm runs, so the callback sees this popup already
            // removed.
            Singleton<UIPanelManager>.Instance.PopUI(item.panel);
            if (OnConfirm != null)
            {
                OnConfirm();
            }
        }
    }
}
