/*
 * A GroupItem copy that adds integer Min and Max, both zero unless set.
 */
namespace NetFwBase {
  public class EditableArrayItem : GroupItem {
    public EditableArrayItem (GroupItem groupItem) : base (groupItem) { }
    public int Min { get; set; }
    public int Max { get; set; }
  }
}
