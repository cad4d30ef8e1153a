/*
 * Price of one upgrade step, looked up by CarUserInfo.Updatable.
 */
namespace Jalledex
{
    public class CarUpgradeTemplate
    {
        // templateId = carId*100+level
        public int templateId;
        public int curType;
        public int price;
    }
}
