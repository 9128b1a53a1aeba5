/*
 * Pairs a Name with value maps. GetValueMaps turns each MapValue into a ListMapValue by splitting
 * both values on commas, so "a,b" yields ["a","b"] and "" yields [""].
 */
using System.Collections.Generic;
using System.Linq;

namespace NetFwBase
{
  public class DependProperty {
    public string Name { get; set; }
    public List<ListMapValue> ValueMaps { get; set; }
    public static List<ListMapValue> GetValueMaps (List<MapValue> valueMap) {
      return valueMap.Select (vm => {
        var s = new ListMapValue ();
        s.MainValue = vm.MainValue.Split (new [] { ',' }).ToList ();
        s.DependValue = vm.DependValue.Split (new [] { ',' }).ToList ();
        s.Confirmation = vm.Confirmation;
        return s;
      }).ToList ();
    }
  }
}
