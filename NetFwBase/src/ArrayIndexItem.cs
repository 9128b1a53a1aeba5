/*
 * A GroupItem copy that adds an ArrItem string and a Visibility flag.
 */
namespace NetFwBase {
  public class ArrayIndexItem : GroupItem {
    public string ArrItem { get; set; }
    public bool Visibility { get; set; }
    public ArrayIndexItem (GroupItem groupItem) : base (groupItem) {
    }
  }
}
