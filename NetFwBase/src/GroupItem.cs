/*
 * A base item with path, handler, label, layout, style and list data, plus the reset rules it
 * inherits from Resetable. Derived items are built by passing an existing GroupItem to the
 * protected copy constructor, which carries all of these values over.
 */
namespace NetFwBase {
  /// <summary>
  /// Представляет эелемент списка параметров 
  /// </summary>
  public class GroupItem : Resetable {
    public string Path { get; set; }
    public string Handler { get; set; }
    public string Label { get; set; }
    public string ToolTip { get; set; }
    /// <summary>
    /// Layout positions are strings that default to "0", "0" and span "1". Their internal setters
    /// stop code outside the assembly from changing them, but the copy constructor still passes
    /// them on.
    /// </summary>
    public string Column { get; internal set; } = "0";
    public string Row { get; internal set; } = "0";
    public string ColumnSpan { get; internal set; } = "1";
    public string HorAlign { get; set; }
    public string[] HandlerModels { get; set; } = new string[] { };
    public string Style { get; set; }
    public string[] StyleModels { get; set; } = new string[] { };
    public bool IsList { get; set; }
    public string[] DevVal { get; set; } = new string[] { };

    public GroupItem () { }
    /// <summary>
    /// The arrays are shared with the source item, not copied.
    /// </summary>
    protected GroupItem (GroupItem groupItem) {
      // Reset and ResetExclude are copied too, so a derived item's ResetRequired gives the same
      // answer as its source's. A property added to GroupItem must be copied here as well, or
      // derived items will lose it.
      Path = groupItem.Path;
      Handler = groupItem.Handler;
      Reset = groupItem.Reset;
      ResetExclude = groupItem.ResetExclude;
      Label = groupItem.Label;
      ToolTip = groupItem.ToolTip;
      Column = groupItem.Column;
      Row = groupItem.Row;
      ColumnSpan = groupItem.ColumnSpan;
      HorAlign = groupItem.HorAlign;
      HandlerModels = groupItem.HandlerModels;
      Style = groupItem.Style;
      StyleModels = groupItem.StyleModels;
      IsList = groupItem.IsList;
      DevVal = groupItem.DevVal;
    }
  }
}
