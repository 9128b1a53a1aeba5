using System;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using DorvoTor.Interfaces;
using Gnss;
using Gnss.Greis;
using SpectraInterfaces;
using Utilities;

namespace Controllers
{
    /// <summary>
    /// A spectrum collection from a receiver. Em orders the spectrum messages on a session (see
    /// OrderSpecMessages); Transformation turns them into ISpectrumValue batches, which pass
    /// LastMessage on their way to the block given to LinkActionBlock. Collect waits until the
    /// sweep's last message came, the collection was cancelled, the spectrum is not available, or
    /// no batch came for DataTimeout; CheckValues then tells whether all data arrived.
    /// </summary>
    public abstract class SpectrumBase : MessageStreamerBase, ISpectrum
    {
        /// <summary>
        /// Collect gives up when no batch came for this long.
        /// </summary>
        private static readonly TimeSpan DataTimeout = TimeSpan.FromSeconds(30);

        private const int WaitPeriod = 100;

        private bool _isCollecting;
        private bool _isCanceled;
        private bool _initialized;
        private string _error;
        private volatile bool _lastMessage;
        private DateTime _lastData;
        private ActionBlock<ISpectrumValue[]> _forward;
        private IDisposable _transformLink;

        protected SpectrumBase(IRcModel rcModel)
        {
            RcModel = rcModel;
            Receiver = rcModel as GnssReceiver;
        }

        protected IRcModel RcModel { get; }

        /// <summary>
        /// The receiver as GnssReceiver, which runs the sweep; null for another IRcModel.
        /// </summary>
        protected GnssReceiver Receiver { get; }

        public abstract GreisCommand[] Messages { get; }

        /// <summary>
        /// Title saved with the spectrum (ISpectrumInfo title).
        /// </summary>
        public string Title { get; set; } = "GNSS Spectrum";

        /// <summary>
        /// Made again by InitTransformBlock each time the messages are linked to a session.
        /// </summary>
        protected TransformBlock<IGnssMessage, ISpectrumValue[]> Transformation { get; set; }

        public ISpectrumParams SpectrumParams { get; set; }

        /// <summary>
        /// Number of the last value received; zero when none came.
        /// </summary>
        public int LastValue { get; protected set; }

        public bool Initialized
        {
            get { return _initialized; }
            set
            {
                _initialized = value;
                RaisePropertyChanged(nameof(Initialized));
            }
        }

        public bool IsCanceled
        {
            get { return _isCanceled; }
            private set
            {
                _isCanceled = value;
                RaisePropertyChanged(nameof(IsCanceled));
            }
        }

        /// <summary>
        /// Set when the receiver reports that it has no spectrum; ends Collect.
        /// </summary>
        public bool NotAvailable { get; set; }

        public bool IsCollecting
        {
            get { return _isCollecting; }
            protected set
            {
                _isCollecting = value;
                RaisePropertyChanged(nameof(IsCollecting));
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

        protected abstract void InitTransformBlock();

        protected abstract bool LastMessage(ISpectrumValue spectrumValue);

        /// <summary>
        /// Checks the state, reads the spectrum parameters, then sends the settings (defaults when
        /// spectrumInitParams is null); false with Error set at the first step that fails.
        /// </summary>
        public virtual async Task<bool> Init(SpectrumInitParams spectrumInitParams = null)
        {
            Error = string.Empty;
            IsCanceled = false;
            NotAvailable = false;
            Initialized = false;
            InitInternal();

            var error = await CheckState();
            if (string.IsNullOrEmpty(error))
            {
                error = await GetSpectrumParams();
            }
            if (string.IsNullOrEmpty(error))
            {
                error = await InitParams(spectrumInitParams ?? new SpectrumInitParams());
            }
            if (string.IsNullOrEmpty(error))
            {
                return true;
            }
            SetError(error);
            return false;
        }

        /// <summary>
        /// Clears what the last sweep left: LastValue and its last message.
        /// </summary>
        protected void InitInternal()
        {
            LastValue = 0;
            _lastMessage = false;
        }

        /// <summary>
        /// Empty when the receiver can collect.
        /// </summary>
        protected virtual Task<string> CheckState()
        {
            return Task.FromResult(string.Empty);
        }

        /// <summary>
        /// Empty unless an error was set while reading the parameters.
        /// </summary>
        protected virtual Task<string> GetSpectrumParams()
        {
            return Task.FromResult(Error ?? string.Empty);
        }

        public virtual Task<string> InitParams(SpectrumInitParams spectrumInitParams)
        {
            return Task.FromResult(string.Empty);
        }

        /// <summary>
        /// Links the messages to a session of the receiver and sends Em there; false when the
        /// receiver refused them.
        /// </summary>
        public Task<bool> OrderSpecMessages()
        {
            return RcModel.OrderMessages(this);
        }

        public virtual Task<string> StartSpec(int? band = null)
        {
            return Task.FromResult(string.Empty);
        }

        /// <summary>
        /// Starts the sweep of band and collects it.
        /// </summary>
        public virtual async Task<bool> CollectBands(int? band = null)
        {
            return string.IsNullOrEmpty(await StartSpec(band)) && await Collect();
        }

        /// <summary>
        /// Every batch of Transformation passes LastMessage, then goes on to actionBlock; null
        /// batches (messages that could not be read) are dropped.
        /// </summary>
        public void LinkActionBlock(ITargetBlock<ISpectrumValue[]> actionBlock)
        {
            _transformLink?.Dispose();
            _forward = new ActionBlock<ISpectrumValue[]>(async values =>
            {
                if (values == null)
                {
                    return;
                }
                _lastData = DateTime.UtcNow;
                foreach (var value in values)
                {
                    if (LastMessage(value))
                    {
                        _lastMessage = true;
                    }
                }
                await actionBlock.SendAsync(values);
            });
            _transformLink = Transformation?.LinkTo(_forward);
        }

        /// <summary>
        /// Unlinks Transformation, lets the batches on their way reach block, then completes
        /// block and waits for it.
        /// </summary>
        public async Task CompleteAction(ITargetBlock<ISpectrumValue[]> block)
        {
            _transformLink?.Dispose();
            _transformLink = null;
            try
            {
                if (_forward != null)
                {
                    _forward.Complete();
                    await _forward.Completion;
                }
                block.Complete();
                await block.Completion;
            }
            catch (Exception e)
            {
                Logger.TraceError(e);
            }
        }

        /// <summary>
        /// Waits for the end of the sweep (see the class summary); true when CheckValues finds all
        /// data. Without a linked block the batches are only checked.
        /// </summary>
        public async Task<bool> Collect()
        {
            if (_forward == null || _transformLink == null)
            {
                LinkActionBlock(DataflowBlock.NullTarget<ISpectrumValue[]>());
            }
            IsCollecting = true;
            _lastData = DateTime.UtcNow;
            try
            {
                while (IsCollecting && !IsCanceled && !NotAvailable && CheckLastValue()
                       && DateTime.UtcNow - _lastData < DataTimeout)
                {
                    await Task.Delay(WaitPeriod);
                }
                return CheckValues();
            }
            catch (Exception e)
            {
                Logger.TraceError(e);
                SetError(e.Message);
                return false;
            }
            finally
            {
                IsCollecting = false;
            }
        }

        /// <summary>
        /// True while the sweep's last message has not come.
        /// </summary>
        protected virtual bool CheckLastValue()
        {
            return !_lastMessage;
        }

        /// <summary>
        /// True when all data of the sweep came.
        /// </summary>
        protected virtual bool CheckValues()
        {
            return _lastMessage;
        }

        public virtual Task GetStatistic()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Ends the collection: Collect returns at its next check.
        /// </summary>
        public void Cancel()
        {
            IsCanceled = true;
        }

        /// <summary>
        /// Ends Collect and stops the sweep.
        /// </summary>
        public async Task<bool> Stop()
        {
            IsCollecting = false;
            return await StopSpectrum();
        }

        /// <summary>
        /// Disables the spectrum messages (Dm) and unlinks them from the session.
        /// </summary>
        protected virtual async Task<bool> StopSpectrum()
        {
            if (Session != null)
            {
                await RcModel.DisableMessages(this);
            }
            await Complete();
            return true;
        }

        protected virtual void SetError(string errorTxt)
        {
            Error = errorTxt;
        }
    }
}
