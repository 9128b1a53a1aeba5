/*
 * A GroupItem copy with no added members; it differs from GroupItem only in its type.
 */
namespace NetFwBase
{
    public class AllGroupItem : GroupItem
    {
        public AllGroupItem(GroupItem groupItem) : base(groupItem) { }
    }
}
