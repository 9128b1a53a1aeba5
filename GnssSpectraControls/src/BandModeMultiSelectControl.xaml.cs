/*
 * Code-behind for a drop-down that picks collection modes for each band. Each band row holds its
 * own mode items, and a row of three-state header items, one per mode, sets that mode across all
 * bands or summarizes it. Init fills the headers before the bands. A header click pushes its state
 * down to every supported band item, and a band-item click recomputes the header as checked,
 * unchecked or mixed. Each change ends with SetChecked on the bands, and the filter shows only
 * bands whose IsChecked is set. Opening the drop-down raises the bubbling BandsCustom event.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using C1.WPF;
using SpectraInterfaces;
using Utilities;

namespace GnssSpectraControls
{
    /// <summary>
    /// Interaction logic for BandModeMultiSelectControl.xaml
    /// </summary>
    public partial class BandModeMultiSelectControl
    {
        public static readonly RoutedEvent BandsCustomEvent =
            EventManager.RegisterRoutedEvent("BandsCustom", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BandModeMultiSelectControl));

        public event RoutedEventHandler BandsCustom
        {
            add { AddHandler(BandsCustomEvent, value); }
            remove { RemoveHandler(BandsCustomEvent, value); }
        }

        /// <summary>
        /// Header items, one per mode, matched to checkboxes whose Tag carries a CollectBandMode.
        /// </summary>
        public ObservableCollection<CollectBandThreeStateModeItem> SelectedModes { get; } = new ObservableCollection<CollectBandThreeStateModeItem>();

        public SmartCollection<BandToSelect> Bands { get; } = new SmartCollection<BandToSelect>();

        public BandModeMultiSelectControl()
        {
            InitializeComponent();
        }

        private void InitModes(bool isAjmSupported, bool isChanSupported, bool ajmMode)
        {
            SelectedModes.Clear();
            // Distinct: the enum's alias names (Signal, Panorama, ...) repeat its three values.
            foreach (CollectBandMode mode in Enum.GetValues(typeof(CollectBandMode)).Cast<CollectBandMode>().Distinct())
            {
                var sm = new CollectBandThreeStateModeItem {CollectMode = mode};
                // Signal is always offered and starts checked. Ajm is supported according to its
                // flag but enabled only in AJM mode. Channel is both supported and enabled by its
                // flag.
                if (mode == CollectBandMode.Signal)
                {
                    sm.IsChecked = true;
                    sm.IsSupported = true; sm.Enabled = true;
                }
                else if (mode == CollectBandMode.Ajm)
                {
                    sm.IsChecked = false;
                    sm.IsSupported = isAjmSupported; sm.Enabled = ajmMode;
                }
                else if (mode == CollectBandMode.Channel)
                {
                    sm.IsChecked = false;
                    sm.IsSupported = sm.Enabled = isChanSupported;
                }
                SelectedModes.Add(sm);
            }
        }

        public static bool IsFiltOnlyBand(string band)
        {
            // The match ignores case: "WB2" and "xLBy" both match, while "L1" does not.
            return band.ToLower().StartsWith("wb") || band.ToLower().Contains("lb");
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (!(sender is CheckBox cb))
                return;
            var cm = (CollectBandMode) cb.Tag;
            foreach (var b in Bands)
            {
                var item = b.AvailableModes.FirstOrDefault(m => m.CollectMode == cm);
                // An unsupported item is forced unchecked even when the header is checked.
                if (item != null)
                    item.IsChecked = cb.IsChecked.Value && item.IsSupported;
                b.SetChecked();
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is CheckBox chb))
                return;
            // A click that leaves the header indeterminate turns it unchecked, so clicking only
            // switches between checked and unchecked; the mixed state is set only by
            // CheckBox_Click_1.
            if (!chb.IsChecked.HasValue)
            {
                var s = SelectedModes.FirstOrDefault(m => m.CollectMode == (CollectBandMode)chb.Tag);
                if (s != null) s.IsChecked = false;
            }
        }

        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {
            if (!(sender is CheckBox chb))
                return;
            var cbmode = SelectedModes.FirstOrDefault(m => m.CollectMode == (CollectBandMode) chb.Tag);
            if (cbmode != null)
            {
                var modes = Bands.Select(a => a.AvailableModes.Where(a1 => a1.CollectMode == (CollectBandMode)chb.Tag));
                // A band without the clicked mode yields an empty sequence, which passes both All
                // tests. For example, the mode checked on two of three bands gives null, and no
                // band having the mode at all gives true.
                if (modes.All(a => a.All(a1 => a1.IsChecked)))
                    cbmode.IsChecked = true;
                else
                    cbmode.IsChecked = modes.All(a => a.All(a1 => !a1.IsChecked)) ? (bool?) false : null;
            }
            foreach (var b in Bands)
                b.SetChecked();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var b1 = sender as FrameworkElement;
            if (b1 == null)
                return;
            var bnd = b1.DataContext as BandToSelect;
            if (bnd == null)
                return;
            // The row's button clears every mode of the band bound to that row.
            foreach (var mod in bnd.AvailableModes)
                mod.IsChecked = false;
            bnd.SetChecked();
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            var item = e.Item as BandToSelect;
            // Items that are not a BandToSelect, and unchecked bands, are hidden.
            e.Accepted = item != null && item.IsChecked;
        }

        private void C1DropDown_IsDropDownOpenChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            // Only opening the drop-down raises BandsCustom; closing it does nothing.
            if (e.NewValue)
            {
                var newEventArgs = new RoutedEventArgs(BandsCustomEvent);
                RaiseEvent(newEventArgs);
            }
        }

        public void Init(BandToSelect[] bands, bool isAjmSupported, bool isChanSupported, bool ajmMode)
        {
            InitModes(isAjmSupported, isChanSupported, ajmMode);
            InitBands(bands);
        }

        private void InitBands(BandToSelect[] bands)
        {
            Bands.Clear();
            Bands.AddRange(bands);
        }

        public void UpdateAjm(bool ajmMode, bool[] ajmBands)
        {
            foreach (var m in SelectedModes)
                if (m.CollectMode == CollectBandMode.Ajm)
                    m.Enabled = ajmMode;
            foreach (var b in Bands)
            {
                var item = b.AvailableModes.FirstOrDefault(m => m.CollectMode == CollectBandMode.Ajm);
                // An Index past the end of ajmBands disables the item; for example, ajmBands of
                // length 2 disables a band with Index 3. Only Enabled changes, and IsChecked keeps
                // its value.
                if (item != null)
                    item.Enabled = ajmMode && ajmBands.Length > b.Index && ajmBands[b.Index];
                b.SetChecked();
            }
        }
    }

}
