/*
 * A GroupItem copy that adds the MainItem, MainValue and OwnValue strings plus a Condition and a
 * ConditionLevel.
 */
namespace NetFwBase {
  public class ConditionItem : GroupItem {
    public ConditionItem (GroupItem groupItem) : base (groupItem) { }
    public string MainItem { get; set; }
    public string MainValue { get; set; }
    public string OwnValue { get; set; }
    public Condition Condition { get; set; }
    public ConditionLevel Level { get; set; }
  }
}
