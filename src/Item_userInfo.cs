/*
 * Saved count of one item type. Setting number notifies observers under "number", and template
 * fetches the item table row on first use, caching it once found.
 */
namespace Jalledex
{
    public class Item_userInfo : PropObserver
    {
        [Serialize]
        public int templateId;

        [Serialize]
        protected int number_;

        public int number
        {
            get { return number_; }
            set { number_ = value; NotifyPropChanged("number", value); }
        }

        ItemTemplate template_;

        public ItemTemplate template
        {
            get
            {
                if (template_ == null)
                {
                    template_ = GameAssetMgr.Instance.itemDB.GetRow<ItemTemplate>(this.templateId);
                }
                return this.template_;
            }

        }
    }
}
