/*
 * Saved state of one strength part: its id plus owned and equipped flags. The table row is loaded
 * lazily and cached once found; a missing row leaves template null.
 */
namespace Jalledex
{
    public class CarStrengthUserInfo
    {
        [Serialize]
        public int id;
        [Serialize]
        public bool isGot;
        [Serialize]
        public bool isEquip;  //装备

        private CarStrengthTemplate template_ = null;
        public CarStrengthTemplate template
        {
            get
            {
                if (template_ == null)
                {
                    template_ = GameAssetMgr.Instance.carStrengthDB.GetRow<CarStrengthTemplate>(id);
                }
                return template_;
            }
        }
    }
}
