/*
 * Shows a beam list and marks which beams are current, wrapping an IControlContainer whose
 * controls supply the data. Init takes the container's second control as the beam list, whose
 * Value changes rebuild Beams. It shows the first control as the current-beam selector, whose
 * value sets each beam's Current flag once the selector's IsChanged turns false. The remaining
 * IControlContainer members forward to the wrapped container, so Init must run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ParametersBuilder
{
    /// <summary>
    /// Interaction logic for TerrastarBeamControl.xaml
    /// </summary>
    public partial class TerrastarBeamControl : ItemsControl, IControlContainer
    {
        /// <summary>
        /// Bound to the grid and merged in place by FillBeamList, so beams that stay in the list
        /// keep their Current flag.
        /// </summary>
        public ObservableCollection<TerBeam> Beams { get; set; } = new ObservableCollection<TerBeam>();

        public TerrastarBeamControl()
        {
            this.InitializeComponent();
        }

        public bool IsTabContainer { get; set; }

        public new System.Collections.IEnumerable Items { get { return _container.Items; } set { } }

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
        public void Init(IControlContainer container, string name)
        {
            _container = container;
            Label = name;
            Dictionary<string, ControlBase> controls = container.GetControls();
            // Order matters: the first control in the dictionary's enumeration is the current-beam
            // selector and the second is the beam list; fewer than two controls make the indexing
            // throw.
            var conts = controls.Values.ToList();
            conts[1].IsList = true;
            conts[1].PropertyChanged += BaemListChanged;
            curBeam_Container.Content = conts[0];
            conts[0].PropertyChanged += CurrentBeamChanged;
        }

        private void CurrentBeamChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "IsChanged")
                return;
            if (!(sender is ControlBase control) || control.IsChanged)
                return;
            UpdateCurrentBeam(control.Value);
        }

        /// <summary>
        /// A beam is current when its Name occurs as a substring of the selector value, so one
        /// value can mark several beams. Beams added later by FillBeamList are not matched until
        /// the selector's IsChanged turns false again.
        /// </summary>
        private void UpdateCurrentBeam(string val)
        {
            foreach (var b in Beams)
            {
                b.Current = val.Contains(b.Name);
            }
        }

        private void BaemListChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
                return;
            if (!(sender is ControlBase control))
                return;
            FillBeamList(control.Value);
        }

        /// <summary>
        /// Beams not yet present, by TerBeam equality, are appended and beams absent from the
        /// parsed list are removed; beams in both stay as they are.
        /// </summary>
        private void FillBeamList(string val)
        {
            var stat = TerBeam.ParseBeamList(val);
            List<TerBeam> stationsCash = Beams.ToList();
            foreach (var st in stat.Where(st => !stationsCash.Contains(st)))
            {
                Beams.Add(st);
            }
            foreach (var stationToRemove in stationsCash.Where(st => !stat.Contains(st)))
            {
                Beams.Remove(stationToRemove);
            }
        }

        private void beam_dg_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.PropertyName == "Current")
            {
                e.Column.Visibility = Visibility.Collapsed;
                return;
            }
        }
    }
}
