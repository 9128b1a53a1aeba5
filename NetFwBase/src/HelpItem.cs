/*
 * A GroupItem copy that adds the CheckValue and Message strings.
 */
namespace NetFwBase {
  public class HelpItem : GroupItem {
    public HelpItem (GroupItem groupItem) : base (groupItem) { }
    public string CheckValue { get; set; }
    public string Message { get; set; }
  }
}
