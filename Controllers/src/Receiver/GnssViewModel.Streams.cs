using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Controllers.Spoofing;
using Gnss;
using static Gnss.GreisParamUtilities;
using Gnss.Greis;
using Gnss.Messages;
using GnssSpectraData;
using LocalResources.Properties;
using NetInterfaces;
using SpectraInterfaces;
using Utilities;

namespace Controllers.Receiver
{
    /// <summary>
    /// Message streams (epochs, non-epoch messages, spoofing reports), spectra, and the port
    /// outputs and message sets.
    /// </summary>
    public partial class GnssViewModel
    {
        private const byte SpoofWrap = 6;
        private static readonly TimeSpan EpochTimeout = TimeSpan.FromSeconds(5);
        private static readonly IGreisCommand[] DmSpoof = { new GreisCommand(GreisCommandType.dm_port, "spoof_dm", string.Empty, "/wrap/" + SpoofWrap) };

        private readonly Dictionary<string, MsgSet> _defferMsgSets = new Dictionary<string, MsgSet>();
        private DateTime _lastEpoch = DateTime.MinValue;
        private SpectrumBase _specCollector;
        private SpectrumBase _radioSpecCollector;
        private ISpectrumParams _specParams;
        private SpoofParams _spoofParams = new SpoofParams();
        private bool _spoofAvailable;
        private List<PortOut> _ports = new List<PortOut>();

        #region epochs

        public EpochStreamer EpochStream => _receiver.EpochStream;

        public NonEpochStreamer NonEpochStream => _receiver.NonEpochStream;

        public ObservableCollection<TelnerenFile> TelnerenFiles => _receiver.TelnerenFiles;

        private void EpochChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(EpochStreamer.LastEpoch)) _lastEpoch = DateTime.Now;
        }

        /// <summary>
        /// True while epochs arrive; otherwise the model's epoch messages are ordered again and
        /// false is returned.
        /// </summary>
        public async Task<bool> CheckEpoch()
        {
            if (EpochStream.IsLinked && DateTime.Now - _lastEpoch < EpochTimeout) return true;
            await StartEpoch();
            return false;
        }

        /// <summary>
        /// (Re)orders the epoch stream: the model's epoch messages, or em (stopped with dm, by
        /// default the epoch channel's dm).
        /// </summary>
        public async Task StartEpoch(IGreisCommand[] em = null, IGreisCommand[] dm = null)
        {
            if (EpochStream.IsLinked) await EpochStreamComplete();
            _lastEpoch = DateTime.Now;
            if (em == null)
            {
                await _receiver.OrderEpochMessages();
                return;
            }
            EpochStream.Em = em;
            EpochStream.Dm = dm ?? GreisParamUtilities.DmEpoch;
            await _receiver.OrderMessages(EpochStream);
        }

        /// <summary>
        /// Stops the epoch messages and completes the stream.
        /// </summary>
        public async Task EpochStreamComplete()
        {
            await _receiver.DisableMessages(EpochStream);
            await EpochStream.Complete();
        }

        /// <summary>
        /// Orders em on the non-epoch stream; a refused order is tried again, three times in all.
        /// </summary>
        public async Task StartNonEpochStream(IGreisCommand[] em, int counter = 0)
        {
            if (NonEpochStream.IsLinked) await NonEpochStream.Complete();
            NonEpochStream.Em = em;
            if (!await _receiver.OrderNonEpochMessages() && counter < 2)
            {
                await StartNonEpochStream(em, counter + 1);
            }
        }

        public async Task StopNonEpochStream(IGreisCommand[] dm)
        {
            NonEpochStream.Dm = dm;
            await _receiver.DisableMessages(NonEpochStream);
            await NonEpochStream.Complete();
        }

        /// <summary>
        /// True while the calibration messages arrive; otherwise they are ordered again and false
        /// is returned.
        /// </summary>
        public async Task<bool> CheckCalibStream(GreisCommand em, GreisCommand dm)
        {
            if (NonEpochStream.IsLinked && !NonEpochStream.IsExpired) return true;
            await StopNonEpochStream(new IGreisCommand[] { dm });
            await StartNonEpochStream(new IGreisCommand[] { em });
            return false;
        }

        public Task MultiAntOrientationStart()
        {
            return StartEpoch(IsDuo ? GreisParamUtilities.MultiDuoEpoch : GreisParamUtilities.MultiEpoch, GreisParamUtilities.DmEpoch);
        }

        public Task MultiAntOrientationStop()
        {
            return EpochStreamComplete();
        }

        /// <summary>
        /// Orientation messages (ar, AR, BL) on the epoch stream at 10 Hz.
        /// </summary>
        public Task Em10HzOrient()
        {
            return StartEpoch(new IGreisCommand[] { EpochEm("orient10_em", "{RT,ar,AR,BL,ET}:0.1") }, GreisParamUtilities.DmEpoch);
        }

        /// <summary>
        /// Pole position (pg) on the epoch stream at 10 Hz.
        /// </summary>
        public Task Em10HzTilt()
        {
            return StartEpoch(new IGreisCommand[] { EpochEm("tilt10_em", "{RT,pg,ET}:0.1") }, GreisParamUtilities.DmEpoch);
        }

        /// <summary>
        /// Back to the model's epoch messages.
        /// </summary>
        public Task Reset10HzOrient()
        {
            return StartEpoch();
        }

        public Task Reset10HzTilt()
        {
            return StartEpoch();
        }

        private static GreisCommand EpochEm(string comment, string messages)
        {
            return new GreisCommand(GreisCommandType.em, comment, "/wrap/1", "/msg/telneren/" + messages);
        }

        #endregion

        #region spectra

        public SpectrumBase SpecCollector => _specCollector;

        /// <summary>
        /// A new GNSS spectrum collector for the receiver's protocol (old or new spectrum).
        /// </summary>
        public void CreateSpecProc()
        {
            _specCollector?.Dispose();
            _specCollector = GnssSpectrumFactory.CreateSpectrum(_receiver);
            RaisePropertyChanged(nameof(SpecCollector));
        }

        public SpectrumBase RadioSpecCollector
        {
            get { return _radioSpecCollector; }
            set
            {
                _radioSpecCollector = value;
                RaisePropertyChanged(nameof(RadioSpecCollector));
            }
        }

        /// <summary>
        /// A new spectrum collector of the receiver's radio modem.
        /// </summary>
        public void CreateRadioSpecProc()
        {
            _radioSpecCollector?.Dispose();
            RadioSpecCollector = new RadioSpectrum(_receiver, Modems);
        }

        public Task<SpectrumInitParams> GetSpectrumInitParams()
        {
            return _receiver.GetSpecInitParamsAsync();
        }

        public ISpectrumParams SpecParams => _specParams;

        /// <summary>
        /// Bands and frequencies of the new spectrum; the last values stay when none came.
        /// </summary>
        public async Task GetSpecParams()
        {
            var specParams = await _receiver.GetSpecParams();
            if (specParams == null) return;
            _specParams = specParams;
            RaisePropertyChanged(nameof(SpecParams));
        }

        public Task<SpectrumCondition> GetSpectrumCondition()
        {
            return _receiver.GetSpectrumCondition();
        }

        #endregion

        #region spoofing

        public SpoofProcessor SpoofProcessor { get; } = new SpoofProcessor
        {
            Em = new IGreisCommand[] { new GreisCommand(GreisCommandType.em, "spoof_em", "/wrap/" + SpoofWrap, "/msg/telneren/sj:1") },
            Dm = DmSpoof
        };

        public SpoofParams SpoofParams
        {
            get { return _spoofParams; }
            set
            {
                _spoofParams = value;
                RaisePropertyChanged(nameof(SpoofParams));
            }
        }

        public bool SpoofAvailable => _spoofAvailable;

        /// <summary>
        /// Reads spoof mode ("/par/spoof/mode") and LNA gain ("/par/lna/gain"), which give Error,
        /// and the switches the Set methods below set (off when not read).
        /// </summary>
        public async Task InitSpoofParams()
        {
            var replies = await _receiver.SendParamPackAsync(new IGreisCommand[]
            {
                Print("spoof_mode", "/par/spoof/mode"),
                Print("lna_gain", "/par/lna/gain"),
                Print("spoof_pos", "/par/spoof/pos"),
                Print("spoof_lock", "/par/spoof/lock"),
                Print("spoof_hdm", "/par/spoof/hdm")
            });
            SpoofParams = new SpoofParams
            {
                Error = ErrorOf(replies?.Take(2).ToArray(), 2),
                SpoofMode = GreisParamUtilities.GetBool(Value(replies, "spoof_mode")),
                LnaGain = Value(replies, "lna_gain") ?? string.Empty,
                Position = GreisParamUtilities.GetBool(Value(replies, "spoof_pos")),
                IndependentLock = GreisParamUtilities.GetBool(Value(replies, "spoof_lock")),
                HdmMode = GreisParamUtilities.GetBool(Value(replies, "spoof_hdm"))
            };
        }

        public async Task UpdateSpoofParams()
        {
            await CheckSpoofOption();
            if (SpoofAvailable) await InitSpoofParams();
        }

        /// <summary>
        /// True when the receiver knows the spoof mode parameter.
        /// </summary>
        public async Task<bool> CheckSpoofOption()
        {
            _spoofAvailable = await _receiver.PrintSingleParam(Print("spoof_mode", "/par/spoof/mode")) != "error";
            RaisePropertyChanged(nameof(SpoofAvailable));
            return _spoofAvailable;
        }

        /// <summary>
        /// True when spoof mode is on.
        /// </summary>
        public async Task<bool> CheckSpoof()
        {
            await InitSpoofParams();
            return string.IsNullOrEmpty(SpoofParams.Error) && SpoofParams.SpoofMode;
        }

        public Task<string> SetSpoofMode(bool mode)
        {
            return _receiver.SendSingleParam(Set("spoof_mode", "/par/spoof/mode", OnOff(mode)));
        }

        public Task<string> SetSpoofPos(bool mode)
        {
            return _receiver.SendSingleParam(Set("spoof_pos", "/par/spoof/pos", OnOff(mode)));
        }

        public Task<string> SetIndependentLock(bool mode)
        {
            return _receiver.SendSingleParam(Set("spoof_lock", "/par/spoof/lock", OnOff(mode)));
        }

        public Task<string> SetHdmMode(bool mode)
        {
            return _receiver.SendSingleParam(Set("spoof_hdm", "/par/spoof/hdm", OnOff(mode)));
        }

        public Task<string> SetLnaGain(string val)
        {
            return _receiver.SendSingleParam(Set("lna_gain", "/par/lna/gain", val));
        }

        /// <summary>
        /// Links the spoofing processor to a session and orders the "sj" reports.
        /// </summary>
        public async Task StartSpoofDetect()
        {
            if (SpoofProcessor.IsLinked) await StopSpoofDetect();
            if (!await _receiver.OrderMessages(SpoofProcessor))
            {
                SpoofProcessor.Error = Resources.OperationTimeoutString;
            }
        }

        public async Task StopSpoofDetect()
        {
            await _receiver.DisableMessages(SpoofProcessor);
            await SpoofProcessor.Complete();
        }

        #endregion

        #region ports and message sets

        public PortsOutput PortsOut { get; } = new PortsOutput();

        public List<PortOut> Ports => _ports;

        /// <summary>
        /// What port a of every interface of the receiver outputs; empty, or the error of a port
        /// that could not be read.
        /// </summary>
        public async Task<string> RefreshPorts()
        {
            await _receiver.GetDeviceStatesAsync();
            var ports = new List<PortOut>();
            foreach (var port in InterfacePorts())
            {
                ports.Add(new PortOut { Port = port, Output = await _receiver.GetPortOutputAsync(port) });
            }
            _ports = ports;
            RaisePropertyChanged(nameof(Ports));
            var failed = ports.FirstOrDefault(p => p.Output == "error");
            return failed == null ? string.Empty : failed.Port + ": " + failed.Output;
        }

        /// <summary>
        /// The messages the port outputs ("print,/par/out/PORT:on"), or "error".
        /// </summary>
        public Task<string> GetPortOutput(string port)
        {
            return _receiver.GetPortOutputAsync(port);
        }

        public void StoreDefferMsgSet(string port, MsgSet msg)
        {
            _defferMsgSets[port] = msg;
        }

        public void ClearDefferMsgSet(string port)
        {
            _defferMsgSets.Remove(port);
        }

        public void ClearAllDefferMsgSets()
        {
            _defferMsgSets.Clear();
        }

        /// <summary>
        /// Reads every predefined set; empty, or the first error.
        /// </summary>
        public async Task<string> GetPredifSetsMessages()
        {
            foreach (var set in PortsOut.PredifSets)
            {
                var error = await GetPredifSetsMessages(set);
                if (!string.IsNullOrEmpty(error)) return error;
            }
            return string.Empty;
        }

        /// <summary>
        /// Replaces the set's messages with those the receiver lists for it; empty, or the error.
        /// </summary>
        public async Task<string> GetPredifSetsMessages(PredifinedMessageSet set)
        {
            var reply = await GetSingleReply((GreisCommand)set.GetCommand);
            if (reply == null) return Resources.OperationTimeoutString;
            if (!reply.Ok) return (reply.Reply ?? string.Empty).Trim();
            var messages = new SmartCollection<OutMsg>();
            messages.AddRange(OutMsg.ParseOutput(reply.Reply ?? string.Empty).Select(m => new EditableOutMsg
            {
                Type = m.Type,
                MsgID = m.MsgID,
                Rate = m.Rate,
                IsDefaultRate = m.IsDefaultRate
            }));
            set.Messages = messages;
            set.Editing = false;
            return string.Empty;
        }

        /// <summary>
        /// "dev/ser/a", "dev/blt/a", ... for the interfaces the receiver reported on.
        /// </summary>
        private IEnumerable<string> InterfacePorts()
        {
            return (_receiver.SpecificModel.CommunInerfaces ?? new RcCommunInerface[0])
                .Where(d => d.State == ComInterfaceState.on)
                .Select(d => "dev/" + d.Symbol.ToString().ToLowerInvariant() + "/a");
        }

        #endregion
    }
}
