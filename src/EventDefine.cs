/*
 * String keys handed to EventDispatcher.Dispatch so that senders and listeners agree on event
 * names. CarData.AddCar sends addCar with the car id, and EveryDayChallengeData sends
 * dailyChallengeWin.
 */
namespace Jalledex
{
    public class EventDefine
    {
        public const string useItem = "useItem";                  //使用道具
        public const string useSkill = "useSkill";                //使用技能
        public const string levelWin = "levelWin";                //关卡胜利
        public const string levelCupWin = "levelCupWin";          //完成一个cup
        public const string dailyChallengeWin = "dailyChallengeWin";          //完成每日挑战
        public const string destroyCar = "destroyCar";            //摧毁车(AI和玩家)
        public const string addCar = "addCar";                            //获得赛车

        public const string addRole = "addRole";                          //获得角色

        public const string consumeDiamond = "consumeDiamond";            //消耗钻石

    }
}
