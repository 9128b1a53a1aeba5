/*
 * Progress model for a download, meant for data binding: each setter raises PropertyChanged with
 * the property's name. UpdateProgress converts received and total byte counts with
 * ConvertUtils.ConvertBytes, then sets Progress and ProgressInfo, so one call raises two
 * notifications.
 */
using System.ComponentModel;
using Utilities;

namespace NetInterfaces
{
    public class DownloadingProgressState : IProgressState, INotifyPropertyChanged
    {
        private int _progress;
        private string _progressInfo = string.Empty;
        private string _actionError = string.Empty;
        private ConvertUtils.BytesConv _tot;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // The null-conditional call makes raising with no subscribers a no-op.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public int Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                RaisePropertyChanged("Progress");
            }
        }

        public string ProgressInfo
        {
            get { return _progressInfo; }
            set
            {
                _progressInfo = value;
                RaisePropertyChanged("ProgressInfo");
            }
        }

        public string ActionError
        {
            get { return _actionError; }
            set
            {
                _actionError = value;
                RaisePropertyChanged("ActionError");
            }
        }

        /// <summary>
        /// An auto-property, so setting it raises no PropertyChanged, unlike the other properties
        /// here.
        /// </summary>
        public bool IsDownloadingCanceled { get; set; }

        public void UpdateProgress(long bytesReceived, long totalBytesToReceive, int progressPercentage)
        {
            var bytes = ConvertUtils.ConvertBytes(bytesReceived);
            // The total is converted on every call, so a reused instance shows the current
            // download's size.
            _tot = ConvertUtils.ConvertBytes(totalBytesToReceive);

            Progress = progressPercentage;
            // Digits are shown with two decimals, e.g. a Digit of 1.5 prints as "1.50"; the
            // percentage is printed bare, with no percent sign.
            ProgressInfo = $"{progressPercentage} ({bytes.Digit:0.00} {bytes.Unit} / {_tot.Digit:0.00} {_tot.Unit})";
        }
    }
}
