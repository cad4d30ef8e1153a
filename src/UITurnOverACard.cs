/*
 * Card-flip reward panel tied to the current level's rewards array. OnOpened makes each child of
 * CardContent clickable and sets up the Next button and a GetAll purchase button for the
 * configured gift mode. Clicking a card runs TurnOverACard, which draws a weighted reward, lays
 * all rewards across the cards so the clicked card shows the drawn one, grants it, and reveals the
 * rest after an animation. GetAll pays the shop price and, on success, grants every reward except
 * the one already turned.
 */
using System.Collections;
using System.Collections.Generic;
using Jalledex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalledex
{
    public class UITurnOverACard:UIScriptBehaviour
    {
        Transform cardContent;
        Button next;

        Button getAll;
        /// <summary>
        /// Holds the reward slot, counted in triples, of the card the player turned.
        /// GetAllCardReward skips this slot.
        /// </summary>
        int turnedRewardIndex;

        public static void Open()
        {
            var pd = new UIPanelItem();
            pd.hideBelowUI = true;
            pd.isModal = false;
            Utility.PushUI<UITurnOverACard>("UI/TurnOverACard.prefab", pd);
        }

        ShopTemplate priceTemplate;

        public override IEnumerator OnOpened()
        {
            cardContent = transform.Find("CardContent");
            UnityEngine.EventSystems.EventTrigger.Entry eventTriggerEntry;
            for(int i = 0; i < cardContent.childCount; i++)
            {
                Transform child = cardContent.GetChild(i);
                eventTriggerEntry = new UnityEngine.EventSystems.EventTrigger.Entry();
                // This per-iteration copy makes each listener capture its own card index rather
                // than the shared loop variable.
                int index = i;
                eventTriggerEntry.callback.AddListener((t) => StartCoroutine(TurnOverACard(index, child)));

                eventTriggerEntry.eventID = EventTriggerType.PointerClick;
                Util.GetOrAddComponent<UnityEngine.EventSystems.EventTrigger>(child).triggers.Add(eventTriggerEntry);
            }

            next = transform.Find("Next").GetComponent<Button>();
            next.onClick.AddListener(Next);
            next.gameObject.SetActive(false);

            priceTemplate = Singleton<GameAssetMgr>.Instance.shopDB.GetRow<ShopTemplate>(19);

            UIBuyGift.GiftMode mode = Singleton<GameAssetMgr>.Instance.gameConfig.giftMode;
            Transform modeTrans = Util.GetChildRecursion(transform, "Mode");
            bool isCurrentMode;
            Button getAllButton;
            Text price;
            // Every mode child gets a GetAll listener and a formatted price. Only the child named
            // after the configured giftMode stays visible and is kept in getAll.
            foreach(Transform child in modeTrans)
            {
                isCurrentMode = child.name.Equals(mode.ToString());
                child.gameObject.SetActive(isCurrentMode);
                getAllButton = child.Find("GetAll").GetComponent<Button>();
                getAllButton.onClick.AddListener(GetAll);
                getAllButton.gameObject.SetActive(false);
                if(isCurrentMode)
                {
                    getAll = getAllButton;
                }
                price = Util.GetChildRecursion(getAllButton.gameObject, "Price").GetComponent<Text>();
                // The Price text's own content is used as the format string, with the shop price
                // filling its placeholder.
                price.text = string.Format(price.text, priceTemplate.price);

            }
            return null;
        }

        public IEnumerator TurnOverACard(int indexCard, Transform card)
        {
            LevelTemplate levelTemplate = Singleton<GameAssetMgr>.Instance.levelDB.GetRow<LevelTemplate>(Scene.Instance.levelId);
            // rewards holds triples of item id, count and weight. RandomRewardIndex returns a flat
            // offset, and dividing by 3 gives the slot, so offset 6 is slot 2.
            int rewardIndex = RandomRewardIndex(levelTemplate);
            turnedRewardIndex = rewardIndex / 3;
            // Maps each card position to a reward slot. Since every card reads rewards[index * 3],
            // the array must hold at least as many triples as there are cards.
            int[] rewardIndexs = CreateShuffleRewardIndexs(indexCard,rewardIndex / 3);
            for(int i = 0; i < cardContent.childCount; i++)
            {
                int index = rewardIndexs[i];
                int itemAdapterId = levelTemplate.rewards[index * 3]; //道具id
                int number = levelTemplate.rewards[index * 3 + 1]; //道具数目
                Transform child = cardContent.GetChild(i);

                // Removing the click entries from every card stops a second flip.
                child.GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Clear();

                //设置该道具的数量
                child.Find("Text").GetComponent<Text>().text = number.ToString();

                //设置该道具图标
                Image icon = child.Find("Image").GetComponent<Image>();
                ItemAdapterManager.SetItemAdapterIcon(icon, itemAdapterId);

                //设置该道具描述
                Text nameText = child.Find("Name").GetComponent<Text>();
                ItemAdapterManager.SetItemAdapterText(nameText, itemAdapterId);
            }
            // Only the drawn reward is granted here, reading the flat offset directly: the id is
            // at rewardIndex and the count is at rewardIndex + 1.
            ItemAdapterManager.RewardItemAdapter(levelTemplate.rewards[rewardIndex] , levelTemplate.rewards[rewardIndex + 1]);

            Animator animator = card.GetComponent<Animator>();
            //设置它为已翻选中
            card.Find("Selected").gameObject.SetActive(true);

            animator.SetTrigger("TurnOver");
            yield return new WaitForSeconds(1.5f);

            Util.GetOrAddComponent<global::UIGrey>(card).enabled = true;

            for(int i = 0; i < cardContent.childCount; i++)
            {
                Transform child = cardContent.GetChild(i);
                child.GetComponent<Animator>().SetTrigger("TurnOver");
            }

            next.gameObject.SetActive(true);

            Util.GetChildRecursion(gameObject, "Text_Tip").SetActive(false);

            // GetAll stays hidden only when the gift mode is ShenHe and the plugin's family id
            // equals Channel.ID_UNIPAY.
            if(!(Singleton<GameAssetMgr>.Instance.gameConfig.giftMode == UIBuyGift.GiftMode.ShenHe
                && Account.plugin.GetFamilyId() == (int)Channel.ID_UNIPAY))
            {
                getAll.gameObject.SetActive(true);
            }
        }
        
        //翻选全部
        void GetAllCardReward() {
            LevelTemplate levelTemplate = Singleton<GameAssetMgr>.Instance.levelDB.GetRow<LevelTemplate>(Scene.Instance.levelId);
            //遍历除开已经翻开那张牌,得到奖励
            for(int i = 0; i < levelTemplate.rewards.Length / 3; i++) {

                if(i == turnedRewardIndex) {
                    continue;
                }

                int itemAdapterId = levelTemplate.rewards[i * 3];
                int number = levelTemplate.rewards[i * 3 + 1];

                ItemAdapterManager.RewardItemAdapter(itemAdapterId, number);

            }

            //遍历显示为全部选中状态
            for(int i = 0; i < cardContent.childCount; i++) {
                Transform child = cardContent.GetChild(i);

                //设置它为已翻选中
                child.Find("Selected").gameObject.SetActive(true);
            }
            getAll.gameObject.SetActive(false);
        }

        /// <summary>
        /// 获得一个随机顺序的奖励索引表
        /// </summary>
        /// <returns>随机顺序的奖励索引表</returns>
        private int[] CreateShuffleRewardIndexs(int showIndex,int rewardIndex) {
            //首先创建一个可以无序的索引表
            int[] rewardIndexs = new int[cardContent.childCount];

            // Builds 0..n-1 for n cards and shuffles it. It then finds where the reward slot
            // landed and swaps that position with showIndex, so the clicked card holds the drawn
            // reward. For example, shuffled [2,0,1] with reward 0 and click 2 finds the reward at
            // 1, and the swap gives [2,1,0].
            for(int i = 0; i < rewardIndexs.Length; i++) {
                rewardIndexs[i] = i;
            }

            //打乱这个无序列表
            Utility.Shuffle(rewardIndexs);

            //查找是否打乱之后包含奖励所在的索引值
            for(int i = 0; i < rewardIndexs.Length; i++) {
                if(rewardIndexs[i] == rewardIndex) {
                    rewardIndex = i;
                    break;
                }
            }

            //是否要跟第一个进行交换
            if(showIndex != rewardIndex) {
                Utility.SwapListElement(rewardIndexs, showIndex, rewardIndex);
            }

            return rewardIndexs;
        }
        /// <summary>
        /// 根据权重随机一个奖励
        /// </summary>
        /// <returns>The reward index.</returns>
        private int RandomRewardIndex(LevelTemplate levelTemplate) {
            // Sums every third value from offset 2 as weights and rolls a number in [0, sum). It
            // then subtracts weights in order until the roll goes negative. For example, with
            // weights 1 and 3, a roll of 2 becomes 1, then -2, returning offset 3.
            int sumWeight = 0;
            for(int i = 0; i < levelTemplate.rewards.Length ; i+=3) {
                sumWeight += levelTemplate.rewards[i + 2];
            }

            int weight = Random.Range(0 , sumWeight);
            for(int i = 0; i < levelTemplate.rewards.Length; i+= 3) {
                weight -= levelTemplate.rewards[i + 2];
                if(weight < 0) {
                    return i;
                }
            }

            // Reached when no weight pushes the roll below zero, as with all-zero weights.
            return -1;
        }


        void Exit()
        {
            // Next hands control back through SettlementManager.OnMatchReturn with true when a
            // handler is set.
            if (Singleton<SettlementManager>.Instance.OnMatchReturn != null)
            {
                Singleton<SettlementManager>.Instance.OnMatchReturn(true);
            }
        }

        void Next()
        {
            Exit();
        }
        void GetAll()
        {
            // OnPay is assigned just before paying so the result comes back here. Only a
            // successful result grants the rewards and logs a Buy_ event with the shop template
            // id.
            Account.plugin.OnPay = OnPay;
            Utility.Pay(priceTemplate);
        }
        void OnPay(AccoutPlugin.Result result)
        {
            if(result.success)
            {
                GetAllCardReward();
                Account.plugin.LogEvent("Buy_"+priceTemplate.templateId, null);
            }
        }
    }
}
