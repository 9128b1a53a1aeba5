/*
 * Maps the elements of a markup tree to model objects. GetCategories starts at the root, and
 * GetNodes dispatches each child element by name to a builder. Builders for categories, groups,
 * dependent items and properties call GetNodes again on their own element, so the tree is walked
 * depth first and the nested lists mirror the XML nesting. Each specialised item first builds a
 * GroupItem from the shared attributes, passes it to its own constructor, then adds its extra
 * attributes. Missing optional values fall back to defaults, while some required values throw on
 * bad input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace NetFwBase {
  /// <summary>
  /// Turns markup elements into model objects, recursing through categories and groups.
  /// </summary>
  public class XmlMarkupReader {
    /// <summary>
    /// The root whose direct children become the top-level list. It is set once in the constructor
    /// and only read afterwards.
    /// </summary>
    private readonly XContainer _markup;
    public XmlMarkupReader (XContainer root) {
      _markup = root;
    }
    /// <summary>
    /// Only the root's direct children are read here; deeper levels come from the recursion inside
    /// the container builders.
    /// </summary>
    public List<object> GetCategories () {
      return GetNodes (_markup);
    }
    /// <summary>
    /// Returns direct child elements in document order. Elements with unknown names are skipped
    /// without error.
    /// </summary>
    public List<object> GetNodes (XContainer nodes) {
      var retList = new List<object> ();
      // OfType drops comments and text, so only elements are mapped.
      foreach (var node in nodes.Nodes ().ToList ().OfType<XElement> ())
      {
        // Names are compared case-sensitively against the full XName text, so "group" or an
        // element in an XML namespace (rendered as "{ns}Group") falls through and is skipped.
        switch (node.Name.ToString()) {
          case "Category":
            // Categories and groups recurse through GetNodes, so a Group inside a Category yields
            // a Category whose Items list holds a Group object.
            retList.Add (GetCatFromNode (node));
            break;
          case "Group":
            var group = GetGroupFromNode (node);
            retList.Add (group );
            break;
          case "GroupItem":
            var groupitem = GetGroupItemFromNode (node);
            retList.Add (groupitem);
            break;
          case "DependentItem":
            var depItem = GetDependentItemFromNode (node);
            retList.Add (depItem);
            break;
          case "DependPropItem":
            var depPropItem = GetDependPropItemFromNode (node);
            retList.Add (depPropItem);
            break;
          case "Property":
            // A Property element becomes one DependProperty; a DependPropItem without a Property
            // attribute expects its children to be exactly these.
            var depProps = GetDependPropertiesFromNode (node);
            retList.Add (depProps);
            break;
          case "ValueMap":
            var valMap = GetValueMapFromNode (node);
            retList.Add (valMap);
            break;
          case "ConditionItem":
            var condItem = GetConditionItemFromNode (node);
            retList.Add (condItem);
            break;
          case "HelpItem":
            var helpItem = GetHelpItemFromNode (node);
            retList.Add (helpItem);
            break;
          case "EditableArrayItem":
            var eArrayItem = GetEditableArrayItemFromNode (node);
            retList.Add (eArrayItem);
            break;
          case "ArrayIndexItem":
            var eIndexItem = GetArrayIndexItemFromNode (node);
            retList.Add (eIndexItem);
            break;
          case "AvailValuesItem":
            var eValuesItem = GetAvailValuesItemFromNode (node);
            retList.Add (eValuesItem);
            break;
          case "RenewedItem":
            var rItem = GetRenewedItemFromNode (node);
            retList.Add (rItem);
            break;
          case "AllGroupItem":
            var allGroupItem = GetAllGroupItemFromNode(node);
            retList.Add (allGroupItem);
            break;
        }
      }
      // The list is typed as object, so callers must check each entry's runtime type. An element
      // with no children gives an empty list, not null.
      return retList;
    }
    /// <summary>
    /// Confirmation is false when the attribute is missing or does not parse.
    /// </summary>
    private static object GetValueMapFromNode (XElement node) {
      var main = XmlBaseReader.GetNodeAttribute (node, "Main");
      var value = XmlBaseReader.GetNodeAttribute (node, "Value");
      var confirm = XmlBaseReader.GetNodeAttribute (node, "Confirmation");
      var tmpCf = false;
      // Confirmation is true only for text that bool.TryParse accepts as true, such as "true" or
      // "True"; "1" or "yes" give false.
      var vMapItem = new MapValue {
        MainValue = main,
        DependValue = value,
        Confirmation = (!string.IsNullOrEmpty (confirm) && bool.TryParse (confirm, out tmpCf)) && tmpCf
      };
      return vMapItem;
    }
    /// <summary>
    /// Builds the base item that every specialised item copies. Optional attributes keep their
    /// defaults when absent or empty.
    /// </summary>
    private static object GetGroupItemFromNode (XElement node) {
      // Path, Handler, Reset and Style are copied as read, with no default, unlike the layout
      // attributes below.
      var path = XmlBaseReader.GetNodeAttribute (node, "Path");
      var handler = XmlBaseReader.GetNodeAttribute (node, "Handler");
      var reset = XmlBaseReader.GetNodeAttribute (node, "Reset");
      var style = XmlBaseReader.GetNodeAttribute (node, "Style");
      var itemRow = new GroupItem { Path = path, Handler = handler, Reset = reset, Style = style };
      var itemLabel = XmlBaseReader.GetNodeAttribute (node, "Label");
      // An empty attribute counts as absent, so Label="" leaves the property at its default rather
      // than storing an empty string.
      if (!string.IsNullOrEmpty (itemLabel)) {
        itemRow.Label = itemLabel;
      }

      var toolTip = XmlBaseReader.GetNodeAttribute (node, "ToolTip");
      if (!string.IsNullOrEmpty (toolTip)) {
        itemRow.ToolTip = toolTip;
      }

      var column = XmlBaseReader.GetNodeAttribute (node, "Column");
      if (!string.IsNullOrEmpty (column)) {
        itemRow.Column = column;
      }

      var row = XmlBaseReader.GetNodeAttribute (node, "Row");
      if (!string.IsNullOrEmpty (row)) {
        itemRow.Row = row;
      }

      var columnSpan = XmlBaseReader.GetNodeAttribute (node, "ColumnSpan");
      if (!string.IsNullOrEmpty (columnSpan)) {
        itemRow.ColumnSpan = columnSpan;
      }

      var horAlign = XmlBaseReader.GetNodeAttribute (node, "HorAlign");
      if (!string.IsNullOrEmpty (horAlign)) {
        itemRow.HorAlign = horAlign;
      }

      var resetExclude = XmlBaseReader.GetNodeAttribute (node, "ResetExclude");
      if (!string.IsNullOrEmpty (resetExclude)) {
        // Splitting on single spaces keeps empty entries, so "a  b" gives ["a","","b"].
        itemRow.ResetExclude = resetExclude.Split (new[] { ' ' });
      }

      // Model lists split like ResetExclude, so "m1 m2" gives ["m1","m2"] and a double space adds
      // an empty entry.
      var handlerModels = XmlBaseReader.GetNodeAttribute (node, "HandlerModels");
      if (!string.IsNullOrEmpty (handlerModels)) {
        itemRow.HandlerModels = handlerModels.Split (new[] { ' ' });
      }
      
      var styleModels = XmlBaseReader.GetNodeAttribute (node, "StyleModels");
      if (!string.IsNullOrEmpty (styleModels)) {
        itemRow.StyleModels = styleModels.Split (new[] { ' ' });
      }

      // IsList="True" parses as true because bool.TryParse ignores case.
      var listGroupState = XmlBaseReader.GetNodeAttribute (node, "IsList");
      bool isListItem;
      // A value that fails to parse leaves IsList false.
      if (!string.IsNullOrEmpty (listGroupState) && bool.TryParse (listGroupState, out isListItem)) {
        itemRow.IsList = isListItem;
      }

      var devVal = XmlBaseReader.GetNodeAttribute (node, "DevelopmentVal");
      if (!string.IsNullOrEmpty (devVal))
      {
        // Unlike the splits above, this one drops empty entries.
        itemRow.DevVal = devVal.Split (new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      }
      // The return type is object, but the value is always a GroupItem, so the "as GroupItem"
      // casts in the other builders never produce null.
      return itemRow;
    }
    private object GetDependentItemFromNode (XElement node) {
      // Applies the GroupItem rules first, then overrides IsList with this element's own parse.
      var gItem = GetGroupItemFromNode (node);
      var mainItem = XmlBaseReader.GetNodeAttribute (node, "MainItem");
      var listDepState = XmlBaseReader.GetNodeAttribute (node, "IsList");
      var visibState = XmlBaseReader.GetNodeAttribute (node, "Visibility");
      bool isListDepItem;
      bool isVisible;
      // The copy constructor takes the shared fields from gItem. The children must all be ValueMap
      // elements, because any other known element kind makes Cast throw InvalidCastException;
      // unknown names are already dropped by GetNodes.
      var depItem = new DependentItem (gItem as GroupItem) {
        MainItem = mainItem,
        ValueMap = GetNodes (node).Cast<MapValue> ().ToList (),
        IsList = (!string.IsNullOrEmpty (listDepState) && bool.TryParse (listDepState, out isListDepItem)) && isListDepItem,
        Visibility = (!string.IsNullOrEmpty (visibState) && bool.TryParse (visibState, out isVisible)) && isVisible
      };
      return depItem;
    }
    /// <summary>
    /// With a Property attribute, the child ValueMaps form one property. Without it, each child
    /// must be a Property element.
    /// </summary>
    private object GetDependPropItemFromNode(XElement node) {
      // Uses the same base parse as DependentItem, but IsList and Visibility below use different
      // defaults.
      var gItem = GetGroupItemFromNode(node);
      var mainItem = XmlBaseReader.GetNodeAttribute(node, "MainItem");
      var listDepState = XmlBaseReader.GetNodeAttribute(node, "IsList");
      var visibState = XmlBaseReader.GetNodeAttribute(node, "Visibility");
      var depPropsName = XmlBaseReader.GetNodeAttribute(node, "Property");
      bool isListDepItem;
      bool isVisible;
      var depProps = new List<DependProperty>();
      // With Property="Color" and two ValueMap children, the result is a single DependProperty
      // named Color, built from those two maps.
      if (!string.IsNullOrEmpty (depPropsName))
        depProps.Add(new DependProperty
        {
          Name = depPropsName,
          ValueMaps = DependProperty.GetValueMaps (GetNodes (node).Cast<MapValue> ().ToList ())
        });
      else
      {
        // Any child that is not a Property throws InvalidCastException.
        depProps = GetNodes(node).Cast<DependProperty>().ToList();
      }
        // Here a missing or empty IsList or Visibility means true, because || binds looser than
        // &&. A present value must parse as true, so "false" or "yes" gives false.
        var depItem = new DependPropItem (gItem as GroupItem, depProps) {
        MainItem = mainItem,
        IsList = string.IsNullOrEmpty (listDepState) || bool.TryParse (listDepState, out isListDepItem) && isListDepItem,
        Visibility = string.IsNullOrEmpty (visibState) || bool.TryParse (visibState, out isVisible) && isVisible
      };
      return depItem;
    }
    private object GetRenewedItemFromNode (XElement node) {
      // ObsoletePath is stored as read, with no default.
      var gItem = GetGroupItemFromNode (node);
      var obsoletePath = XmlBaseReader.GetNodeAttribute (node, "ObsoletePath");
      var rItem = new RenewedItem (gItem as GroupItem) {ObsoletePath = obsoletePath}; 
      return rItem;
    }

    private object GetAllGroupItemFromNode(XElement node)
    {
      var gItem = GetGroupItemFromNode(node);
      // Adds nothing beyond the base GroupItem fields; only the resulting type differs.
      var agItem = new AllGroupItem(gItem as GroupItem);
      return agItem;
    }

    /// <summary>
    /// Enum.Parse ignores case but throws on a missing or unknown Condition or Level.
    /// </summary>
    private static object GetConditionItemFromNode (XElement node) {
      var gItem = GetGroupItemFromNode (node);
      var mainItem = XmlBaseReader.GetNodeAttribute (node, "MainItem");
      var mainValue = XmlBaseReader.GetNodeAttribute (node, "MainValue");
      var ownValue = XmlBaseReader.GetNodeAttribute (node, "OwnValue");
      var condition = XmlBaseReader.GetNodeAttribute (node, "Condition");
      var level = XmlBaseReader.GetNodeAttribute (node, "Level");
      // An empty or missing MainValue or OwnValue becomes a two-character string of double quotes,
      // never null or empty. Enum.Parse also accepts a numeric string, even one that matches no
      // declared member.
      var conItem = new ConditionItem (gItem as GroupItem) {
        MainItem = mainItem,
          MainValue = string.IsNullOrEmpty (mainValue) ? "\"\"" : mainValue,
          OwnValue = string.IsNullOrEmpty (ownValue) ? "\"\"" : ownValue,
          Condition = (Condition) Enum.Parse (typeof (Condition), condition, true),
          Level = (ConditionLevel) Enum.Parse (typeof (ConditionLevel), level, true)
      };
      return conItem;
    }

    private static object GetHelpItemFromNode (XElement node) {
      var gItem = GetGroupItemFromNode (node);
      var checkValue = XmlBaseReader.GetNodeAttribute (node, "CheckValue");
      var message = XmlBaseReader.GetNodeAttribute (node, "Message");
      var helpItem = new HelpItem (gItem as GroupItem) {
        CheckValue = checkValue,
          Message = message
      };
      return helpItem;
    }
    private static object GetEditableArrayItemFromNode (XElement node) {
      var gItem = GetGroupItemFromNode (node);
      int min;
      // A missing or non-numeric value leaves 0.
      int.TryParse (XmlBaseReader.GetNodeAttribute (node, "Min"), out min);
      int max;
      int.TryParse (XmlBaseReader.GetNodeAttribute (node, "Max"), out max);
      // No check ties Min to Max, so Min="5" Max="2" is stored as given, and Max="abc" gives 0.
      var arItem = new EditableArrayItem (gItem as GroupItem) {
        Min = min,
        Max = max
      };
      return arItem;
    }

    private static object GetArrayIndexItemFromNode (XElement node)
    {
      const  string arrayItemNameTag = "ArrayItem";
      var gItem = GetGroupItemFromNode (node);
      var visibilityAtrr = XmlBaseReader.GetNodeAttribute (node, "Visibility");
      var tmpVis = false;
      // ArrItem is taken from the ArrayItem attribute named by the constant. Visibility is true
      // only when the attribute parses as true.
      var arItem = new ArrayIndexItem (gItem as GroupItem)
      {
        ArrItem = XmlBaseReader.GetNodeAttribute (node, arrayItemNameTag),
        Visibility = (!string.IsNullOrEmpty (visibilityAtrr) && bool.TryParse (visibilityAtrr, out tmpVis)) && tmpVis
      };
      return arItem;
    }

    private static object GetAvailValuesItemFromNode (XElement node) {
      // Unlike DependentItem, this builder reads no child elements, so any ValueMap under an
      // AvailValuesItem is ignored.
      var gItem = GetGroupItemFromNode (node);
      var mainItem = XmlBaseReader.GetNodeAttribute (node, "MainItem");
      var listDepState = XmlBaseReader.GetNodeAttribute (node, "IsList");
      var visibState = XmlBaseReader.GetNodeAttribute (node, "Visibility");
      bool isListDepItem;
      bool isVisible;
      // A missing IsList or Visibility means false here, the opposite of DependPropItem.
      var depItem = new AvailValuesItem (gItem as GroupItem) {
        MainItem = mainItem,
        IsList = (!string.IsNullOrEmpty (listDepState) && bool.TryParse (listDepState, out isListDepItem)) && isListDepItem,
        Visibility = (!string.IsNullOrEmpty (visibState) && bool.TryParse (visibState, out isVisible)) && isVisible
      };
      return depItem;
    }
    /// <summary>
    /// Panel and Handler fall back to default names. Children are read recursively.
    /// </summary>
    private object GetGroupFromNode (XElement node) {
      // Name and Path stay as read; only Panel and Handler get fallback names.
      var groupName = XmlBaseReader.GetNodeAttribute (node, "Name");
      var groupPanel = XmlBaseReader.GetNodeAttribute (node, "Panel");
      if (string.IsNullOrEmpty (groupPanel)) {
        groupPanel = "DefaultGroup";
      }
      var groupPath = XmlBaseReader.GetNodeAttribute (node, "Path");
      var getResStr = XmlBaseReader.GetNodeAttribute (node, "GetRecursively");
      var getRecParam = false;
      // TryParse writes false on failure, so an unparsable GetRecursively ends as false.
      if (!string.IsNullOrEmpty (getResStr)) {
        bool.TryParse (getResStr, out getRecParam);
      }
      var groupReset = XmlBaseReader.GetNodeAttribute (node, "Reset");
      var groupResetExc = XmlBaseReader.GetNodeAttribute (node, "ResetExclude");
      var groupHandler = XmlBaseReader.GetNodeAttribute (node, "Handler");
      if (string.IsNullOrEmpty (groupHandler)) {
        groupHandler = "DefaultHandler";
      }

      var devPar = XmlBaseReader.GetNodeAttribute (node, "DevelopPar");
      // Children are read before the Group is built, so nested groups are complete when this one
      // is returned.
      var childParams = GetNodes (node);
      // Develop is split on commas and is null when absent, while ResetExclude is split on single
      // spaces and becomes an empty array when absent. For example, "a,b" gives Develop ["a","b"].
      return new Group {
        Name = groupName,
        Panel = groupPanel,
        Path = groupPath,
        GetRecursively = getRecParam,
        Reset = groupReset,
        Handler = groupHandler,
        Items = childParams,
        Develop =  !string.IsNullOrEmpty(devPar) ? devPar.Split(new [] { ',' }) : null,
        ResetExclude = !string.IsNullOrEmpty (groupResetExc) ? groupResetExc.Split (new[] { ' ' }) : new string[] { }
      };
    }
    /// <summary>
    /// Only Panel gets a default here. Handler and Reset stay null when absent.
    /// </summary>
    private object GetCatFromNode (XElement node) {
      // Unlike a Group, a Category reads no GetRecursively or DevelopPar attribute here.
      var catName = XmlBaseReader.GetNodeAttribute (node, "Name");
      var catPath = XmlBaseReader.GetNodeAttribute (node, "Path");
      var catPanel = XmlBaseReader.GetNodeAttribute(node, "Panel");
      if (string.IsNullOrEmpty (catPanel)) catPanel = "DefaultPanel";
      var catHandler = XmlBaseReader.GetNodeAttribute (node, "Handler");
      var catReset = XmlBaseReader.GetNodeAttribute (node, "Reset");
      var catResetExc = XmlBaseReader.GetNodeAttribute (node, "ResetExclude");
      // Children of a Category may be Groups, items or further Categories, because GetNodes does
      // not restrict which kinds appear at which level.
      var childParams = GetNodes (node);
      return new Category {
        Name = catName,
        Path = catPath,
        Panel = catPanel,
        Handler = catHandler,
        Items = childParams,
        Reset = catReset,
        ResetExclude = catResetExc.Split(new [] { ' ' })
      };
    }
    /// <summary>
    /// Every child must be a ValueMap; each is converted to list form.
    /// </summary>
    private object GetDependPropertiesFromNode (XElement node) {
      // Name is taken as read. Any known child that is not a ValueMap makes Cast throw
      // InvalidCastException, and with no children the value maps come from an empty list.
      var depProps = new DependProperty
      {
        Name = XmlBaseReader.GetNodeAttribute(node, "Name"),
        ValueMaps = DependProperty.GetValueMaps(GetNodes(node).Cast<MapValue>().ToList())
      };
      return depProps;
    }
  }
}
