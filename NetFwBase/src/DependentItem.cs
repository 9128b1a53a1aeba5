/*
 * A GroupItem copy that adds MainItem, a MapValue list and a Visibility flag. It is the base of
 * DependPropItem.
 */
using System.Collections.Generic;

namespace NetFwBase {
  public class DependentItem : GroupItem {
    public DependentItem (GroupItem groupItem) : base (groupItem) { }
    public string MainItem { get; set; }
    public List<MapValue> ValueMap { get; set; }
    public bool Visibility { get; set; }
  }
}
