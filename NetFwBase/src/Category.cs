/*
 * An item container with Name, Path, Panel, Handler and reset data. GetRecursively always reads
 * false and discards assignments, and Type defaults to "c".
 */
using System.Collections.Generic;

namespace NetFwBase {
  public class Category : Resetable, IContainer {
    public string Name { get; set; }
    public string Path { get; set; }
    public string Panel { get; set; }
    public bool GetRecursively {
      get {
        return false;
      }
      set { }
    }
    public string Handler { get; set; }
    public List<object> Items { get; set; }
    public string Type = "c";
  }
}
