/*
 * The split form of MapValue produced by DependProperty.GetValueMaps: two string lists plus
 * Confirmation.
 */
using System.Collections.Generic;
namespace NetFwBase
{
  public class ListMapValue
  {
    public List<string> MainValue { get; set; }
    public List<string> DependValue { get; set; }
    public bool Confirmation { get; set; }
  }
}
