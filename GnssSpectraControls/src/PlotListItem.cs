using System.ComponentModel;
using GnssSpectraData;

namespace GnssSpectraControls
{
    /// <summary>
    /// One tab of a spectra view: a band (its data file and, once loaded, its data) or the
    /// statistics page titled Summary. Control is the view currently showing it.
    /// </summary>
    public class PlotListItem : INotifyPropertyChanged
    {
        public const string Summary = "Summary";

        private string _title;
        private string _dataPath;
        private string _dataFolder;
        private bool _isNew;
        private bool _isNotEmpty;
        private bool _notAvailable;
        private bool _isAjm;
        private SpectrumData _spectrumData;
        private object _control;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get { return _title; }
            set { _title = value; RaisePropertyChanged(nameof(Title)); }
        }

        public string DataPath
        {
            get { return _dataPath; }
            set { _dataPath = value; RaisePropertyChanged(nameof(DataPath)); }
        }

        public string DataFolder
        {
            get { return _dataFolder; }
            set { _dataFolder = value; RaisePropertyChanged(nameof(DataFolder)); }
        }

        public bool IsNew
        {
            get { return _isNew; }
            set { _isNew = value; RaisePropertyChanged(nameof(IsNew)); }
        }

        public bool IsNotEmpty
        {
            get { return _isNotEmpty; }
            set { _isNotEmpty = value; RaisePropertyChanged(nameof(IsNotEmpty)); }
        }

        public bool NotAvailable
        {
            get { return _notAvailable; }
            set { _notAvailable = value; RaisePropertyChanged(nameof(NotAvailable)); }
        }

        public bool IsAjm
        {
            get { return _isAjm; }
            set { _isAjm = value; RaisePropertyChanged(nameof(IsAjm)); }
        }

        public SpectrumData SpectrumData
        {
            get { return _spectrumData; }
            set { _spectrumData = value; RaisePropertyChanged(nameof(SpectrumData)); }
        }

        public object Control
        {
            get { return _control; }
            set { _control = value; RaisePropertyChanged(nameof(Control)); }
        }

        /// <summary>
        /// The tab header shows the title.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
