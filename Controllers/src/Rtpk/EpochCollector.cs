using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using Controllers.Receiver;
using NetInterfaces;

namespace Controllers.Rtpk
{
    /// <summary>
    /// The file a receiver log port records for RTPK: CurrentName is that file, Port the log
    /// port, IsRecording whether the port records it now, Epochs how many epochs it holds.
    /// IsContinue is set when a known file is not being recorded, so a start resumes it.
    /// </summary>
    public class EpochCollector : INotifyPropertyChanged
    {
        private bool _isRecording;
        private bool _isContinue;
        private string _currentName;
        private string _error;
        private int _epochs;

        public event PropertyChangedEventHandler PropertyChanged;

        public char Port { get; private set; }

        public bool IsRecording
        {
            get { return _isRecording; }
            private set
            {
                _isRecording = value;
                RaisePropertyChanged(nameof(IsRecording));
            }
        }

        public bool IsContinue
        {
            get { return _isContinue; }
            set
            {
                _isContinue = value;
                RaisePropertyChanged(nameof(IsContinue));
            }
        }

        /// <summary>
        /// Name for a new file: "rtpk_" and the UTC time, e.g. "rtpk_241213_213501.jps".
        /// </summary>
        public string NewName
        {
            get { return string.Format(CultureInfo.InvariantCulture, "rtpk_{0:yyMMdd_HHmmss}.jps", DateTime.UtcNow); }
        }

        public string CurrentName
        {
            get { return _currentName; }
            private set
            {
                _currentName = value;
                RaisePropertyChanged(nameof(CurrentName));
            }
        }

        public string Error
        {
            get { return _error; }
            set
            {
                _error = value;
                RaisePropertyChanged(nameof(Error));
            }
        }

        public int Epochs
        {
            get { return _epochs; }
            private set
            {
                _epochs = value;
                RaisePropertyChanged(nameof(Epochs));
            }
        }

        /// <summary>
        /// Reads which file each log port records; IsRecording tells whether Port still records
        /// CurrentName.
        /// </summary>
        public async Task UpdateAsync(IGnssViewModel model)
        {
            var recording = await model.GetRecordingAsync();
            if (recording == null)
            {
                return;
            }
            string file;
            IsRecording = !string.IsNullOrEmpty(CurrentName) && recording.TryGetValue(Port, out file) && file == CurrentName;
        }

        /// <summary>
        /// Takes file (the one RTPK processes) as the current file and finds the port recording
        /// it; a file no port records is marked to continue.
        /// </summary>
        public async Task InitCurFileAsync(IGnssViewModel model, string file)
        {
            CurrentName = file;
            var recording = await model.GetRecordingAsync();
            if (recording != null)
            {
                foreach (var pair in recording)
                {
                    if (pair.Value == file)
                    {
                        Port = pair.Key;
                        IsRecording = true;
                        IsContinue = false;
                        return;
                    }
                }
            }
            IsRecording = false;
            IsContinue = true;
        }

        /// <summary>
        /// Creates the file name on the port; it becomes the current file.
        /// </summary>
        public async Task<OperationResult> CreateFileAsync(IGnssViewModel model, string name, char port)
        {
            var result = Result(model, await model.CreateFile(name, port));
            if (result == OperationResult.Completed)
            {
                CurrentName = name;
                Port = port;
            }
            return result;
        }

        /// <summary>
        /// Points the port at the current file again, so recording appends to it.
        /// </summary>
        public async Task<OperationResult> ContinueCollectingAsync(IGnssViewModel model, char port)
        {
            var result = Result(model, await model.SetCurFile(CurrentName, port));
            if (result == OperationResult.Completed)
            {
                Port = port;
            }
            return result;
        }

        /// <summary>
        /// Starts recording on the port with the interval (s).
        /// </summary>
        public async Task<OperationResult> StartFileAsync(IGnssViewModel model, char port, double interval)
        {
            var result = Result(model, await model.StartFile(port, interval));
            if (result == OperationResult.Completed)
            {
                Port = port;
                IsRecording = true;
                IsContinue = false;
            }
            return result;
        }

        public async Task<OperationResult> StopFileAsync(IGnssViewModel model)
        {
            var result = Result(model, await model.StoptFile(Port));
            if (result == OperationResult.Completed)
            {
                IsRecording = false;
            }
            return result;
        }

        /// <summary>
        /// Epochs recorded on Port, while it records.
        /// </summary>
        public async Task UpdateEpochsAsync(IGnssViewModel model)
        {
            if (IsRecording)
            {
                Epochs = await model.GetCurEpochAsync(Port);
            }
        }

        /// <summary>
        /// The receiver's reply as a result; a refusal keeps its text in Error.
        /// </summary>
        private OperationResult Result(IGnssViewModel model, string reply)
        {
            var result = model.GetActionResult(reply);
            if (result != OperationResult.Completed)
            {
                Error = reply;
            }
            return result;
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
