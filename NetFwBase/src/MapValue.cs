/*
 * An unsplit value pair; each side may hold comma-separated entries that GetValueMaps later
 * splits.
 */
namespace NetFwBase
{
  public class MapValue
  {
    public string MainValue { get; set; }
    public string DependValue { get; set; }
    public bool Confirmation { get; set; }
  }
}
