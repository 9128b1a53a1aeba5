/*
 * Hosts a WPF parameter editor whose tabs are built from XML markup and routes clicks from the
 * templated controls back into the bound records. InitParams creates a MarkupBuilder once, from
 * FwBase.xml and the Markup file, and binds the tab tree it builds to tabControl. A container with
 * IsTabContainer set holds another TabControl, and GetTab, GetAllTabs, SelectTab and ClearParams
 * all recurse through such nesting. Click handlers walk up the visual tree to the owning
 * ControlBase or ListBoxItem and change its state. Handlers that need the receiver use the
 * DataContext as IGnssViewModel and write the answers into a RecordField asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml.Linq;
using Controllers.Receiver;
using Gnss;
using Gnss.Messages;
using DorvoTor;
using NetInterfaces;
using Utilities;
using ValidationRule = System.Windows.Controls.ValidationRule;

namespace ParametersBuilder
{
    /// <summary>
    /// Interaction logic for AllParametersTab.xaml
    /// </summary>
    public partial class AllParametersTab : UserControl
    {
        /// <summary>
        /// Raised from TabControlSelectionChanged with the container that became selected.
        /// </summary>
        public event EventHandler<ParamSetChangedArgs> OnParamSetChangedEvent;

        /// <summary>
        /// The lambda reads Markup, Model, Asiq, BltPorts and the flags when Value is first read,
        /// which happens in the first InitParams call. Later changes to those properties do not
        /// reach the builder.
        /// </summary>
        private Lazy<MarkupBuilder> _builder;

        public List<string> BltPorts { get; set; }

        public bool ModemParams { get; set; }
        public bool IsMultiAnt { get; set; }
        public bool IsLinux { get; set; }
        public bool IsOem { get; set; }

        /// <summary>
        /// Beam list read in Grid_Loaded. Unlike the markup paths, it is not combined with the
        /// assembly folder here.
        /// </summary>
        private string _jStarBeams = @"Resources\fugro_beams.json";


        /// <summary>
        /// Relative to the assembly folder; GetParamsBuilder combines the two.
        /// </summary>
        public string Markup { get; set; } = @"Resources\ParamsMarkup.xml";
        public string Model { get; set; } = "Unknown";
        public string Asiq { get; set; } = "Unknown";

        public NetInterfaces.IActivityState Status { get; set; } = new ActivityState();

        public AllParametersTab()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The button's Tag supplies the port suffix, so a Tag of "a" queries "out/dev/ntrip/a".
        /// The task is discarded, so its exceptions are not observed here.
        /// </summary>
        private void GetPortOutput_Click(object sender, RoutedEventArgs e)
        {
            var gvm = DataContext as IGnssViewModel;
            if (gvm is null) return;
            if (!(sender is FrameworkElement fe)) return;
            if (!(fe.DataContext is RecordField rf)) return;

            string port = "out/dev/ntrip/" + fe.Tag.ToString();
            _ = GetPortOutput(gvm, rf, port);
        }


        private async Task GetPortOutput(IGnssViewModel gvm, RecordField rf, string port)
        {
            var result = await gvm.GetPortOutput(port);
            // IndexOf returns -1 when there is no '=', which makes ind 0 and leaves the field
            // unchanged. For "x=abc", ind is 2 and "abc" is parsed.
            var ind = result.IndexOf("=", StringComparison.Ordinal) + 1;
            if (ind > 0)
            {
                var value = result.Substring(ind);
                rf.Value = OutMsg.GetMpFormatDetails(value);
            }
        }

        private void GetArp_Click(object sender, RoutedEventArgs e)
        {
            var gvm = DataContext as IGnssViewModel;
            if (gvm is null) return;
            if (!(sender is FrameworkElement fe)) return;
            if (!(fe.DataContext is RecordField rf)) return;

            _ = GetCoordAsync(gvm, rf);
        }

        private async Task GetCoordAsync(IGnssViewModel gvm, RecordField rf)
        {
            var result = await gvm.GetArpParams();
            // Index 0 is taken as latitude and index 1 as longitude, each with two decimals, so
            // 55.128 becomes "55.13". Other labels, or fewer than two values, leave the field as
            // it was.
            if (result.Length >=2)
            {
                if (rf.Label == "latitude")
                {
                    rf.Value = result[0].ToString("0.00");
                }
                else if (rf.Label == "longitude")
                {
                    rf.Value = result[1].ToString("0.00");
                }
            }
        }

        /// <summary>
        /// Null when nothing is selected; otherwise the selected leaf tab, found by descending
        /// through nested tab controls.
        /// </summary>
        public IControlContainer SelectedTabSet => GetTab(tabControl);

        public bool Expanded { get; set; }

        private static IControlContainer GetTab(Selector tab)
        {
            if (tab.SelectedItem != null)
            {
                var tb = (IControlContainer)tab.SelectedItem;

                // A container flagged as a tab container is expected to hold a TabControl; the
                // cast throws otherwise.
                return tb.IsTabContainer ? GetTab((TabControl)tb.Content) : tb;
            }           return null;
        }

        public List<IControlContainer> GetAllTabs()
        {
            return GetAllTabs(tabControl);
        }

        /// <summary>
        /// Flattens the leaf containers depth-first in item order and skips items that are not
        /// IControlContainer. If an exception occurs, it is logged and the list gathered so far is
        /// returned.
        /// </summary>
        public static List<IControlContainer> GetAllTabs(ItemsControl tab)
        {
            var ret = new List<IControlContainer>();
            try
            {
                foreach (var tb in tab.Items.OfType<IControlContainer>())
                {
                    if (tb.IsTabContainer)
                    {
                        ret.AddRange(GetAllTabs((ItemsControl)tb.Content));
                    }
                    else
                    {
                        ret.Add(tb);
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
                Logger.TraceError(ex);
            }

            return ret;
        }

        public void SelectTab(string tab)
        {
            SelectTab(tabControl, tab);
        }

        /// <summary>
        /// Returns true when a leaf whose Label equals inTab was found and selected. The first item
        /// that is not a ControlContainer ends the search at that level with false.
        /// </summary>
        public bool SelectTab(Selector tab, string inTab)
        {
            foreach (var item in tab.Items)
            {
                if (!(item is ControlContainer container)) return false;

                if (container.Content is Selector)
                {
                    if (SelectTab(container.Content as Selector, inTab))
                    {
                        // Each level assigns to the top-level tabControl on the way back up. The
                        // outermost call assigns last, so the top level ends on the outermost
                        // container of the match.
                        tabControl.SelectedItem = container;
                        return true;
                    }
                }
                else
                {
                    if (container.Label != inTab) continue;
                    tab.SelectedItem = item;
                    return true;
                }
            }
            return false;
        }


        private void LoadedHandler(object sender, RoutedEventArgs e)
        {
            // The tabs are built only once the control is visible and before any tab is selected.
            // After the selection is set below, later Loaded events skip the rebuild.
            if (!IsVisible || tabControl.SelectedIndex > -1) return;
            System.Diagnostics.Debug.WriteLine("Param LoadedHandler");

            InitParams();
            
            // In the modem view the starting tab depends on the model. TRIUMPH2 starts at index 1
            // and names beginning with ALPHA start at index 2. TRIUMPH3 first collapses tab items
            // whose header contains " d", then falls through to index 0.
            if (ModemParams)
            {
                if (Model == "TRIUMPH2")
                {
                    tabControl.SelectedIndex = 1;
                    return;
                }
                if (Model.StartsWith("ALPHA"))
                {
                    tabControl.SelectedIndex = 2;
                    return;
                }
                if (Model.StartsWith("TRIUMPH3"))
                {
                    foreach (var child in AuxControls.UiHelper.GetChildren(tabControl, true))
                    {
                        if (child is TabItem)
                        {
                            var t = child as TabItem;
                            if (t.Header.ToString().Contains(" d"))
                            {
                                (child as TabItem).Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }
            }
            
            tabControl.SelectedIndex = 0; 
        }

        /// <summary>
        /// File loading is deferred to the first call. BuildTab runs on every call, so each call
        /// binds a newly built tab tree.
        /// </summary>
        public void InitParams()
        {
            if (_builder == null)
            {
                _builder = new Lazy<MarkupBuilder>(() => GetParamsBuilder(@"Resources\FwBase.xml", Markup, Resources, Model, Asiq, BltPorts, IsMultiAnt, IsLinux, IsOem));
            }

            tabControl.DataContext = _builder.Value.BuildTab();
        }

        /// <summary>
        /// Returns null when the executing assembly has no directory. XDocument.Load throws if
        /// either file is missing or malformed.
        /// </summary>
        public MarkupBuilder GetParamsBuilder(string basePath, string markupPath, ResourceDictionary resources, string model, string asiq, List<string> bltPorts, bool isMultiant, bool isLinux, bool isOem)
        {
            var folder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            if (folder == null) return null;
            var fwBase = XDocument.Load(System.IO.Path.Combine(folder, basePath));
            var paramsMarkup = XDocument.Load(System.IO.Path.Combine(folder, markupPath));
            // asiq is passed after bltPorts here, an order different from this method's own
            // parameter list.
            return new MarkupBuilder(fwBase, paramsMarkup, resources, model, bltPorts, asiq, isMultiant, isLinux, isOem);
        }

        private void UnloadedHandler(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("UnloadedHandler Parameters");
            ClearParams(tabControl);
        }

        /// <summary>
        /// Clears IsLoaded on every container at every nesting level. Null items are skipped, but
        /// Cast throws if an item is not an IControlContainer.
        /// </summary>
        private void ClearParams(ItemsControl control)
        {
            foreach (var paramsTab in control.Items.Cast<IControlContainer>().Where(paramsTab => paramsTab!=null))
            {
                paramsTab.IsLoaded = false;
                if (paramsTab.IsTabContainer)
                {
                    ClearParams(paramsTab.Content as TabControl);
                }
            }
        }

        private void TextBlockMouseMove(object sender, MouseEventArgs e)
        {
            var txtBlock = sender as TextBlock;

            if (txtBlock is null) return;
            // Only a tooltip that exists but is empty is replaced with the text; a null tooltip is
            // left untouched.
            if (txtBlock.ToolTip != null && string.IsNullOrEmpty(txtBlock.ToolTip.ToString()))
            {
                txtBlock.ToolTip = txtBlock.Text;
            }
        }

        /// <summary>
        /// Disables every other child of the enclosing StackPanel while the push control's value is
        /// "on" and enables them otherwise.
        /// </summary>
        private void PushActionSelectionChanged(object sender, RoutedEventArgs e)
        {
            var pushCb = sender as ComboBox;
            if (pushCb is null) return;
            var pushControl = AuxControls.UiHelper.FindVisualParent<ControlBase>(pushCb);
            var pp = AuxControls.UiHelper.FindVisualParent<StackPanel>(pushCb);

            foreach (var child in pp.Children.Cast<UIElement>().Where(child => !(child == pushControl)))
            {
                child.IsEnabled = pushControl.Value != "on";
            }
        }

        public void SetSelectedTab(int index)
        {
            tabControl.SelectedIndex = index;
        }

        public int GetSelectedTabIndex()
        {
            return tabControl.SelectedIndex;
        }

        private void TabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores changes made while the control is hidden and changes that only deselect.
            if (!IsVisible || e.AddedItems.Count == 0) return;

            // SelectionChanged bubbles up from nested TabControls. When the added item is not a
            // container, the container is taken from the DataContext of the TabControl that raised
            // the event.
            if (e.AddedItems[0] is not IControlContainer item)
            {
                if (e.OriginalSource is TabControl org)
                {
                    item = org.DataContext as IControlContainer;
                }
                else
                {
                    return;
                }
            }

            System.Diagnostics.Debug.WriteLine("TabControlSelectionChanged " + e.AddedItems.Count + " " + item.Label + " " + e.RemovedItems.Count );

            OnParamSetChangedEvent?.Invoke(this, new ParamSetChangedArgs() { ParamSet = item });
        }

        /// <summary>
        /// Only an editable array control that is the nearest ControlBase ancestor of the button
        /// gets a new entry.
        /// </summary>
        private void AddArrayClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button b)) return;
            var cb = AuxControls.UiHelper.FindVisualParent<ControlBase>(b);

            if (!(cb is EditableArrayControlBase mcb)) return;
            mcb.AddNew();
        }

        /// <summary>
        /// The row's StringObject is flagged as deleted before Delete is called on the owning array
        /// control.
        /// </summary>
        private void DeleteTemplateClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button b)) return;
            var listBoxItem = AuxControls.UiHelper.FindVisualParent<ListBoxItem>(b);
            if (listBoxItem.DataContext is StringObject stringObject)
            {
                stringObject.Deleted = true;
            }

            var cb = AuxControls.UiHelper.FindVisualParent<ControlBase>(b);
            if (!(cb is EditableArrayControlBase mcb)) return;
            mcb.Delete();
        }

        /// <summary>
        /// Assumes the element sits inside a ListBoxItem; the lookup result is dereferenced without
        /// a null check.
        /// </summary>
        private static void SetEditing(DependencyObject elem, bool val)
        {
            var listBoxItem = AuxControls.UiHelper.FindVisualParent<ListBoxItem>(elem);
            if (listBoxItem.DataContext is StringObject stringObject)
            {
                stringObject.Editing = val;
            }
        }

        private void EditTemplateClick(object sender, RoutedEventArgs e)
        {
            // Marked handled so the click does not bubble on to the enclosing elements.
            e.Handled = true;

            var b = sender as Button;
            if (b is null) return;
            SetEditing(b, true);
        }

        /// <summary>
        /// Ends editing on the row and flags the owning array control as changed. The lookup goes
        /// through the ListBox so that the ControlBase found is the one above the list.
        /// </summary>
        private void OkTemplateClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button b)) return;
            SetEditing(b, false);
            var lb = AuxControls.UiHelper.FindVisualParent<ListBox>(b);
            var cb = AuxControls.UiHelper.FindVisualParent<ControlBase>(lb);
            if (!(cb is EditableArrayControlBase mcb)) return;
            mcb.IsChanged = true;
        }

        /// <summary>
        /// Checking a radio button inside an editable array's list makes that array recompute its
        /// index through SetIndex.
        /// </summary>
        private void FreqChecked(object sender, RoutedEventArgs e)
        {
            var b = sender as RadioButton;
            var lb = AuxControls.UiHelper.FindVisualParent<ListBox>(b);
            if (lb is null) return;
            var cb = AuxControls.UiHelper.FindVisualParent<ControlBase>(lb);
            if (!(cb is EditableArrayControlBase mcb)) return;

            mcb.SetIndex();
        }

        /// <summary>
        /// Copies the SSID of the chosen access point into the nearest ControlBase's value.
        /// </summary>
        private void WifiComboBox_Selected(object sender, SelectionChangedEventArgs e)
        {
            var b = sender as ComboBox;
            if (b is null) return;
            var cb = AuxControls.UiHelper.FindVisualParent<ControlBase>(b);
            if (cb is null) return;
            if (e.AddedItems.Count > 0)
            {
                var wn = e.AddedItems[0] as WifiAccessPoint;
                
                cb.Value = wn.Ssid;
            }
        }

        private void ComboBox_TextInput(object sender, TextCompositionEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine(e.Text);
        }

        /// <summary>
        /// Loads the beam list, asks the model for the current position and computes each beam's
        /// distance from the latitude and longitude in degrees. The beams, nearest first, are then
        /// bound to the first descendant ItemsControl named "beamGr". OrderBy is deferred, so
        /// sorting happens when the grid enumerates it.
        /// </summary>
        private async void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("beam group loaded");
            var beams = ConvertUtils.JsonDeserializeFromFile(typeof(IEnumerable<FugroBeam>), _jStarBeams) as IEnumerable<FugroBeam>;
            var d = DataContext;
            if (d is IGnssViewModel model)
            {
                await model.GetPosition();
                // Without a position the grid is left unbound.
                if (model.GdPosition == null) return;
                foreach (var beam in beams)
                {
                    beam.GetDistance(model.GdPosition.Geo.BDeg, model.GdPosition.Geo.LDeg);
                }

                var sortedBeams = beams.OrderBy(b => b.Distance);
                if (sender is not FrameworkElement fe) return;
                foreach (var ch in AuxControls.UiHelper.GetChildren(fe, true))
                {
                    if (ch is ItemsControl dgr && dgr.Name == "beamGr")
                    {
                        dgr.ItemsSource = sortedBeams;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Applies the selected beam to the BeamControl found in the sender's DataContext.
        /// </summary>
        private void flexGr_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("beam loaded");
            if (sender is FrameworkElement b && b.DataContext is BeamControl cb && e.AddedItems != null && e.AddedItems.Count > 0 && e.AddedItems[0] is FugroBeam fb)
            {
                cb.ApplyBeam(fb);
            }
        }

        private void beamGr_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.PropertyName == "Distance")
            {
                e.Column.Header = "Distance,km";
            }
        }

        /// <summary>
        /// Copies the key and then each value on its own line, separated by CRLF, so key "A" with
        /// values "x" and "y" becomes "A:\r\nx\r\ny".
        /// </summary>
        private void ItemsControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement elem &&
                elem.DataContext is KeyValuePair<string, IEnumerable<string>> keyValuePair)
            {
                var cbd = keyValuePair.Key + ":\r\n" + string.Join("\r\n", keyValuePair.Value);
                Clipboard.SetDataObject(cbd);
            }
           
        }
    }
}
