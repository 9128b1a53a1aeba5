using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GnssSpectraData;
using Utilities;

namespace GnssSpectraControls
{
    /// <summary>
    /// The statistics page: one row per band of stat.json (written by
    /// SpectraViewModel.SaveStatisticToFile).
    /// </summary>
    public partial class SummaryControl : UserControl
    {
        public SummaryControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A missing file leaves the table empty. Band numbers of the old format are shown by
        /// name.
        /// </summary>
        public void LoadData(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                fxGrid.ItemsSource = null;
                return;
            }

            var stats = ConvertUtils.JsonDeserializeFromFile(typeof(BandStatistic[]), path) as BandStatistic[];
            fxGrid.ItemsSource = stats?.Select(s => new BandStatistic
            {
                Band = SpectraTabControl.BandToLocalString(s.Band),
                Statistic = s.Statistic,
                Summary = s.Summary
            }).ToList();
        }

        public void ShowCalibTip()
        {
            calibTip.Visibility = Visibility.Visible;
        }

        public void HideCalibButtons()
        {
            calibPanel.Visibility = Visibility.Collapsed;
        }
    }
}
