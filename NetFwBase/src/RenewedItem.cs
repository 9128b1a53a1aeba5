/*
 * A GroupItem copy that adds the ObsoletePath and ObsoleteDescription strings to the copied
 * settings.
 */
namespace NetFwBase {
  public class RenewedItem : GroupItem {
    public string ObsoletePath { get; set; }
    public string ObsoleteDescription { get; set; }
    public RenewedItem (GroupItem groupItem) : base (groupItem) { }
  }
}
