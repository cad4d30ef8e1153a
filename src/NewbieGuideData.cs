/*
 * Holds serialized guide progress, its storage key and named step values.
 */
namespace Jalledex
{
    public class NewbieGuideData
    {
        public const string Key = "NewbieGuide";
        public const int BattleGuideStep = 0;
        public const int StepEnd = 999;
        [Serialize]
        public int progress = 0;
    }
}
