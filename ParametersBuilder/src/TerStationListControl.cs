/*
 * Shows a list of stations and keeps each station's two stream flags in sync with two selector
 * controls taken from a wrapped container. Init wires the container's first three controls. A
 * Value change on the station-list control rebuilds Stations. When a selector's IsChanged turns
 * false, its value is pushed into the flags. Toggling a flag, or running the select-all or
 * deselect-all toolbar command, writes the selection back into the matching selector as "all",
 * "none" or Ids joined with "+". The _streamUpdating flag stops these two directions from feeding
 * each other, and the remaining IControlContainer members forward to the wrapped container, so
 * Init must run before they are used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utilities;

namespace ParametersBuilder
{
    /// <summary>
    /// Interaction logic for TerrStationContainer.xaml
    /// </summary>
    public partial class TerStationListControl : ItemsControl, IControlContainer
    {
        /// <summary>
        /// Bound list of stations; FillStationList adds and removes items by the equality
        /// TerStation defines, so station objects present before and after a refresh keep their
        /// flags.
        /// </summary>
        public ObservableCollection<TerStation> Stations { get; set; } = new ObservableCollection<TerStation>();

        public TerStationListControl()
        {
            InitializeComponent();
            // Every C1ToolbarCommand in the control's resources is bound to Execute under its
            // resource key, so the key names the action; CanExecute is always true.
            foreach (var res in Resources.Keys)
            {
                if (!(Resources[res] is C1.WPF.Toolbar.C1ToolbarCommand command))
                    continue;
                string keyStr = res.ToString();
                CommandBindings.Add(new CommandBinding(command,
                    (s, e) => Execute(keyStr, e.Parameter), (s, e) => e.CanExecute = true));
            }

        }


        /// <summary>
        /// Dispatches a toolbar command by key; the parameter picks the stream, "str1" meaning
        /// stream 1 and any other text stream 2. Unknown keys do nothing, and any exception is
        /// logged rather than rethrown.
        /// </summary>
        private void Execute(string key, object parameter)
        {
            try
            {

                switch (key)
                {
                    case "cmdSelectAll":
                        SelectAll(parameter.ToString());
                        break;
                    case "cmdDeselectAll":
                        DeselectAll(parameter.ToString());
                        break;
                    default:
                        return;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
                Logger.TraceError(ex);
            }
        }

        /// <summary>
        /// Clears the chosen stream flag on every station with a non-empty Id, then rewrites the
        /// selector from the flags.
        /// </summary>
        private void DeselectAll(string stream)
        {
            var stream1 = stream == "str1";
            UpdateStream(string.Empty, stream1);
            UpdateStreamValues(stream1);
        }

        /// <summary>
        /// Sets the chosen stream flag on every station, then rewrites the selector, which
        /// therefore becomes "all".
        /// </summary>
        private void SelectAll(string stream)
        {
            var stream1 = stream == "str1";
            UpdateStream("all", stream1);
            UpdateStreamValues(stream1);
        }

        /// <summary>
        /// Init placed the stream 1 selector in sel1_Container and the stream 2 selector in
        /// sel2_Container.
        /// </summary>
        private void UpdateStreamValues(bool stream1)
        {
            if (stream1)
                UpdateStreamValue(sel1_Container.Content as ControlBase, true);
            else
                UpdateStreamValue(sel2_Container.Content as ControlBase, false);
        }

        public bool IsTabContainer { get; set; }

        /// <summary>
        /// Hides the ItemsControl collection and returns the wrapped container's items; the setter
        /// ignores assignments.
        /// </summary>
        public new IEnumerable Items { get { return _container.Items; } set { } }

        public string Label { get; set; }
        bool IControlContainer.IsLoaded { get; set; }

        public bool IsCollapsed { get => this.Visibility == Visibility.Collapsed; }

        Style IControlContainer.Style { get => this.Style; }

        public Dictionary<string, ControlBase> GetConfigurationControls()
        {
            return _container.GetConfigurationControls();
        }

        public Dictionary<string, ControlBase> GetControls()
        {
            return _container.GetControls();
        }

        public Dictionary<string, ControlBase> GetEditedControls()
        {
            return _container.GetEditedControls();
        }

        public Dictionary<string, ControlBase> GetReadOnlyControls()
        {
            return _container.GetReadOnlyControls();
        }

        /// <summary>
        /// Dependent controls are computed from the wrapped container's items rather than requested
        /// from the container.
        /// </summary>
        public Dictionary<string, ControlBase> GetDependentControls()
        {
            return ControlContainer.GetDependentControls(Items);
        }

        public object Content
        {
            get { return _container.Content; }
            set { _container.Content = value; }
        }

        private IControlContainer _container = null;

        /// <summary>
        /// Relies on the container's controls in the dictionary's enumeration order: first the
        /// station list, second the stream 1 selector, third the stream 2 selector. Fewer than
        /// three controls make the indexing throw.
        /// </summary>
        public void Init(IControlContainer container, string name)
        {
            _container = container;
            Label = name;
            Dictionary<string, ControlBase> controls = container.GetControls();
            var conts = controls.Values.ToList();
            conts[0].PropertyChanged += StationListChanged;
            conts[0].IsList = true;
            sel1_Container.Content = conts[1];
            conts[1].PropertyChanged += SelectChanged;
            sel2_Container.Content = conts[2];
            conts[2].PropertyChanged += SelectChanged;
        }

        /// <summary>
        /// Only changes to the list control's Value rebuild the stations; other property
        /// notifications are ignored.
        /// </summary>
        private void StationListChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
                return;
            if (!(sender is ControlBase control))
                return;
            FillStationList(control.Value);
        }

        /// <summary>
        /// Merges the parsed list into Stations: new stations are appended, missing ones are
        /// removed and unsubscribed, and stations present in both keep their current flags.
        /// </summary>
        private void FillStationList(string val)
        {
            ControlBase stream1 = sel1_Container.Content as ControlBase;
            ControlBase stream2 = sel2_Container.Content as ControlBase;
            var stat = TerStation.ParseStationList(val);
            List<TerStation> stationsCash = Stations.ToList();
            foreach (var st in stat.Where(st => !stationsCash.Contains(st)))
            {
                Stations.Add(st);
                // A new station copies its flag from a selector only when that selector holds a
                // value and is not being edited. A value of "all" selects it; otherwise the Id is
                // matched as a substring, so "101+205" selects station "205".
                if (stream1 != null && stream1.Value != null && !stream1.IsChanged)
                    st.Stream1 = stream1.Value == "all" || stream1.Value.Contains(st.Id);
                if (stream2 != null && stream2.Value != null && !stream2.IsChanged)
                    st.Stream2 = stream2.Value == "all" || stream2.Value.Contains(st.Id);
                // The handler is attached after the flags are set, so initializing a new station
                // does not write back into the selectors.
                st.PropertyChanged += StreamChanged;
            }
            foreach (var stationToRemove in stationsCash.Where(st => !stat.Contains(st)))
            {
                Stations.Remove(stationToRemove);
                stationToRemove.PropertyChanged -= StreamChanged;
            }
        }

        /// <summary>
        /// When a station's flag is toggled, the matching selector is rewritten from all stations'
        /// flags; other station properties are ignored.
        /// </summary>
        private void StreamChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Stream1" || e.PropertyName == "Stream2")
            {
                UpdateStreamValues(e.PropertyName == "Stream1");
            }
        }

        /// <summary>
        /// Acts only when the selector's IsChanged turns false, pushing its value into the station
        /// flags; the stream is chosen by whether the control Name contains "/1".
        /// </summary>
        private void SelectChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsChanged")
                return;
            if (!(sender is ControlBase control) || control.IsChanged)
                return;
            UpdateStream(control.Value, control.Name.Contains("/1"));
        }

        /// <summary>
        /// True only while UpdateStream runs, so the StreamChanged notification raised by each flag
        /// assignment skips rewriting the selector.
        /// </summary>
        private bool _streamUpdating = false; //to avoid infinite mutual update of stream values

        /// <summary>
        /// Sets the chosen flag of every station from a selector value: "all" selects every
        /// station, and any other value selects the stations whose Id appears in it as a substring.
        /// </summary>
        private void UpdateStream(string val, bool stream1)
        {
            _streamUpdating = true;
            foreach (var s in Stations)
            {
                var selected = val == "all" || val.Contains(s.Id);
                if (stream1)
                {
                    s.Stream1 = selected;
                }
                else
                {
                    s.Stream2 = selected;
                }
            }
            _streamUpdating = false;
        }

        /// <summary>
        /// Builds the selector value from the flags. It is "all" when every station is set,
        /// including when there are no stations, and "none" when no station is. Otherwise it is the
        /// selected Ids joined by "+": for stations A, B and C with A and C set, the value is
        /// "A+C".
        /// </summary>
        private void UpdateStreamValue(ControlBase control, bool stream1)
        {
            if (_streamUpdating)
                return;
            if (Stations.All(x => stream1 ? x.Stream1 : x.Stream2))
                control.Value = "all";
            else if (Stations.All(x => stream1 ? !x.Stream1 : !x.Stream2))
                control.Value = "none";
            else
            {
                var selStations = Stations.Where(x => stream1 ? x.Stream1 : x.Stream2).Select(x => x.Id).ToArray();
                control.Value = string.Join("+", selStations);
            }
        }

    }
}
