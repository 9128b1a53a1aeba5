/*
 * A GroupItem copy that adds a MainItem string, a list of WifiAccessPoint entries in Values, and a
 * Visibility flag.
 */
using System.Collections.Generic;
using NetInterfaces;
namespace NetFwBase {
  public class AvailValuesItem : GroupItem {
    public AvailValuesItem (GroupItem groupItem) : base (groupItem) { }
    public string MainItem { get; set; }
    public List<WifiAccessPoint> Values { get; set; }
    public bool Visibility { get; set; }
  }
}
