using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Controllers.Receiver;
using Utilities;
using SatSystemCode = DorvoTor.Enums.SatSystem;

namespace ReceiverControls
{
    /// <summary>
    /// Sky plot tab of SatControl: the plot of the receiver's satellites (IGnssViewModel as
    /// DataContext) with a check box per satellite system.
    /// </summary>
    public partial class SkyPlotTabItem
    {
        /// <summary>
        /// Display names of the system filter that differ from a SatSystem code name (compared
        /// ignoring case). "NotTracking" has no code and matches nothing.
        /// </summary>
        private static readonly Dictionary<string, SatSystemCode[]> SysCodes =
            new Dictionary<string, SatSystemCode[]>(StringComparer.OrdinalIgnoreCase)
            {
                { "QzssGps", new[] { SatSystemCode.QZSS } },
                { "QzssBeid", new[] { SatSystemCode.QZSS } },
                { "Irnss", new[] { SatSystemCode.NavIC } },
                { "Unknown", new[] { SatSystemCode.UNKN_0, SatSystemCode.UNKN_255 } },
                { "NotTracking", new SatSystemCode[0] },
            };

        private Func<IEnumerable<SatSystemCode>> _checkedSystems;

        public SkyPlotTabItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the options as check boxes and plots only the satellites of the checked systems;
        /// each later check or uncheck filters again.
        /// </summary>
        public void SetSysFilter<T>(IEnumerable<TemplateOption<T>> options)
        {
            var list = options.Where(o => o != null).ToList();
            sysFilter.ItemsSource = list;
            _checkedSystems = () => list.Where(o => o.Checked).SelectMany(o => ToSatSystems(o.Value)).Distinct();
            skyPlot.SysFilter(_checkedSystems());
        }

        /// <summary>
        /// Plots only the satellites of these antennas; null shows every antenna.
        /// </summary>
        public void AntennFilter(IEnumerable<char> filter)
        {
            skyPlot.Filter(filter);
        }

        private void SysCheckBox_Changed(object sender, RoutedEventArgs e)
        {
            if (_checkedSystems == null)
                return;
            skyPlot.SysFilter(_checkedSystems());
        }

        /// <summary>
        /// The plot follows the receiver's epochs while its tab is shown, as the satellite table
        /// does while its own tab is shown.
        /// </summary>
        private void Plot_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is IGnssViewModel model)
                model.SatViewModel.IsActive = true;
        }

        private void Plot_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is IGnssViewModel model)
                model.SatViewModel.IsActive = false;
        }

        private static IEnumerable<SatSystemCode> ToSatSystems(object value)
        {
            var name = value?.ToString();
            if (string.IsNullOrEmpty(name))
                return new SatSystemCode[0];
            if (SysCodes.TryGetValue(name, out var codes))
                return codes;
            return Enum.TryParse(name, true, out SatSystemCode code) ? new[] { code } : new SatSystemCode[0];
        }
    }
}
