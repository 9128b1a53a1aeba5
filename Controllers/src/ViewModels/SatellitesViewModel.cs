using System.Collections.Generic;
using System.ComponentModel;
using DorvoTor;
using DorvoTor.Enums;
using Gnss;

namespace Controllers.ViewModels
{
    /// <summary>
    /// The satellites of the receiver's last epoch for the satellite table. While IsActive it
    /// follows the receiver's epoch stream; IsAn and IsSc tell whether the epochs carry the
    /// antenna (AN) and cycle-slip (SC) messages, which have their own columns.
    /// </summary>
    public class SatellitesViewModel : INotifyPropertyChanged
    {
        private readonly IRcModel _model;
        private EpochStreamer _stream;
        private bool _isActive;
        private bool _isAn;
        private bool _isSc;
        private SatInfo[] _satellites = new SatInfo[0];
        private Dictionary<SatSystem, Dictionary<int, SignalFreq>> _slotSignals;

        public SatellitesViewModel(IRcModel model)
        {
            _model = model;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_stream != null)
                {
                    _stream.PropertyChanged -= EpochChanged;
                    _stream = null;
                }
                _isActive = value;
                if (_isActive)
                {
                    _stream = _model.EpochStream;
                    if (_stream != null)
                    {
                        _stream.PropertyChanged += EpochChanged;
                    }
                }
            }
        }

        public bool IsAn
        {
            get { return _isAn; }
            private set
            {
                if (_isAn == value) return;
                _isAn = value;
                RaisePropertyChanged(nameof(IsAn));
            }
        }

        public bool IsSc
        {
            get { return _isSc; }
            private set
            {
                if (_isSc == value) return;
                _isSc = value;
                RaisePropertyChanged(nameof(IsSc));
            }
        }

        /// <summary>
        /// A new array for each epoch.
        /// </summary>
        public SatInfo[] Satellites
        {
            get { return _satellites; }
            private set
            {
                _satellites = value;
                RaisePropertyChanged(nameof(Satellites));
            }
        }

        public Dictionary<SatSystem, Dictionary<int, SignalFreq>> SlotSignals
        {
            get { return _slotSignals; }
            set
            {
                _slotSignals = value;
                RaisePropertyChanged(nameof(SlotSignals));
            }
        }

        /// <summary>
        /// Empties the table; all also forgets the slot signals.
        /// </summary>
        public void ClearData(bool all)
        {
            Satellites = new SatInfo[0];
            IsAn = false;
            IsSc = false;
            if (all)
            {
                SlotSignals = null;
            }
        }

        private void EpochChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(EpochStreamer.LastEpoch))
                return;
            var epoch = (sender as EpochStreamer)?.LastEpoch;
            if (epoch == null)
                return;
            IsAn = epoch.An != null;
            IsSc = epoch.Sc != null;
            Satellites = epoch.Satellites?.Satellites.ToArray() ?? new SatInfo[0];
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
