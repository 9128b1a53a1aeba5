/*
 * A plain data node with Name, Title, ReplaceRule and an Items list typed only as object.
 */
using System.Collections.Generic;

namespace NetFwBase {
  public class FwPath {
    public string Name { get; set; }
    public string Title { get; set; }
    public string ReplaceRule { get; set; }
    public List<object> Items { get; set; }
  }
}
