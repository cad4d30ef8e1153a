/*
 * Runs a lucky box of ten prizes drawn from the lucky table. On load, each row is validated and
 * sorted into a rare pool or a common pool, and each pool's selection weights are summed. A box is
 * then built from one rare prize plus commons without repeats, chosen by selectWeight. Single
 * draws pick among the prizes not yet drawn using the separate weight field and remember each pick
 * in bingoTemps until the box is refreshed, while BingoAll grants every remaining prize at once.
 * BingoOne only picks; OpenReward pays out and writes the message.
 */
using System.Collections.Generic;
using System;

namespace Jalledex
{
    public class LuckyBoxData : LoadfinishedCall
    {
        /// <summary>
        /// Sums of selectWeight over all rows, rare rows and common rows; reset and rebuilt by
        /// CheckForLoaded.
        /// </summary>
        public int AllSelectRate;
        public int AllRareSelectRate;
        public int AllCommonSelectRate;

        public List<LuckyTemplate> AllTemplateList = new List<LuckyTemplate>();
        public Dictionary<int, LuckyTemplate> AllTemplateMap = new Dictionary<int, LuckyTemplate>();

        // 稀有库
        public List<LuckyTemplate> AllRareTemplateList = new List<LuckyTemplate>();
        // 备选库
        public List<LuckyTemplate> AllCommonTemplateList = new List<LuckyTemplate>();

        // 本次随机的列表
        public List<LuckyTemplate> randomTemps = new List<LuckyTemplate>();

        /// <summary>
        /// Sum of the weight field over the current box, used as the range for single draws.
        /// </summary>
        public int randomAllRate;

        // 抽中的道具
        public HashSet<int> bingoTemps = new HashSet<int>();

        /// <summary>
        /// CheckForLoaded must fill the pools and their totals before the first box is built.
        /// </summary>
        public void OnLoaded()
        {
            CheckForLoaded();
            InitData();
        }

        void InitData()
        {
            RefreshRandomTemps();
        }

        /// <summary>
        /// Also forgets every past draw, so each prize in the new box can be drawn again.
        /// </summary>
        public void RefreshRandomTemps()
        {
            bingoTemps.Clear();

            randomAllRate = 0;
            randomTemps.Clear();
            randomTemps.AddRange(GetRandomTemps());
            foreach (LuckyTemplate temp in randomTemps) 
            {
                randomAllRate += temp.weight;
            }
        }

        List<LuckyTemplate> GetRandomTemps()
        {
            System.Random ra = new System.Random();
            // Works on a copy of the common pool and its total, so picked commons can be removed
            // without changing the loaded data.
            List<LuckyTemplate> commonLuckyTemps = new List<LuckyTemplate>(AllCommonTemplateList);
            int commonAllRate = AllCommonSelectRate;

            List<LuckyTemplate> temps = new List<LuckyTemplate>();

            // 随机稀有一个
            int finalNum = 0;
            int allrareSelectRate = AllRareSelectRate;
            // Roll in [0, total); subtracting weights until the value drops below 0 picks an
            // entry, each with a chance of its weight. The loop always ends on the last entry it
            // checks, because the weights sum to the total.
            int random = ra.Next(0, allrareSelectRate);
            for (int i = AllRareTemplateList.Count - 1; i >= 0; i--)
            {
                LuckyTemplate temp = AllRareTemplateList[i];
                random -= temp.selectWeight;
                if(random < 0)
                {
                    temps.Add(temp);
                    finalNum++;
                    break;
                }
            }

            // 随机备选
            for (int i = (LuckyTemplate.LUCKY_NUM - temps.Count); i > 0; i--) 
            {
                LuckyTemplate bingoTemp = null;
                random =  ra.Next(0, commonAllRate);
                for (int j = commonLuckyTemps.Count - 1; j >= 0; j--)
                {
                    LuckyTemplate temp = commonLuckyTemps[j];
                    random -= temp.selectWeight;
                    if (random < 0)
                    {
                        commonLuckyTemps.RemoveAt(j);
                        commonAllRate -= temp.selectWeight;
                        temps.Add(temp);
                        bingoTemp = temp;
                        break;
                    }
                }
            }

            // 重新排序
            int randomIndex = ra.Next(0, temps.Count);
            LuckyTemplate tempTemp = temps[randomIndex];
            temps[randomIndex] = temps[0];
            temps[0] = tempTemp;

            return temps;
        }

        void CheckForLoaded()
        {
            AllSelectRate = 0;
            AllRareSelectRate = 0;
            AllCommonSelectRate = 0;
            foreach (int id in Singleton<GameAssetMgr>.Instance.luckyBoxDB.GetKeys())
            {
                LuckyTemplate tempData = Singleton<GameAssetMgr>.Instance.luckyBoxDB.GetRow<LuckyTemplate>(id);
                tempData.CheckForLoaded();
                AllTemplateList.Add(tempData);
                AllTemplateMap.Add(tempData.templateId, tempData);
                AllSelectRate += tempData.selectWeight;
                // Each row goes into exactly one pool, decided by isRare.
                if (tempData.isRare)
                {
                    AllRareTemplateList.Add(tempData);
                    AllRareSelectRate += tempData.selectWeight;
                }
                else
                {
                    AllCommonTemplateList.Add(tempData);
                    AllCommonSelectRate += tempData.selectWeight;
                }
            }

            // Load fails when there is no rare row, since every box takes one.
            if (AllRareTemplateList.Count < 1)
            {
                throw new System.Exception("稀有选项不能少于　" + LuckyTemplate.RARE_NUM + " 项");
            }
            // The box holds one rare entry; commons fill the rest.
            if (AllCommonTemplateList.Count < LuckyTemplate.LUCKY_NUM - LuckyTemplate.RARE_NUM)
            {
                throw new System.Exception("备选选项不能少于　" + (LuckyTemplate.LUCKY_NUM - LuckyTemplate.RARE_NUM) + " 项");
            }
        }

        /// <summary>
        /// Only picks: it records the pick in bingoTemps but grants nothing. It returns a result
        /// with no id set when every prize has already been drawn.
        /// </summary>
        public BingoOneResult BingoOne()
        {
            BingoOneResult result = new BingoOneResult();

            List<LuckyTemplate> opens = new List<LuckyTemplate>(randomTemps);
            int tempRate = randomAllRate;
            // Removes drawn prizes from the copy and takes their weight off the range, so the roll
            // covers only prizes still in the box.
            opens.RemoveAll((template) =>
            {
                if (bingoTemps.Contains(template.templateId))
                {
                    tempRate -= template.weight;
                    return true;
                }
                return false;
            });

            if (opens.Count < 1)
            {
                return result;
            }

            System.Random ra = new System.Random();
            // Rolls within the remaining weight and walks the prizes in box order, subtracting
            // each weight until the roll runs out.
            int random = ra.Next(0, tempRate);
            foreach (LuckyTemplate temp in opens) 
            {
                random -= temp.weight;
                if (random < 1) 
                {
                    result.bingoTemplateId = temp.templateId;
                    bingoTemps.Add(temp.templateId); // 加入已选择列表
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Grants each prize not yet drawn, marks it drawn, and shows all of them in one reward
        /// window; a second call right after grants nothing and opens the window with an empty
        /// list.
        /// </summary>
        public void BingoAll()
        {
            List<LuckyTemplate> list = new List<LuckyTemplate>();
            foreach (LuckyTemplate temp in randomTemps)
            {
                if(!bingoTemps.Contains(temp.templateId))
                {
                    OpenReward(temp);
                    bingoTemps.Add(temp.templateId);
                    list.Add(temp);
                }
            }

            UIGetReward.Open(list);
        }

        /// <summary>
        /// Pays whichever payloads are set; CheckForLoaded fills one of the three according to the
        /// row's type.
        /// </summary>
        private void OpenReward(LuckyTemplate temp)
        {
            if (temp.itemData != null)
            {
                Account.Instance.item.AddItem(temp.itemData.typeEnum, temp.itemData.count);
            }
            if (temp.currencyData != null)
            {
                Account.Instance.currency.AddMoney(temp.currencyData.typeEnum, temp.currencyData.count);
            }
            if (temp.chipsData != null)
            {
                Account.Instance.car.AddChips(temp.chipsData.templateId, temp.chipsData.number);
            }
        }

        /// <summary>
        /// Grants the prize, then builds the message from the ui/key15 text, putting the reward
        /// name in {0} and the count in {1}. For car chips the name is itself the ui/key8 text with
        /// the car's name in its {0}.
        /// </summary>
        public void OpenReward(LuckyTemplate temp, BingoOneResult result)
        {
            OpenReward(temp);

            if (temp.itemData != null)
            {
                result.tips = Utility.GetTxt("ui/key15");//恭喜您获得道具：XX，数量：XX
                result.tips = result.tips.Replace("{0}", temp.itemData.GetTemplate().name).Replace("{1}", temp.itemData.count + string.Empty);
            }
            if (temp.currencyData != null)
            {
                result.tips = Utility.GetTxt("ui/key15");//恭喜您获得道具：XX，数量：XX
                result.tips = result.tips.Replace("{0}", CurrencyTool.getMoneyTypeNameCN(temp.currencyData.typeEnum)).Replace("{1}", temp.currencyData.count + string.Empty);
            }
            if (temp.chipsData != null)
            {
                var carTemp = Singleton<GameAssetMgr>.Instance.carDB.GetRow<CarTemplate>(temp.chipsData.templateId);
                result.tips = Utility.GetTxt("ui/key15");//恭喜您获得道具：XX，数量：XX
                result.tips = result.tips.Replace("{0}", Utility.GetTxt("ui/key8").Replace("{0}", carTemp.name)).Replace("{1}", temp.chipsData.number + string.Empty);
            }
        }
    }
}
