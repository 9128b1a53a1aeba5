using System;
using System.IO;
using System.Windows;
using Controllers.Receiver;
using SpectraControls;

namespace ReceiverControls
{
    /// <summary>
    /// Content of the Spectrum tile. The collection toolbar and the plots share one view model,
    /// as ModemSpectraControl does for radio spectra; its captures are kept in the receiver's
    /// folder under SpectrumFolder and browsed with the navigation bar.
    /// </summary>
    public partial class SpecControl
    {
        private readonly DynSpectraViewModel _specModel = new DynSpectraViewModel();

        public SpecControl()
        {
            InitializeComponent();
            _specModel.SpecContol = plots;
            collectSpec.SpecModel = _specModel;
            collectSpec.NavigateUpdate += NavigateUpdate;
            filter.DataContext = _specModel;
        }

        public string SpectrumFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Constants.SpecPath); }
        }

        /// <summary>
        /// The receiver's folder is made once, when a connected receiver is first shown.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var model = DataContext as IGnssViewModel;
            if (model == null || !model.Connected || !string.IsNullOrEmpty(_specModel.SpectrumFolder))
                return;
            _specModel.CreateSpectrFolder(SpectrumFolder, model.CustomName, model.Id);
            if (model.SpecCollector == null || !model.SpecCollector.IsCollecting)
                navigation.Show(_specModel);
        }

        private void NavigateUpdate(object sender, EventArgs e)
        {
            navigation.Show(_specModel);
        }
    }
}
