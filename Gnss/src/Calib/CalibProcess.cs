using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Gnss.Greis;
using LocalResources.Properties;

namespace Gnss.Calib
{
    /// <summary>
    /// One sensor calibration run on the receiver: InitCalibrate sends InitPack, StartCalibrate
    /// polls ProgressPack until the run completes, fails, is cancelled or times out, then
    /// SaveCalibrate or CancelCalibrate ends it. Every Task&lt;string&gt; returns "" on success,
    /// else the text to show.
    /// </summary>
    public abstract class CalibProcess : INotifyPropertyChanged
    {
        private CalibDeviceProgress _calibProgress;
        private bool _isStarted;
        private bool _needSave;
        private bool _isTimeout;
        private bool _isCanceled;
        private bool _stoppedOnError;

        public event PropertyChangedEventHandler PropertyChanged;

        public GnssReceiver Receiver { get; set; }

        /// <summary>
        /// The last progress read while polling; null before the first reading.
        /// </summary>
        public CalibDeviceProgress CalibProgress
        {
            get { return _calibProgress; }
            set
            {
                _calibProgress = value;
                RaisePropertyChanged();
            }
        }

        public bool IsStarted
        {
            get { return _isStarted; }
            set
            {
                _isStarted = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// A result waits to be saved; cleared by a new run, a save or a cancel.
        /// </summary>
        public bool NeedSave
        {
            get { return _needSave; }
            set
            {
                _needSave = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The last polling ran out of time before the run ended.
        /// </summary>
        public bool IsTimeout
        {
            get { return _isTimeout; }
            private set
            {
                _isTimeout = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// CancelCalibrate was called since Init, or the receiver reports the run as cancelled.
        /// </summary>
        public bool IsCanceled => _isCanceled || (CalibProgress != null && CalibProgress.IsCanceled);

        public virtual bool IsError => CalibProgress != null && CalibProgress.IsError;

        public virtual bool IsCompleted => CalibProgress != null && CalibProgress.IsCompleted;

        protected abstract IGreisCommand[] ProgressPack { get; }

        protected abstract IGreisCommand[] InitPack { get; }

        /// <summary>
        /// Null when the receiver keeps the result by itself (baseline).
        /// </summary>
        protected abstract IGreisCommand[] SavePack { get; }

        protected abstract IGreisCommand[] CancelPack { get; }

        /// <summary>
        /// Time between two progress readings of StartCalibrate.
        /// </summary>
        protected virtual TimeSpan UpdatePeriod => TimeSpan.FromSeconds(1);

        /// <summary>
        /// Time StartCalibrate waits for the run to end.
        /// </summary>
        protected virtual TimeSpan UpdateTimeout => TimeSpan.FromSeconds(150);

        protected abstract CalibDeviceProgress ParseProgress(IGreisReply[] reply);

        /// <summary>
        /// Forgets the previous run: its progress, timeout, cancel and unsaved result.
        /// </summary>
        public virtual void Init()
        {
            _isCanceled = false;
            _stoppedOnError = false;
            IsTimeout = false;
            NeedSave = false;
            CalibProgress = null;
            RaisePropertyChanged("IsCanceled");
        }

        /// <summary>
        /// Called once polling has ended, whatever the reason.
        /// </summary>
        public virtual void Complete()
        {
            IsStarted = false;
        }

        /// <summary>
        /// Takes the process out of the sequence it belongs to; nothing to do for a single run.
        /// </summary>
        public virtual void Deactivate()
        {
        }

        public virtual async Task<string> InitCalibrate()
        {
            Init();
            return ProcessReply(await Receiver.SendParamPackAsync(InitPack));
        }

        /// <summary>
        /// Polls the progress until the run ends; a cancelled run returns "" too (see IsCanceled).
        /// </summary>
        public virtual async Task<string> StartCalibrate()
        {
            await UpdateParams(UpdatePeriod, UpdateTimeout);
            if (IsTimeout) return Resources.OperationTimeoutString;
            return _stoppedOnError ? Resources.CalibrationErrorString : string.Empty;
        }

        public virtual async Task<string> SaveCalibrate()
        {
            if (SavePack == null) return string.Empty;
            var result = ProcessReply(await Receiver.SendParamPackAsync(SavePack));
            if (string.IsNullOrEmpty(result)) NeedSave = false;
            return result;
        }

        /// <summary>
        /// Marks the run cancelled first, so polling stops at its next reading whatever the
        /// receiver answers.
        /// </summary>
        public virtual async Task<string> CancelCalibrate()
        {
            _isCanceled = true;
            RaisePropertyChanged("IsCanceled");
            var result = ProcessReply(await Receiver.SendParamPackAsync(CancelPack));
            NeedSave = false;
            return result;
        }

        /// <summary>
        /// One reading of ProgressPack; null when the receiver gave none.
        /// </summary>
        public virtual async Task<CalibDeviceProgress> GetProgress()
        {
            return ParseProgress(await Receiver.SendParamPackAsync(ProgressPack));
        }

        /// <summary>
        /// IsStarted, then reads the progress every periodSec seconds until the run completes,
        /// fails or is cancelled, or timeoutSec seconds have passed (IsTimeout); then calls
        /// Complete.
        /// </summary>
        protected Task StartUpdateParams(int periodSec, int timeoutSec)
        {
            return UpdateParams(TimeSpan.FromSeconds(periodSec), TimeSpan.FromSeconds(timeoutSec));
        }

        private async Task UpdateParams(TimeSpan period, TimeSpan timeout)
        {
            IsStarted = true;
            IsTimeout = false;
            _stoppedOnError = false;
            var end = DateTime.UtcNow + timeout;
            while (true)
            {
                CalibProgress = await GetProgress();
                // Judged here, before Complete moves on (the accelerometer's IsError reads the
                // current face, which Complete changes).
                if (IsCompleted || IsCanceled) break;
                if (IsError)
                {
                    _stoppedOnError = true;
                    break;
                }
                if (DateTime.UtcNow >= end)
                {
                    IsTimeout = true;
                    break;
                }
                await Task.Delay(period);
            }
            Complete();
        }

        /// <summary>
        /// "" when every command was accepted; else the first refusal as the receiver wrote it, or
        /// the calibration error when nothing came back.
        /// </summary>
        protected string ProcessReply(IGreisReply[] replies)
        {
            if (replies == null || replies.Length == 0) return Resources.CalibrationErrorString;
            if (replies.All(r => r != null && r.Ok)) return string.Empty;
            var text = replies.First(r => r == null || !r.Ok)?.Raw?.Trim();
            return string.IsNullOrEmpty(text) ? Resources.CalibrationErrorString : text;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
