/*
 * A DependentItem that also carries a list of DependProperty entries. The constructor stores the
 * given list as is, and only this class can replace it.
 */
using System.Collections.Generic;

namespace NetFwBase
{
  public class DependPropItem : DependentItem
  {
    public List<DependProperty> DependProps { get; private set; }    
    public DependPropItem (GroupItem groupItem, List<DependProperty> dependProps) : base (groupItem) {
      DependProps = dependProps;
    }
  }
}
