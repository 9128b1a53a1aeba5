/*
 * Wraps a GNSS session over one transport and finds the receiver on it by probing, trying baud
 * rates from a fixed list until the device answers. OpenSession calls itself again after each
 * failed attempt, and each retry either uses up the one extra try or dequeues a rate, so the queue
 * bounds the recursion. Once a device is detected, GetInitInfo queries its identity, terminal and
 * model-specific buffer settings. Progress and errors go to UI observers as PortState updates
 * through the port monitor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Communication;
using Communication.Transport;
using Gnss;
using Gnss.Greis;
using LocalResources.Properties;
using NetInterfaces;
using Utilities;

namespace Controllers.Receiver
{
    public class GnssConnectionModel: IGnssConnectionModel
    {
        #region private fields
        /// <summary>
        /// Candidate rates in ascending order; the constructor reverses this list so probing starts
        /// at the fastest rate.
        /// </summary>
        private readonly List<int> _scanRates = new List<int>()
        {
            9600, 9600, 19200, 38400, 57600, 115200, 230400, 460800, 1500000, 3000000, 12000000
        };

        /// <summary>
        /// Rates still to probe; each TryNextBaudRate call removes one, and an empty queue ends the
        /// search.
        /// </summary>
        private readonly ConcurrentQueue<int> _usedRates = new ConcurrentQueue<int>();
        /// <summary>
        /// Allows one delayed retry on transports whose baud rate cannot change; a successful
        /// detection sets it back to true.
        /// </summary>
        private bool tryOneMore = true;
        private IDisposable _portUnsubscriber;
        private PortObservable _portMonitor = new PortObservable();
        private bool _disposed;
        private int _userBaudRate;
        #endregion

        #region public fields
        public string Id { get; private set; }

        public string Model { get; private set; }
        public string Sn { get; private set; }

        public Vendor Vendor { get; private set; } = Vendor.unknown;
        #endregion

        #region constructor
        public GnssConnectionModel(IChannelInfo info): this(TransportFactory.CreateTransport(info)) { }

        public GnssConnectionModel(TransportBase transport)
        {
            Session = new GnssSession(transport);
            // Reversing before building the queue matters: with a user rate of 115200 the queue
            // becomes 12000000, 3000000, 1500000, 460800, 230400, 57600, 38400, 19200, 9600, 9600,
            // then 115200.
            _scanRates.Reverse();
            _userBaudRate = transport.UserBaudRate;
            foreach (var rate in _scanRates.Where(b=>b!=transport.UserBaudRate))
                _usedRates.Enqueue(rate);

            // The user's own rate goes last, after every other candidate has been tried.
            _usedRates.Enqueue(transport.UserBaudRate);
        }
        #endregion

        public Task[] StartAsync()
        {
            return Session.StartAsync();
        }

        public async Task<bool> OpenSession()
        {
            var connResult = await Session.DetectDevice();
            if (connResult)
            {
                _portMonitor.Update(PortState.GetDetectingState(Resources.Connecting, Session.PortBaudRate));
                Id = Session.Id;
                Model = Session.Model;
                tryOneMore = true;
                // Detection alone does not count as success; the result also depends on the
                // identity query returning an ID.
                return await GetInitInfo();
            }
            // A session error stops the search at once, without trying the remaining rates.
            if (!string.IsNullOrEmpty(Session.Error))
            {
                if (Session.ComnSession.Transport.IsFtdi)
                {
                    // On FTDI transports a hint is added for two known error texts, and the
                    // separator space is added even when neither matches.
                    Session.Error += " ";
                    if (Session.Error.Contains("option disabled"))
                        Session.Error += string.Format(Resources.PleaseTry115200String, 115200);
                    else if (Session.Error.Contains("out of range"))
                        Session.Error += string.Format(Resources.BaudRateNotSupportedString);
                }

                // The detecting state is published before the error state, so observers see both
                // in order.
                _portMonitor.Update(PortState.GetDetectingState(Resources.Connecting,_userBaudRate));
                _portMonitor.Update(PortState.GetErrorState(Session.Error));
                return connResult;
            }
            if (!Session.ComnSession.Transport.IsBaudRateChangable)
            {
                // at first remote device may not conform protocol, so try one more time.
                if (tryOneMore)
                {
                    tryOneMore = false;
                    await Task.Delay(1000);
                    return await OpenSession();

                }
                _portMonitor.Update(PortState.GetErrorState(Resources.ReceiverNotFoundString));
                return false;
            }
            // When TryBaudRate rejects a rate but rates remain, the method still recurses; the
            // next call detects again and then dequeues the following rate.
            if (!TryNextBaudRate())
            {
                if (_usedRates.IsEmpty)
                {
                    _portMonitor.Update(PortState.GetErrorState(Resources.ReceiverNotFoundString));
                    return false;
                }
            }
            _portMonitor.Update(PortState.GetDetectingState(Resources.Connecting, Session.PortBaudRate));
            return await OpenSession();
        }

        public async Task<bool> GetInitInfo()
        {
            var replies = await Session.GetReplyAsync(GreisParamUtilities.MainInfoPacket);
            var info = RcUtils.GetStaticInfo(replies);
            // An empty ID means the main info reply could not be used, and the existing Id and
            // Model are left unchanged.
            if (string.IsNullOrEmpty(info.ID))
                return false;
            Id = info.ID;
            Session.Id = Id;
            Model = info.Model;
            Session.Model = Model;
            Vendor = info.Vendor;
            Sn = info.Serial;

            var answer = await Session.GetSingleReplyAsync(GreisParamUtilities.CurTermPacket);
            if (answer != null && answer.Ok)
            {
                Session.CurTerm = answer.Reply.Trim();
                // The logical port comes from the last character of the trimmed terminal reply;
                // this step is skipped if the reply is missing or not OK.
                Session.SetLogicalPort(Session.CurTerm.LastOrDefault());
            }

            // These models get the OMEGA-style block buffer size from the shared configuration.
            if (Model.StartsWith("OMEGA") || Model == "TRIUMPH3" || Model == "TRE_3L" || Model == "TRE_3S" ||
                Model == "TR_SL4" || Model == "TRIUMPH_3NR" || Model == "TRIUMPH_1MP" || Model == "PULSER_ONE")
            {
                Session.SetBufferSizeforOmegaBlt(Config.Instance.OmegaBltBlock);
            }
            return true;
        }

        internal bool TryNextBaudRate()
        {
            // Each call removes one rate, even when the session then rejects it.
            if (!_usedRates.TryDequeue(out var baud))
                return false;
            if(!Session.TryBaudRate(baud))
                return false;
            return true;
        }

        #region IObservable
        /// <summary>
        /// User interface listens it.
        /// </summary>
        public IDisposable Subscribe(IObserver<PortState> observer)
        {
            // Only the most recent subscription handle is kept; earlier handles are still returned
            // to their callers.
            _portUnsubscriber = _portMonitor.Subscribe(observer);
            return _portUnsubscriber;
        }
        #endregion

        internal void CloseSession()
        {
            Session.Close();
        }

        public IGnssSession Session { get; }
        public bool IsOpened => true;

        public string ChannelInfo => Session.ChannelInfo;

        public async Task CloseSessionAsync()=>await Session.CloseSessionAsync(true);

        public UUID Uuid => Session.Uuid;
        public bool ClosedByUser => Session.ClosedByUser;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The _disposed flag makes repeat calls do nothing; the session is disposed only on an
        /// explicit Dispose, not from the finalizer.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            
            if (disposing)
            {
                Session?.Dispose();
            }
            _disposed = true;

        }

        ~GnssConnectionModel()
        {
            Dispose(false);
        }
    }

}
