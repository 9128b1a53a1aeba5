using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gnss;
using static Gnss.GreisParamUtilities;
using Gnss.Greis;
using ModemSpectraData;

namespace Controllers.GnssModem
{
    /// <summary>
    /// The modems of a receiver, each reached through its driver letter: port, mode and state
    /// of a driver ("/par/modem/X/port|mode|state"), the Bluetooth ports and their channel
    /// addresses ("/par/dev/blt/X/addr"), and the radio scan of the spectrum driver.
    /// </summary>
    public class ReceiverModems : IGnssModem
    {
        private static readonly TimeSpan PairingWaitLimit = TimeSpan.FromMinutes(3);

        private readonly IRcModel _receiver;
        private readonly Dictionary<char, ModemDriverState> _states = new Dictionary<char, ModemDriverState>();
        private readonly Dictionary<char, string> _storedModes = new Dictionary<char, string>();
        private readonly Dictionary<string, string> _bltAddresses = new Dictionary<string, string>();
        private char? _internalDriver;

        public ReceiverModems(IRcModel receiver)
        {
            _receiver = receiver;
        }

        #region drivers

        public char PairDriver => _receiver.DefaultPairDriver;

        public char DcDriver => _receiver.DefaultModemDriver;

        /// <summary>
        /// The radio that scans the spectrum is the internal radio.
        /// </summary>
        public char SpecDriver => InternalDriver;

        /// <summary>
        /// The first internal radio of the model until one is chosen.
        /// </summary>
        public char InternalDriver
        {
            get { return _internalDriver ?? (_receiver.SpecificModel.InternalRadios ?? new[] { _receiver.DefaultPairDriver }).FirstOrDefault(); }
            set { _internalDriver = value; }
        }

        public ModemDriverState PairDriverState => StateOf(PairDriver);

        public ModemDriverState DcDriverState => StateOf(DcDriver);

        public ModemDriverState SpecDriverState => StateOf(SpecDriver);

        public ModemDriverState InternalDriverState => StateOf(InternalDriver);

        public bool IsInternalModemReady => (InternalDriverState.ModemState ?? string.Empty).Contains("ready");

        public bool IsInternalModemOff => InternalDriverState.ModemMode == "off";

        public string Out { get; set; }

        public Task<bool> RefreshPairPortAndStateAsync()
        {
            return RefreshAsync(PairDriver);
        }

        public Task<bool> RefreshInternalPortAndStateAsync()
        {
            return RefreshAsync(InternalDriver);
        }

        public Task<bool> RefreshDcPortAndStateAsync()
        {
            return RefreshAsync(DcDriver);
        }

        public Task<bool> RefreshSpecPortAndStateAsync()
        {
            return RefreshAsync(SpecDriver);
        }

        public async Task RefreshAllDriverPortAndStateAsync()
        {
            foreach (var driver in new[] { PairDriver, InternalDriver, DcDriver, SpecDriver }.Distinct())
                await RefreshAsync(driver);
        }

        /// <summary>
        /// Port, mode and state of the driver ("" for each not read).
        /// </summary>
        public async Task<string[]> GetModemPortModeStateAsync(char driver)
        {
            var replies = await _receiver.SendParamPackAsync(DriverPack(driver));
            return new[] { Value(replies, "modem_port") ?? string.Empty, Value(replies, "modem_mode") ?? string.Empty, Value(replies, "modem_state") ?? string.Empty };
        }

        /// <summary>
        /// Keeps the driver's mode for ModemModeRestoreAsync and puts the driver on the port.
        /// </summary>
        public async Task<bool> ModemModeStoreAsync(char driver, string port)
        {
            var mode = await _receiver.PrintSingleParam(Print("modem_mode", $"/par/modem/{driver}/mode"));
            if (mode == "error") return false;
            _storedModes[driver] = mode;
            if (string.IsNullOrEmpty(port)) return true;
            return string.IsNullOrEmpty(await _receiver.SendSingleParam(Set("modem_port", $"/par/modem/{driver}/port", "/" + port.TrimStart('/'))));
        }

        public async Task<bool> ModemModeOffAsync(char driver)
        {
            return string.IsNullOrEmpty(await _receiver.SendSingleParam(Set("modem_mode", $"/par/modem/{driver}/mode", "off")));
        }

        /// <summary>
        /// Every stored mode is set back once.
        /// </summary>
        public async Task ModemModeRestoreAsync()
        {
            var stored = _storedModes.ToArray();
            _storedModes.Clear();
            foreach (var pair in stored)
                await _receiver.SendSingleParam(Set("modem_mode", $"/par/modem/{pair.Key}/mode", pair.Value));
        }

        public async Task<string> GetModemInternalIdAsync()
        {
            var id = await _receiver.PrintSingleParam(Print("modem_id", $"/par/modem/{InternalDriver}/id"));
            return id == "error" ? string.Empty : id;
        }

        private ModemDriverState StateOf(char driver)
        {
            ModemDriverState state;
            return _states.TryGetValue(driver, out state) ? state : new ModemDriverState { Driver = driver, Model = _receiver.SpecificModel.Model };
        }

        /// <summary>
        /// False when the receiver answered none of the three.
        /// </summary>
        private async Task<bool> RefreshAsync(char driver)
        {
            var replies = await _receiver.SendParamPackAsync(DriverPack(driver));
            if (replies == null || replies.All(r => r == null || !r.Ok)) return false;
            _states[driver] = new ModemDriverState
            {
                Driver = driver,
                Model = _receiver.SpecificModel.Model,
                ModemPortRaw = Value(replies, "modem_port"),
                ModemMode = Value(replies, "modem_mode"),
                ModemState = Value(replies, "modem_state")
            };
            return true;
        }

        private static IGreisCommand[] DriverPack(char driver)
        {
            return new IGreisCommand[]
            {
                Print("modem_port", $"/par/modem/{driver}/port"),
                Print("modem_mode", $"/par/modem/{driver}/mode"),
                Print("modem_state", $"/par/modem/{driver}/state")
            };
        }

        #endregion

        #region radio scan

        public ModemSpectrumParams SpecParams { get; private set; }

        /// <summary>
        /// Readies the spectrum driver for a scan; empty, or the receiver's error.
        /// </summary>
        public Task<string> PrepareSpectrum()
        {
            return _receiver.SendSingleParam(Set("modem_scan_init", $"/par/modem/{SpecDriver}/scan/init", "on"));
        }

        public Task<string> SetModeScan()
        {
            return _receiver.SendSingleParam(Set("modem_mode", $"/par/modem/{SpecDriver}/mode", "scan"));
        }

        /// <summary>
        /// Range (kHz), step and identity of the scan into SpecParams; empty, or the first error.
        /// </summary>
        public async Task<string> GetSpectrumParams()
        {
            var d = SpecDriver;
            var replies = await _receiver.SendParamPackAsync(new IGreisCommand[]
            {
                Print("scan_minfrq", $"/par/modem/{d}/scan/minfrq"),
                Print("scan_maxfrq", $"/par/modem/{d}/scan/maxfrq"),
                Print("scan_step", $"/par/modem/{d}/scan/step"),
                Print("scan_id", $"/par/modem/{d}/id"),
                Print("scan_model", $"/par/modem/{d}/model")
            });
            if (replies == null) return LocalResources.Properties.Resources.OperationTimeoutString;
            var error = replies.FirstOrDefault(r => r != null && r.IsError);
            if (error != null) return (error.Reply ?? string.Empty).Trim();
            SpecParams = new ModemSpectrumParams
            {
                Driver = d,
                MinFreq = ToInt(Value(replies, "scan_minfrq")),
                MaxFreq = ToInt(Value(replies, "scan_maxfrq")),
                FreqStep = ToInt(Value(replies, "scan_step")),
                Id = Value(replies, "scan_id") ?? "unknown",
                Model = Value(replies, "scan_model")
            };
            return string.Empty;
        }

        #endregion

        #region Bluetooth

        public bool BltMode { get; private set; }

        /// <summary>
        /// A Bluetooth port of the receiver has a device address.
        /// </summary>
        public bool IsPaired => _bltAddresses.Values.Any(a => !string.IsNullOrEmpty(a));

        /// <summary>
        /// One entry per Bluetooth port of the model, after RefreshBltPortsAsync.
        /// </summary>
        public IEnumerable<BltPortState> BltPorts { get; set; } = new BltPortState[0];

        public PairingWaiting PairingWaiting { get; set; }

        public async Task<bool> CheckBltModeAsync()
        {
            BltMode = GreisParamUtilities.GetBool(await _receiver.PrintSingleParam(Print("blt_mode", "/par/blt/mode")));
            return BltMode;
        }

        /// <summary>
        /// Reads the device address of every Bluetooth port of the model.
        /// </summary>
        public async Task RefreshBltPortsAsync()
        {
            var ports = _receiver.SpecificModel.Properties?.BltPorts ?? new List<string>();
            var replies = await _receiver.SendParamPackAsync(ports.Select((p, i) => (IGreisCommand)Print("blt_addr_" + i, "/par" + p + "/addr")).ToArray());
            _bltAddresses.Clear();
            for (var i = 0; i < ports.Count; i++)
                _bltAddresses[ports[i]] = DeviceAddress(Value(replies, "blt_addr_" + i));
            BltPorts = ports.Select(p => new BltPortState()).ToArray();
        }

        /// <summary>
        /// The address of the first device a Bluetooth port holds; empty when none.
        /// </summary>
        public async Task<string> CheckDevicesForPairingAsync()
        {
            await RefreshBltPortsAsync();
            return _bltAddresses.Values.FirstOrDefault(a => !string.IsNullOrEmpty(a)) ?? string.Empty;
        }

        /// <summary>
        /// The Bluetooth port holding pairedBlt; empty when none does.
        /// </summary>
        public async Task<string> CheckDevicesForUnpairingAsync(string pairedBlt)
        {
            await RefreshBltPortsAsync();
            return _bltAddresses.FirstOrDefault(p => string.Equals(p.Value, pairedBlt, StringComparison.OrdinalIgnoreCase)).Key ?? string.Empty;
        }

        /// <summary>
        /// Device address of the Bluetooth port ("" when none or not read).
        /// </summary>
        public async Task<string> GetChanAddrAsync(char bltPort)
        {
            var addr = await _receiver.PrintSingleParam(Print("blt_chan_addr", $"/par/dev/blt/{bltPort}/addr"));
            return addr == "error" ? string.Empty : DeviceAddress(addr);
        }

        /// <summary>
        /// The address a port holds; the empty address (what unpairing sends) is none.
        /// </summary>
        private static string DeviceAddress(string addr)
        {
            return addr == null || addr == Communication.Radio.Constants.EmptyAddr ? string.Empty : addr;
        }

        /// <summary>
        /// The receiver's own Bluetooth address and PIN, those that could be read.
        /// </summary>
        public async Task<string[]> GetBltAddrAndPinAsync()
        {
            var replies = await _receiver.SendParamPackAsync(new IGreisCommand[]
            {
                Print("blt_addr", "/par/blt/addr"),
                Print("blt_pin", "/par/blt/pin")
            });
            return new[] { Value(replies, "blt_addr"), Value(replies, "blt_pin") }.Where(v => !string.IsNullOrEmpty(v)).ToArray();
        }

        /// <summary>
        /// The Bluetooth port connects to the device ownAddr.
        /// </summary>
        public async Task<bool> OwnAddressSendAsync(char bltPort, string ownAddr)
        {
            return string.IsNullOrEmpty(await _receiver.SendSingleParam(Set("blt_chan_addr", $"/par/dev/blt/{bltPort}/addr", ownAddr)));
        }

        /// <summary>
        /// True when a Bluetooth port holds ownAddr.
        /// </summary>
        public async Task<bool> CheckBltAsync(string ownAddr)
        {
            await RefreshBltPortsAsync();
            return _bltAddresses.Values.Any(a => string.Equals(a, ownAddr, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// True when the Bluetooth port holds no device.
        /// </summary>
        public async Task<bool> CheckBltOffAsync(char bltPort)
        {
            return string.IsNullOrEmpty(await GetChanAddrAsync(bltPort));
        }

        /// <summary>
        /// A pending pairing ends once the ports show its result, or after three minutes.
        /// </summary>
        public async Task CheckPairingWaiting()
        {
            if (!PairingWaiting.IsWaiting) return;
            var paired = !await CheckBltOffAsync(PairingWaiting.BltPort);
            if (paired == PairingWaiting.IsPairing || DateTime.Now - PairingWaiting.LastTime > PairingWaitLimit)
                PairingWaiting = new PairingWaiting();
        }

        #endregion
    }
}
