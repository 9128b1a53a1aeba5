/*
 * Turns a markup description of tabs, categories, groups and items into a tree of WPF control
 * containers bound to parameters from a firmware parameter tree. The constructor loads both
 * inputs, and BuildTab then walks the categories through GetTabFromCat into GetContent. GetContent
 * looks up each path with FindNodeByPath and FindParamsByNode and makes one control per parameter
 * with BuildControl. It then lets GroupHandler adjust labels, layout, reset flags and
 * dependencies. GroupHandler.Resources is static and is overwritten by every new builder, so all
 * builders share the last resource dictionary given.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Controllers;
using NetFwBase;

namespace ParametersBuilder
{
    /// <summary>
    /// Holds the parsed markup, the parameter tree and the device settings that every build step
    /// reads. None of these fields change after construction.
    /// </summary>
    public class MarkupBuilder
    {
        /// <summary>
        /// Reader over the single tab element of the markup. It supplies the category list that
        /// BuildTab starts from.
        /// </summary>
        private readonly XmlMarkupReader _xmlMarkupReader;
        private readonly ResourceDictionary _resources;
        /// <summary>
        /// Root path node of the parameter tree. FindNodeByPath starts every lookup here.
        /// </summary>
        private readonly FwPath _fwTree;
        /// <summary>
        /// Model name as passed in. Handler and style filters and the reset checks compare its
        /// lower-cased form against lists in the markup.
        /// </summary>
        private readonly string _model;
        private readonly bool _isMultiAnt;
        private readonly List<string> _bltPorts;
        private readonly bool _isLinux;
        private readonly bool _isOem;
        /// <summary>
        /// Falls back to "unknown" when the constructor receives a null asiq, so the ToLower calls
        /// in GetContent always have a string to work on.
        /// </summary>
        private readonly string _asiq = "unknown";


        /// <summary>
        /// The markup root's first child element is taken as the tab description.
        /// </summary>
        public MarkupBuilder(XContainer fwBase, XContainer markupBase, ResourceDictionary resources, string model, List<string> bltPorts, string asiq, bool isMultiAnt, bool isLinux, bool isOem)
        {
            // Only the first child element of the markup root is read; any further children are
            // ignored. A markup root with no child elements makes the indexer throw.
            var main = markupBase;
            var tab = main.Elements().ToList()[0];
            _xmlMarkupReader = new XmlMarkupReader((XContainer)tab);
            _resources = resources;
            // Static assignment, so every GroupHandler call from any builder uses these resources
            // from now on.
            GroupHandler.Resources = resources;
            // The firmware description is parsed once here. Only its full tree is kept for path
            // lookups.
            var fwBaseBuilder = new FwBaseBuilder(fwBase);
            _fwTree = fwBaseBuilder.FullTree;
            _model = model;
            _isMultiAnt = isMultiAnt;
            _bltPorts = bltPorts;
            _isLinux = isLinux;
            _isOem = isOem;
            if (asiq != null)
                _asiq = asiq;
        }

        /// <summary>
        /// Returns one top-level container per category. Categories whose conversion yields null
        /// are dropped from the result.
        /// </summary>
        public List<IControlContainer> BuildTab()
        {
            var categories = _xmlMarkupReader.GetCategories();

            // For this fixed set of model names, a leading "Modem" category is moved to third
            // place. This only happens when there are exactly four categories. Example: [Modem, A,
            // B, C] becomes [A, B, C] after RemoveAt(0), then [A, B, Modem, C] after Insert(2).
            if (_model.StartsWith("OMEGA") || _model == "TRIUMPH3" || _model == "TRIUMPH_3NR" || _model == "TRIUMPH_1MP" || _model == "PULSER_ONE")
            {
                if (categories != null)
                    if (categories.Count == 4)
                        if (categories[0] is Category)
                            if (((Category)categories[0]).Name.StartsWith("Modem"))
                            {
                                var m = categories[0];
                                categories.RemoveAt(0);
                                categories.Insert(2, m);
                                Debug.WriteLine("Modem");
                            }
            }
            // Non-Category entries are skipped. Each category is converted in its possibly
            // reordered position.
            return categories.OfType<Category>().Select(GetTabFromCat).Where(o => o != null).ToList();
        }

        /// <summary>
        /// Builds a container for one category by recursion. A category with sub-categories becomes
        /// a styled TabControl whose items are the sub-category containers. A category without them
        /// becomes a group panel through GetContent. A non-empty Handler may replace the result at
        /// the end.
        /// </summary>
        private IControlContainer GetTabFromCat(Category cat)
        {
            IControlContainer innerContainer;

            var innerCats = ((List<object>)cat.Items).OfType<Category>().ToList();

            if (innerCats.Count > 0)
            {
                var tab = new TabControl
                {
                    Style = (Style)_resources["TabControlStyle"]
                };
                // Recursion depth follows the nesting of categories in the markup. Null
                // sub-results are filtered out before they become tabs.
                var inner = innerCats.Select(GetTabFromCat);

                tab.ItemsSource = inner.Where(t => t != null).ToList();
                innerContainer = new ControlContainer { Label = cat.Name, IsTabContainer = true, Content = tab };
            }
            else
            {
                // Leaf categories are built exactly like groups. A null from GetContent passes
                // through as a null container.
                var content = GetContent(cat);
                innerContainer = (IControlContainer)content;
            }
            if (!string.IsNullOrEmpty(cat.Handler))
                innerContainer = GroupHandler.ParseCatHandler(cat.Handler, cat, innerContainer, _model, _isMultiAnt);

            return innerContainer;
        }

        /// <summary>
        /// Builds one panel for a group. The parameters found directly under the group's path come
        /// first. After them come the group's markup items in order: nested groups by recursion,
        /// and group items as controls tuned by GroupHandler. Returns null as soon as a group item
        /// leaves no ControlBase at the end of the list.
        /// </summary>
        private object GetContent(IContainer group)
        {
            // Null when the group does not carry reset information. Every reset step below checks
            // this before using it.
            var reset = group as IReset;
            var items = new List<object>();
            var node = FindNodeByPath(group.Path);

            // GetRecursively decides whether parameters in sub-paths of the group path are also
            // added, depth-first in tree order.
            AddToPanel(items, FindParamsByNode(node, group.GetRecursively));

            // The reset flag is set only when the group's Reset text parses as a boolean ("true"
            // or "false"). The flag is computed by the group for the lower-cased model and asiq.
            foreach (ControlBase controlBase in items.OfType<ControlBase>())
                if (reset != null && !string.IsNullOrEmpty(reset.Reset) && bool.TryParse(reset.Reset, out bool r))
                    controlBase.ResetRequired = reset.ResetRequired(this._model.ToLower(), this._asiq.ToLower());

            foreach (var item in (List<object>)group.Items)
            {
                if (item is Group)
                {
                    // A nested group without its own Reset inherits the parent's Reset and
                    // ResetExclude before it is built. This passes reset rules down through any
                    // number of levels.
                    if (reset != null && string.IsNullOrEmpty((item as IReset).Reset))
                    {
                        (item as IReset).Reset = reset.Reset;
                        (item as IReset).ResetExclude = reset.ResetExclude;
                    }
                    items.Add(GetContent((Group)item));
                    continue;
                }

                var groupItem = item as NetFwBase.GroupItem;
                if (groupItem == null) continue;

                // Items with no handler, or with a handler name ending in "Handler", are built
                // from their own parameter path. Any other handler name hands the whole item list
                // to GroupHandler.HandleGroupItem in the else branch.
                if (string.IsNullOrEmpty(groupItem.Handler) || groupItem.Handler.EndsWith("Handler"))
                {
                    node = FindNodeByPath(groupItem.Path);
                    // The lookup is never recursive here. A path ending in '/' therefore yields
                    // only the parameters directly under that node.
                    var parameters = FindParamsByNode(node, false).ToList();
                    AddToPanel(items, parameters);

                    // An item-level Reset that parses as a boolean takes precedence. Otherwise the
                    // group's parseable Reset is used. If neither parses, ResetRequired is left as
                    // it is.
                    foreach (var cb in items.OfType<ControlBase>())
                    {
                        if (!string.IsNullOrEmpty(groupItem.Reset) && bool.TryParse(groupItem.Reset, out var rst))
                            cb.ResetRequired = groupItem.ResetRequired(this._model.ToLower(), this._asiq.ToLower());
                        else
                        {
                            if (group is IReset set && !string.IsNullOrEmpty(set.Reset) && bool.TryParse(set.Reset, out rst))
                                cb.ResetRequired = set.ResetRequired(this._model.ToLower(), this._asiq.ToLower());
                        }
                    }

                    // The control just added for this item is the last one in the list, and the
                    // settings below are applied to it. If the last entry is not a ControlBase
                    // (for example a nested group container), the whole group returns null.
                    var asServiceItem = items.LastOrDefault() as ControlBase;
                    if (asServiceItem == null)
                        return null;

                    // An empty HandlerModels list applies the handler to every model. Otherwise
                    // the lower-cased model must be listed. The First call throws unless one of
                    // the found parameters has a Name equal to the item's Path.
                    if (!string.IsNullOrEmpty(groupItem.Handler) && (groupItem.HandlerModels.Length == 0 || groupItem.HandlerModels.Contains(this._model.ToLower())))
                    {
                        GroupHandler.HandleGroupItem(asServiceItem, parameters.First(p => p.Name == groupItem.Path), groupItem.Handler, this._model);
                    }
                    // Styles are filtered by the same rule: an empty model list means all models.
                    if (!string.IsNullOrEmpty(groupItem.Style) && (groupItem.StyleModels.Length == 0 || groupItem.StyleModels.Contains(this._model.ToLower())))
                        GroupHandler.StyleGroupItem(asServiceItem, groupItem.Style);

                    // Outside development mode, each DevVal value is removed from the control's
                    // choice list.
                    if (!Config.Instance.Development)
                        if (groupItem.DevVal.Length != 0 && asServiceItem.AvailableValues != null)
                            foreach (var val in groupItem.DevVal)
                                asServiceItem.AvailableValues.Remove(val);

                    // Markup values override the defaults taken from the parameter only when they
                    // are non-empty.
                    if (!string.IsNullOrEmpty(groupItem.Label))
                        asServiceItem.Label = groupItem.Label;
                    if (!string.IsNullOrEmpty(groupItem.ToolTip))
                        asServiceItem.ToolTip = groupItem.ToolTip;

                    if (!string.IsNullOrEmpty(groupItem.Column))
                        asServiceItem.GridColumn = groupItem.Column;
                    if (!string.IsNullOrEmpty(groupItem.Row))
                        asServiceItem.GridRow = groupItem.Row;
                    if (!string.IsNullOrEmpty(groupItem.ColumnSpan))
                        asServiceItem.GridColumnSpan = groupItem.ColumnSpan;
                    // Any non-empty HorAlign value sets right alignment; the text itself is not
                    // read.
                    if (!string.IsNullOrEmpty(groupItem.HorAlign))
                        asServiceItem.HorizontalAlignment = HorizontalAlignment.Right;

                    // IsList is copied from the item even when false, so it replaces what
                    // BuildControl set.
                    asServiceItem.IsList = groupItem.IsList;


                    // The first test excludes DependPropItem, so those items reach the second
                    // branch and are wrapped in DependPropControlBase instead of
                    // DependentControlBase.
                    if (item is DependentItem && !(item is DependPropItem))
                        GroupHandler.TuneDependentItem(items, new DependentControlBase((DependentItem)item));
                    else if (item is DependPropItem)
                        GroupHandler.TuneDependentItem(items, new DependPropControlBase((DependPropItem)item));
                    else if (item is RenewedItem)
                    {
                        var renewedItem = (RenewedItem)item;
                        GroupHandler.TuneRenewedItem(items, renewedItem);
                    }
                    else if (item is ConditionItem)
                    {
                        var conditionItem = (ConditionItem)item;
                        // Only root-level condition items are handled while building. Other levels
                        // get no handling in this method.
                        if (conditionItem.Level == ConditionLevel.Root)
                            GroupHandler.HandleConditionItem(items.Cast<ControlBase>().ToList(), conditionItem);
                    }
                    else if (item is HelpItem)
                        GroupHandler.HandleHelpItem(asServiceItem, item);
                    else if (item is EditableArrayItem)
                        GroupHandler.HandleEditableArrayItem(items, (EditableArrayItem)item, asServiceItem);
                    else if (item is ArrayIndexItem)
                        GroupHandler.HandleArrayIndexItem(items, (ArrayIndexItem)item);
                    else if (item is AvailValuesItem)
                        GroupHandler.HandleAvailValuesItem(items.Cast<ControlBase>().ToList(), (AvailValuesItem)item);
                }
                else
                {
                    // Handlers with other names receive the item list and the item directly, and
                    // no parameter lookup is done for them.
                    GroupHandler.HandleGroupItem(items, groupItem);
                }
            }

            // A tab panel keeps only its visible sub-containers. If exactly one remains, the group
            // takes that container's label and is shown as a plain "DefaultGroup" panel instead of
            // a one-tab panel. This changes the group object itself.
            if (group.Panel == "TabPanel")
            {
                items = items.OfType<ControlContainer>().Where(it => it.Visibility != Visibility.Collapsed).Cast<object>().ToList();
                if (items.Count == 1)
                {
                    group.Name = items.OfType<ControlContainer>().First().Label;
                    group.Panel = "DefaultGroup";
                }
            }

            // The panel name doubles as the resource key for the container style, and Items and
            // ItemsSource share the same list.
            IControlContainer container = new ControlContainer
            {
                Label = group.Name,
                Items = items,
                ItemsSource = items,
                Style = (Style)_resources[group.Panel],
                IsTabContainer = group.Panel == "TabPanel"

            };

            // The container presents itself as its own content, the same pattern the controls
            // below use.
            container.Content = (ItemsControl)container;

            if (group.Handler != "")
                container = GroupHandler.ParseHandler(group.Handler, group, container, _model, _bltPorts, _isLinux, _isOem);

            var grp = group as Group;

            // Controls whose last path segment is listed in Develop are visible only in
            // development mode. Example: "/par/a/b" is matched by the name "b".
            if (grp != null && grp.Develop != null)
            {
                foreach (var it in container.Items)
                {
                    var control = it as ControlBase;
                    if (control != null && !String.IsNullOrEmpty(control.Name))
                    {
                        var name = control.Name.Split('/').LastOrDefault();
                        if (grp.Develop.Contains(name))
                            control.Visibility = Config.Instance.Development ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }

            return container;
        }

        /// <summary>
        /// Appends one control per parameter, in the order the parameters were found.
        /// </summary>
        private void AddToPanel(List<object> items, IEnumerable<FwParameter> list)
        {
            items.AddRange(list.Select(BuildControl));
        }

        /// <summary>
        /// Resolves a slash-separated path against the parameter tree. A doubled slash stands for a
        /// literal '/' inside one segment. With a trailing '/', the path names a path node and that
        /// node is returned. Otherwise the last segment may match a parameter Title or a path Name.
        /// </summary>
        public object FindNodeByPath(string path)
        {
            // Doubled slashes are hidden before splitting and restored per token. Example:
            // "/a/x//y" splits into "", "a", "x{hiddenSlash}y", and the last token is looked up as
            // "x/y".
            var path1 = path.Replace("//", "{hiddenSlash}");
            List<string> pathArr = (path1).Split('/').ToList();

            var crosspointer = _fwTree;
            object currentNode = null;
            var isPath = false;
            // A trailing '/' leaves an empty last token. It is removed, and the path is then
            // resolved only through path nodes.
            if (pathArr.Count() > 0 && pathArr.Last() == "")
            {
                isPath = true;
                pathArr.RemoveAt(pathArr.Count() - 1);
            }
            // Starts at index 1 because the leading '/' leaves an empty first token. A path of "/"
            // alone never enters the loop and returns null.
            for (var i = 1; i < pathArr.Count; i++)
            {
                var lastToken = pathArr[i].Replace("{hiddenSlash}", "/");
                var isLast = i >= pathArr.Count() - 1;
                if (isLast && !isPath)
                {
                    // For the last segment, every child whose parameter Title or path Name equals
                    // the token is a candidate.
                    var matches = ((List<object>)crosspointer.Items).Where(c =>
                    {
                        if (c is FwParameter)
                            if (((FwParameter)c).Title == lastToken)
                                return true;
                        return c is FwPath && ((FwPath)c).Name == lastToken;
                    }).ToList();
                    FwParameter targetParam = null;
                    // When several parameters match, the last one in tree order wins. A path node
                    // is returned only when no parameter matches, and null when nothing matches.
                    foreach (var fwParameter in matches.OfType<FwParameter>())
                    {
                        targetParam = fwParameter;
                    }

                    return targetParam ?? matches.FirstOrDefault();


                }
                // Intermediate segments must name a path node. A missing one throws instead of
                // returning null.
                currentNode = ((List<object>)crosspointer.Items).Where(c => c is FwPath && ((FwPath)c).Name == lastToken).FirstOrDefault();
                if (currentNode == null) throw new Exception("param xml exception");
                if (currentNode is FwPath)
                    crosspointer = (FwPath)currentNode;
            }
            return currentNode;
        }

        /// <summary>
        /// Collects parameters for a node. A path node gives its direct parameters, plus those in
        /// all sub-paths depth-first when recursively is set. A parameter gives itself. Null or any
        /// other object gives an empty list.
        /// </summary>
        private static IEnumerable<FwParameter> FindParamsByNode(object node, bool recursively)
        {
            var list = new List<FwParameter>();

            if (node is FwPath)
                foreach (var item in (List<object>)((FwPath)node).Items)
                {
                    if (item is FwPath)
                        if (recursively) list.AddRange(FindParamsByNode(item, true));
                    if (item is FwParameter)
                        list.Add((FwParameter)item);
                }
            if (node is FwParameter)
                list.Add((FwParameter)node);
            return list;
        }

        /// <summary>
        /// Chooses and builds the control for one parameter. The order is: the beam channel name
        /// first, then array types by element type, then grid_spec. After that it chooses by read
        /// and write access and the scalar type. Array types that match no element case fall
        /// through to the access-based choice.
        /// </summary>
        private ContentPresenter BuildControl(FwParameter parameter)
        {
            // A parameter whose name ends with this suffix always gets the beam combo box with
            // read-write access, whatever its type.
            if (parameter.Name.EndsWith("/jppp/beam/chan"))
                return JpppBeamComboBox(parameter, Access.Rw);

            ContentPresenter retvalue;
            if (parameter.Type.Contains("array"))
            {
                if (parameter.Type.Contains("of boolean"))
                {
                    // Boolean arrays with these two index ranges become check-box arrays. Every
                    // other boolean array becomes the YNSatArrayControl below, which gets no Style
                    // or Content here and is prepared by Init.
                    if (parameter.Type.Contains("[1…4]") || parameter.Type.Contains("[0…6]"))
                    {
                        retvalue = new YNArrayControl
                        {
                            Label = parameter.Description,
                            Name = parameter.Name,
                            AvailableValues = new List<string> { "y", "n" },
                            ToolTip = BuildToolTip(parameter),
                            Style = (Style)_resources["EditableCheckBoxArray"],
                            Access = parameter.AccessRead && parameter.AccessWrite ? Access.Rw : Access.R,
                            Resource = "EditableCheckBoxArray",
                            ParType = parameter.Type,
                            IsList = true
                        };
                        retvalue.Content = retvalue;
                        return retvalue;
                    }
                    retvalue = new YNSatArrayControl
                    {
                        Label = parameter.Description,
                        Name = parameter.Name,
                        AvailableValues = new List<string> { "y", "n" },
                        ToolTip = BuildToolTip(parameter),
                        Access = parameter.AccessRead && parameter.AccessWrite ? Access.Rw : Access.R,
                        ParType = parameter.Type,
                        IsList = true,
                        Tag = parameter.Title
                    };
                    ((YNSatArrayControl)retvalue).Init();
                    return retvalue;

                }
                if (parameter.Type.Contains("of floats"))
                {
                    // Axis labels are chosen from the name: "/hpr" gives the HPR labels, otherwise
                    // "/rot" gives the RBF labels, otherwise XYZ labels are used.
                    retvalue = new ValueArrayControl(parameter.Values, parameter.Name.Contains("/hpr") ? ValueArrayHelper.HprLabels : parameter.Name.Contains("/rot") ? ValueArrayHelper.RbfLabels : ValueArrayHelper.XyzLabels)
                    {
                        Label = parameter.Description,
                        Name = parameter.Name,
                        ToolTip = BuildToolTip(parameter),
                        Style = (Style)_resources["EditableFloatArray"],
                        Access = parameter.AccessRead && parameter.AccessWrite ? Access.Rw : Access.R,
                        Resource = "EditableFloatArray",
                        ParType = parameter.Type,
                        IsList = true
                    };
                    retvalue.Content = retvalue;
                    return retvalue;
                }
                if (parameter.Type.Contains("of enumerated"))
                {
                    // Strips the brace, ellipsis, comma and bracket wrappers before splitting.
                    // Example: "{a, b, c}" becomes "a, b, c", and after splitting and trimming the
                    // values are "a", "b" and "c".
                    var vals = parameter.Values
                        .Trim('{', '}')
                        .Trim('…')
                        .Trim(',')
                        .Trim('[', ']')
                        .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .ToList();
                    var ses = new List<string>();
                    ses.AddRange(vals.Select(s => s.Trim()));
                    // Letter labels are used only for arrays indexed 0…N-1. Other ranges pass null
                    // labels.
                    retvalue = new ValueArrayControl(parameter.Values, parameter.Type.Contains("[0…N-1]") ? ValueArrayHelper.AbcLabels : null)
                    {
                        Label = parameter.Description,
                        Name = parameter.Name,
                        AvailableValues = ses,
                        ToolTip = BuildToolTip(parameter),
                        Style = (Style)_resources["EditableEnumArray"],
                        Access = parameter.AccessRead && parameter.AccessWrite ? Access.Rw : Access.R,
                        Resource = "EditableFloatArray",
                        ParType = parameter.Type,
                        IsList = true
                    };
                    retvalue.Content = retvalue;
                    return retvalue;
                }

                if (parameter.Type.Contains("of integer"))
                {
                    retvalue = new ValueArrayControl(parameter.Values, parameter.Type.Contains("[0…N-1]") ? ValueArrayHelper.AbcLabels : null)
                    {
                        Label = parameter.Description,
                        Name = parameter.Name,
                        ToolTip = BuildToolTip(parameter),
                        Style = (Style)_resources["EditableIntegerArray"],
                        Access = parameter.AccessRead && parameter.AccessWrite ? Access.Rw : Access.R,
                        Resource = "EditableFloatArray",
                        ParType = parameter.Type,
                        IsList = true
                    };
                    retvalue.Content = retvalue;
                    return retvalue;
                }
            }
            else
            {
                // grid_spec is the only non-array type that gets an array-style editor, and it is
                // chosen before access is checked.
                if (parameter.Type == "grid_spec")
                {
                    retvalue = new VolatileValueArrayControl(parameter.Values, ValueArrayHelper.GridSpecLabels)
                    {
                        Label = parameter.Description,
                        Name = parameter.Name,
                        ToolTip = BuildToolTip(parameter),
                        Style = (Style)_resources["EditableVolatileArray"],
                        Access = parameter.AccessRead && parameter.AccessWrite ? Access.Rw : Access.R,
                        Resource = "EditableVolatileArray",
                        ParType = parameter.Type,
                        IsList = true
                    };
                    retvalue.Content = retvalue;
                    return retvalue;
                }
            }

            // Arrays and grid_spec have returned by this point. What is left is chosen by access:
            // read-write, read-only, or not readable.
            if (parameter.AccessRead)
            {
                if (parameter.AccessWrite)
                {
                    switch (parameter.Type)
                    {
                        case "boolean":

                            // A boolean whose comma-separated values include "y" becomes a check
                            // box. Any other value set, for example "on,off", becomes a combo box
                            // of those values.
                            var valsplit = parameter.Values.Split(',').ToList();
                            if (valsplit.Any(l => l.Trim() == "y"))
                            {
                                retvalue = new ControlBase
                                {
                                    Label = parameter.Description,
                                    Name = parameter.Name,
                                    ToolTip = BuildToolTip(parameter),
                                    Style = (Style)_resources["DefaultCheckBox"],
                                    Access = Access.Rw,
                                    Resource = "DefaultCheckBox",
                                    ParType = parameter.Type
                                };
                                retvalue.Content = retvalue;
                            }
                            else
                            {
                                retvalue = DefComboBox(parameter, Access.Rw);
                            }
                            break;
                        case "enumerated":
                        case "datum_id":
                            retvalue = DefComboBox(parameter, Access.Rw);
                            break;
                        case "aggregate":
                            retvalue = new AgreggatedControl
                            {
                                Name = parameter.Name,
                                AvailableValues = new List<string> { "y", "n" },
                                ToolTip = BuildToolTip(parameter),
                                Access = Access.Rw,
                                ParType = parameter.Type,
                                IsList = true,
                                Tag = parameter.Title,
                                Style = (Style)_resources["AggregateCheckBox"],
                                Resource = "AggregateCheckBox"
                            };
                            retvalue.Content = retvalue;
                            ((AgreggatedControl)retvalue).Init();
                            break;
                        case "splited_string":
                            retvalue = new SplitedRecordControl
                            {
                                Name = parameter.Name,
                                ToolTip = BuildToolTip(parameter),
                                Access = Access.Rw,
                                ParType = parameter.Type,
                                IsList = true,
                                Tag = parameter.Title
                            };
                            retvalue.Content = retvalue;
                            ((SplitedRecordControl)retvalue).Init();
                            break;
                        default:
                            retvalue = DefTextBox(parameter, Access.Rw);
                            break;
                    }
                }
                else
                {
                    switch (parameter.Type)
                    {
                        case "list of enumerated":
                            // These two names are excluded from the list view. They break out of
                            // the switch and are shown as a plain read-only text block.
                            if (parameter.Name != "/par/pole/err" && parameter.Name != "/par/pos/ins/err")
                                return ListOfEnumControl(parameter);
                            break;
                        case "raw_string":
                            retvalue = new RawResponseControl
                            {
                                Name = parameter.Name,
                                ToolTip = BuildToolTip(parameter),
                                Access = Access.R,
                                ParType = parameter.Type,
                                IsList = true,
                                Tag = parameter.Title,
                                Style = (Style)_resources["RawResponseStyle"],
                                Resource = "RawResponseStyle"
                            };
                            retvalue.Content = retvalue;
                            return retvalue;
                        default:
                            return DefTextBlock(parameter);
                    }
                    // Reached only through the break above.
                    return DefTextBlock(parameter);
                }
            }
            else
            {
                // Parameters that are not readable but are writable get a write-only text box.
                // Parameters with neither access get a text block.
                retvalue = parameter.AccessWrite ? DefTextBox(parameter, Access.W) : DefTextBlock(parameter);
            }
            // The 20000 ms tooltip duration applies only to controls that reach this point. The
            // read-only branches and the array branches return earlier without it.
            if (retvalue != null)
                ToolTipService.SetShowDuration(retvalue, 20000);

            return retvalue;
        }


        /// <summary>
        /// A read-only list of enumerated values. It uses the parameter name as its label when the
        /// description is empty.
        /// </summary>
        private ContentPresenter ListOfEnumControl(FwParameter parameter)
        {
            var retvalue = new EnumListControl
            {
                Label = (parameter.Description == "") ? parameter.Name : parameter.Description,
                Name = parameter.Name,
                ToolTip = BuildToolTip(parameter),
                Style = (Style)_resources["ListOfEnumTemplate"],
                Access = Access.R,
                ParType = parameter.Type,
                Resource = "ListOfEnumTemplate"
            };
            retvalue.Content = retvalue;
            return retvalue;
        }

        /// <summary>
        /// Read-only text display. It falls back to the parameter name when the description is
        /// empty, which DefTextBox does not do.
        /// </summary>
        private ContentPresenter DefTextBlock(FwParameter parameter)
        {
            var retvalue = new ControlBase
            {
                Label = (parameter.Description == "") ? parameter.Name : parameter.Description,
                Name = parameter.Name,
                ToolTip = BuildToolTip(parameter),
                Style = (Style)_resources["DefaultTextBlock"],
                Access = Access.R,
                ParType = parameter.Type
            };
            retvalue.Content = retvalue;
            return retvalue;
        }

        private ContentPresenter DefTextBox(FwParameter parameter, Access access)
        {
            var retvalue = new ControlBase
            {
                Label = parameter.Description,
                Name = parameter.Name,
                ToolTip = BuildToolTip(parameter),
                Style = (Style)_resources["DefaultTextBox"],
                Access = access,
                Resource = "DefaultTextBox",
                ParType = parameter.Type
            };
            retvalue.Content = retvalue;
            return retvalue;
        }

        /// <summary>
        /// Choices come from the comma-separated Values, trimmed. For datum_id the list returned by
        /// DatumHelper.GetDatumIds comes first and the parameter's own values are appended after
        /// it.
        /// </summary>
        private ContentPresenter DefComboBox(FwParameter parameter, Access access)
        {
            var vals = parameter.Values.Split(',').ToList();
            var retvalue = new List<string>();
            if (parameter.Type == "datum_id") retvalue = DatumHelper.GetDatumIds();
            retvalue.AddRange(vals.Select(s => s.Trim()));

            var cb = new ControlBase
            {
                Label = parameter.Description,
                Name = parameter.Name,
                AvailableValues = retvalue,
                ToolTip = BuildToolTip(parameter),
                Style = (Style)_resources["DefaultComboBox"],
                Access = Access.Rw,
                Resource = "DefaultComboBox",
                ParType = parameter.Type
            };
            cb.Content = cb;
            return cb;
        }

        /// <summary>
        /// Same choice list as DefComboBox, but built as a BeamControl with the beam style. It
        /// keeps the default combo box resource name.
        /// </summary>
        private ContentPresenter JpppBeamComboBox(FwParameter parameter, Access access)
        {
            var vals = parameter.Values.Split(',').ToList();
            var retvalue = new List<string>();
            if (parameter.Type == "datum_id") retvalue = DatumHelper.GetDatumIds();
            retvalue.AddRange(vals.Select(s => s.Trim()));

            var cb = new BeamControl
            {
                Label = parameter.Description,
                Name = parameter.Name,
                AvailableValues = retvalue,
                ToolTip = BuildToolTip(parameter),
                Style = (Style)_resources["BeamComboBox"],
                Access = Access.Rw,
                Resource = "DefaultComboBox",
                ParType = parameter.Type
            };
            cb.Content = cb;

            return cb;
        }


        /// <summary>
        /// Fills a tooltip from the parameter. An empty description produces only a placeholder
        /// text and the name. Otherwise the trimmed fields are copied and access is described, and
        /// Access stays unset when the parameter is neither readable nor writable.
        /// </summary>
        public static ControlToolTip BuildToolTip(FwParameter parameter)
        {
            var controlToolTip = new ControlToolTip();
            if (parameter.Description == "")
            {
                controlToolTip.Description = "Description is not available";
                controlToolTip.Name = parameter.Name;
            }
            else
            {
                controlToolTip.Description = parameter.Description.Trim();
                controlToolTip.Name = parameter.Name;

                if (parameter.AccessWrite && parameter.AccessRead)
                {
                    controlToolTip.Access = "Read & Write access";
                }
                if (parameter.AccessWrite && !parameter.AccessRead)
                {
                    controlToolTip.Access = "Write only";
                }
                if (!parameter.AccessWrite && parameter.AccessRead)
                {
                    controlToolTip.Access = "Read only";
                }

                // These Trim calls assume DefaultValue, Type, Values and ReferenceDescription are
                // non-null whenever the description is not empty.
                controlToolTip.DefaultValue = parameter.DefaultValue.Trim();
                // Type and Values are appended to whatever the tooltip object already holds rather
                // than assigned.
                controlToolTip.Type += parameter.Type.Trim();
                controlToolTip.Values += parameter.Values.Trim();
                controlToolTip.ReferenceDescription = parameter.ReferenceDescription.Trim();
            }

            return controlToolTip;
        }
    }
}
