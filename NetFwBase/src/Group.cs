/*
 * A container like Category, except that GetRecursively is stored and settable. It adds a Develop
 * string sequence, and Type defaults to "g".
 */
using System.Collections.Generic;

namespace NetFwBase
{
  public class Group : Resetable,IContainer
  {
    public string Name { get; set; }
    public string Panel { get; set; }
    public string Path { get; set; }
    public bool GetRecursively { get; set; }
    public string Handler { get; set; }
    public IEnumerable<string> Develop { get; set; }
    public List<object> Items { get; set; }
    public string Type = "g";
  }
}
