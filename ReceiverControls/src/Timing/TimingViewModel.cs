/*
 * Drives a receiver's CGGTTS timing-file recording from a view. It reads receiver parameters into
 * local param models, rewrites them with the values needed for recording, and writes them back on
 * Start or restores defaults on Stop. FilePacket holds template parameter paths whose %F%, %FF%
 * and %D% placeholders are filled from the selected File and Dest letters. Several computed
 * properties slice FilePacket into packets that are printed (read) from or set (written) to the
 * receiver. UpdateParams(IRcModel) must run first: it stores the receiver and refreshes _info,
 * which decides through IsStarted whether local values are overwritten with required settings or
 * synced to the running recording.
 */
namespace ReceiverControls.Timing
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Threading.Tasks;

    using Gnss;
    using Gnss.Greis;
    using Gnss.RcParamModels;

    using ReceiverControls.RcParamsViews;

    using Utilities;

    /// <summary>
    /// The timing view model.
    /// </summary>
    public class TimingViewModel : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// The greis command.
        /// </summary>
        private readonly GreisCommand _cggEmCommand = new GreisCommand(
                    GreisCommandType.PacketCommand, 
                    "em_cgg", 
                    "/msg/def", 
                    "/msg/telneren/cgg:{0,0,1,0x1c}", 
                    "");

        /// <summary>
        /// The _init.
        /// </summary>
        private bool _init;

        /// <summary>
        /// Latest receiver info from UpdateInfoParams, null until the first refresh, so every
        /// reader checks it. RecFiles pairs a file letter key with a value, and the code treats a
        /// non-empty value as a slot in use.
        /// </summary>
        private ReceiverInfoParams _info;

        /// <summary>
        /// The _receiver.
        /// </summary>
        private IRcModel _receiver;

        /// <summary>
        /// The _rot mode.
        /// </summary>
        private bool _rotMode;

        /// <summary>
        /// The _push mode.
        /// </summary>
        private bool _pushMode;

        /// <summary>
        /// The _dest host.
        /// </summary>
        private string _destHost;

        #endregion

        #region Public Events

        /// <summary>
        /// The property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the cur file char packet.
        /// </summary>
        private IEnumerable<IParamModel> CurFileCharPacket
        {
            get
            {
                // Selected by whether Par holds the %F% placeholder, which ReplaceFileParams fills
                // with the file letter itself. %FF% paths do not match, because their placeholder
                // has two F's between the percent signs.
                return FilePacket.Where(f => f is RcParamViewModel && ((RcParamViewModel)f).Par.Contains("%F%"));
            }
        }

        /// <summary>
        /// Gets the cur file num packet.
        /// </summary>
        private IEnumerable<IParamModel> CurFileNumPacket
        {
            get
            {
                // Params with the %FF% placeholder, which ReplaceFileParams fills with the file's
                // zero-based index instead of its letter.
                return FilePacket.Where(f => f is RcParamViewModel && ((RcParamViewModel)f).Par.Contains("%FF%"));
            }
        }

        /// <summary>
        /// Gets the file pack model.
        /// </summary>
        private ParamsPacketModel FilePackModel
        {
            get
            {
                // Built afresh on each access from the %F% and %FF% params plus log/imp, so all
                // per-file settings are read or written together.
                var pars = new List<IParamModel>(CurFileCharPacket);
                pars.AddRange(CurFileNumPacket);
                // log/imp has no placeholder, but AdjustFlagVal treats it as one comma-separated
                // flag per file, so it travels with the per-file params.
                pars.Add(FilePacket.FirstOrDefault(f => f is RcParamViewModel && ((RcParamViewModel)f).Par == "log/imp"));
                return new ParamsPacketModel(pars);
            }
        }

        /// <summary>
        /// Gets the dest pack model.
        /// </summary>
        private ParamsPacketModel DestPackModel
        {
            get
            {
                // The destination params (Host and Destination Files), matched by the %D%
                // placeholder that ReplaceDestParams fills with the Dest letter.
                return new ParamsPacketModel(FilePacket.Where(f => f is RcParamViewModel && ((RcParamViewModel)f).Par.Contains("%D%")));
            }
        }
        
        private ParamsPacketModel ModeOffPackModel
        {
            get
            {
                // New param objects outside FilePacket. Sending this packet switches push and
                // rotation mode off on the receiver without touching the values held in
                // FilePacket.
                return new ParamsPacketModel(
                    new IParamModel[]
                        {
                           new RcParamViewModel("log/push/mode", "Push Mode") { Value = "off" }, 
                           new RcParamViewModel("log/rot/mode", "Rotation Mode") { Value = "off" }
                        });
            }
        }
        
        /// <summary>
        /// Gets the file params available values.
        /// </summary>
        public char[] Files
        {
            get
            {
                // Selectable file letters, as a new array on each read. File - 97 turns them into
                // indexes 0 to 4, because 'a' is 97.
                return new[] { 'a', 'b', 'c', 'd', 'e' };
            }
        }

        /// <summary>
        /// Starts at 'b', which is index 1 in the per-file flag lists.
        /// </summary>
        private char _file = 'b';

        /// <summary>
        /// Gets or sets the file.
        /// </summary>
        public char File
        {
            get
            {
                return _file;
            }

            set
            {
                // Raises the change, then UpdateFile re-targets the file and destination params to
                // the new letter and reloads them. The returned task is not awaited here.
                _file = value;
                RaisePropertyChanged("File");
                UpdateFile();
            }
        }

        /// <summary>
        /// Gets the dest params available values.
        /// </summary>
        public char[] Dests
        {
            get
            {
                // Six destination letters, one more than Files. SetStartedDest scans them in this
                // order.
                return new[] { 'a', 'b', 'c', 'd', 'e', 'f' };
            }
        }

        /// <summary>
        /// Default destination 'a', which is also the fallback in SetStartedDest.
        /// </summary>
        private char _dest = 'a';

        /// <summary>
        /// Gets or sets the dest.
        /// </summary>
        public char Dest
        {
            get
            {
                return _dest;
            }

            set
            {
                // Like File, this notifies and then runs UpdateDest. UpdateDest re-reads the
                // chosen destination's params and, when no recording runs, writes Format into its
                // Host.
                _dest = value;
                RaisePropertyChanged("Dest");
                UpdateDest();
            }
        }

        /// <summary>
        /// Gets the formats.
        /// </summary>
        public string[] Formats
        {
            get
            {
                // Values written into the destination Host param, including their double quotes.
                // SetStartedDest compares the receiver's Host value with these exact strings.
                return new[] { "\"cggtts:\"", "\"cggtts.tar.gz:\"" };
            }
        }

        private string _format = "\"cggtts:\"";

        /// <summary>
        /// Gets or sets the format.
        /// </summary>
        public string Format
        {
            get
            {
                return _format;
            }

            set
            {
                // SetFormat copies the new value into the Host param locally; it reaches the
                // receiver only with a later set.
                _format = value;
                RaisePropertyChanged("Format");
                SetFormat();
            }
        }

        /// <summary>
        /// Gets a value indicating whether is started.
        /// </summary>
        public bool IsStarted
        {
            get
            {
                // True when any slot's value contains "cgg", the prefix SetFileRequiredParams
                // writes. Null info or a null slot list counts as not started.
                return _info != null && _info.RecFiles != null && _info.RecFiles.Any(v => !string.IsNullOrEmpty(v.Value) && v.Value.Contains("cgg"));
            }
        }

        /// <summary>
        /// Gets a value indicating whether is file recorded.
        /// </summary>
        public bool IsFileRecorded
        {
            get
            {
                // The selected letter is already recording something other than this mode, and
                // InitFile uses this to move to a free slot. It is always false while started.
                return !IsStarted && _info != null && _info.RecFiles != null && _info.RecFiles.Any(v => v.Key == File && !string.IsNullOrEmpty(v.Value));
            }
        }

        /// <summary>
        /// Gets a value indicating whether is dest in use.
        /// </summary>
        public bool IsDestInUse
        {
            get
            {
                // The selected destination already pushes somewhere: push mode was on and its
                // cached Host, stripped of quotes, is non-empty. A Host of "\"\"" trims to empty
                // and counts as free.
                return !IsStarted && _pushMode && !string.IsNullOrEmpty(_destHost.Trim(new[] { '"' }));
            }
        }

        /// <summary>
        /// Gets the not file params.
        /// </summary>
        private List<IParamModel> NotFileParams
        {
            get
            {
                // Params outside FilePacket: antenna id, reference position and the five header
                // strings.
                var pars = new List<IParamModel> { AntennaId, CartesianCoordinates };
                pars.AddRange(_headers.Params);
                return pars;
            }
        }

        /// <summary>
        /// Gets the print paket model.
        /// </summary>
        private ParamsPacketModel PrintPaketModel
        {
            get
            {
                var pars = new List<IParamModel>();
                pars.AddRange(NotFileParams);
                // Only FilePacket entries with no file or destination role are read here.
                // UpdateFile and UpdateDest read the others after filling the placeholders for the
                // selected letters.
                pars.AddRange(FilePacket.Where(p => !FilePackModel.Params.Contains(p) && !DestPackModel.Params.Contains(p)));
                return new ParamsPacketModel(pars);
            }
        }

        /// <summary>
        /// Gets the set paket model.
        /// </summary>
        private ParamsPacketModel SetPaketModel
        {
            get
            {
                var pars = new List<IParamModel>();
                pars.AddRange(NotFileParams);
                // Writes everything, including the per-file and destination params, so the
                // placeholders must already be filled for the current File and Dest before Start
                // sends it.
                pars.AddRange(FilePacket);
                return new ParamsPacketModel(pars);
            }
        }

        /// <summary>
        /// Gets the errors.
        /// </summary>
        public string[] Errors
        {
            get; set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The update info params.
        /// </summary>
        internal async Task UpdateInfoParams()
        {
            // Raises only IsStarted. IsFileRecorded and IsDestInUse also depend on _info but are
            // raised in UpdateFile and UpdateDest.
            _info = await (_receiver.GetInfoParamsAsync());
            RaisePropertyChanged("IsStarted");
        }

        /// <summary>
        /// The update params.
        /// </summary>
        internal async Task UpdateParams()
        {
            await UpdateInfoParams();
            RaisePropertyChanged("IsStarted");
            // After reading, IsChanged is cleared on the packet's params, so the values just
            // loaded are not treated as user edits.
            await PrintPaketModel.PrintAsync(_receiver);
            foreach (var p in PrintPaketModel.Params.Where(p => p is IChangable))
            {
                ((IChangable)p).IsChanged = false;
            }

            // The header strings read above become a key/value dictionary that feeds both the lab
            // data and the delay values.
            var headDict = _headers.GetDictFromValues();
            LabData.Update(headDict);
            UpdateDelays(headDict);
            // Mode flags and host are cached from FilePacket for later use by UpdateFile and
            // IsDestInUse. A missing param leaves the cached value as it was.
            IParamModel m = FilePacket.FirstOrDefault(p => p is RcParamViewModel && ((RcParamViewModel)p).Label == "Rotation Mode");
            if (m != null)
            {
                _rotMode = m.Value == "on";
            }

            m = FilePacket.FirstOrDefault(p => p is RcParamViewModel && ((RcParamViewModel)p).Label == "Push Mode");
            if (m != null)
            {
                _pushMode = m.Value == "on";
            }

            m = FilePacket.FirstOrDefault(p => p is RcParamViewModel && ((RcParamViewModel)p).Label == "Host");
            if (m != null)
            {
                _destHost = m.Value;
            }
        }

        internal void UpdateDelays(Dictionary<string, string> headDict)
        {
            // Each key is parsed with invariant culture, so "12.5" gives 12.5 regardless of
            // locale. A missing key or unparsable text leaves the current value untouched.
            double intDelL1;
            if (headDict.ContainsKey("INTDLY_GPS") && double.TryParse(headDict["INTDLY_GPS"], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intDelL1))
            {
                // INTDLY_GPS maps to IntDelays[0] (GPSL1) and INTDLY_GPSP2 to IntDelays[1]
                // (GPSL2), the same pairs GetHeaders writes. The other six internal delays are not
                // exchanged with the headers here.
                IntDelays[0].Value = intDelL1;
            }

            double intDelL2;
            if (headDict.ContainsKey("INTDLY_GPSP2") && double.TryParse(headDict["INTDLY_GPSP2"], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intDelL2))
            {
                IntDelays[1].Value = intDelL2;
            }

            double cabDly;
            if (headDict.ContainsKey("CABDLY") && double.TryParse(headDict["CABDLY"], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out cabDly))
            {
                CabDly.Value = cabDly;
            }

            double refDly;
            if (headDict.ContainsKey("REFDLY") && double.TryParse(headDict["REFDLY"], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out refDly))
            {
                RefDly.Value = refDly;
            }
        }

        /// <summary>
        /// The update params.
        /// </summary>
        /// <param name="rcModel">
        /// The rc model.
        /// </param>
        internal async Task UpdateParams(IRcModel rcModel)
        {
            // Keeps the receiver for later UpdateFile, UpdateDest and Stop calls, which use this
            // field rather than a parameter.
            _receiver = rcModel;
            await UpdateParams();
            // When idle, local values are prepared for a new recording. When running, File, Format
            // and Dest are synced to what the receiver uses, so the view shows the active setup.
            if (!IsStarted)
            {
                // Order matters: UpdateFile fills the placeholders and reads the current slot
                // before InitFile may move to a free one, and SetRequiredParams then overwrites
                // the general values.
                await UpdateFile();
                InitFile();
                SetRequiredParams();
            }
            else
            {
                SetStartedFile();
                await SetStartedDest();
            }

            // After the first pass InitFile no longer changes File, so a later user choice is
            // kept.
            _init = true;
        }

        private async Task SetStartedDest()
        {
            // Tries each destination in turn: it fills %D%, reads the destination params and stops
            // at the first whose Host equals one of Formats. For example, if 'c' holds
            // "\"cggtts:\"", Format becomes that string and Dest becomes 'c'.
            foreach (var d in Dests)
            {
                ReplaceDestParams(d.ToString());
                await DestPackModel.PrintAsync(_receiver);
                var par = DestPackModel.Params.FirstOrDefault(f => f is RcParamViewModel && ((RcParamViewModel)f).Label == "Host");
                if (par != null && Formats.Contains(par.Value))
                {
                    // Format's setter writes the same value back into Host. Dest's setter then
                    // re-reads that destination and returns early, because recording is running.
                    Format = par.Value;
                    Dest = d;
                    return;
                }
            }

            // No destination matched a format, so the default letter is selected.
            Dest = 'a';
        }

        private void SetStartedFile()
        {
            if (_info != null && _info.RecFiles != null)
            {
                // FirstOrDefault over the key/value pairs returns a default pair whose key is '\0'
                // when no slot contains "cgg", and that case leaves File unchanged.
                var recFile = _info.RecFiles.FirstOrDefault(v => !string.IsNullOrEmpty(v.Value) && v.Value.Contains("cgg"));
                if (recFile.Key != default(char))
                {
                    File = recFile.Key;
                }
            }
        }

        internal void InitFile()
        {
            // Runs only on the first UpdateParams pass, and only when the selected slot is busy
            // with another recording.
            if (!_init && IsFileRecorded && _info != null && _info.RecFiles != null)
            {
                // Picks the first slot with an empty value. A default pair with key '\0' means no
                // slot is free, and File stays as it is.
                var recFile = _info.RecFiles.FirstOrDefault(v => string.IsNullOrEmpty(v.Value));
                if (recFile.Key != default(char))
                {
                    File = Files.FirstOrDefault(f => f == recFile.Key);
                }
            }
        }

        /// <summary>
        /// The set required params.
        /// </summary>
        private void SetRequiredParams()
        {
            // Writes fixed general values into FilePacket locally; they reach the receiver when
            // Start sends SetPaketModel.
            SetParValue("Time Sync", "steady");
            SetParValue("Fix Pos", "on");
            SetParValue("Rotation Period", "60");
            SetParValue("Oldest File Removal", "on");
            SetParValue("Push Mode", "on");
            SetParValue("Rotation Mode", "on");
            // Per-file and destination values come after the general ones. Both helpers also run
            // on their own from UpdateFile and UpdateDest.
            SetFileRequiredParams();
            SetDestRequiredParams();
        }

        /// <summary>
        /// The set file required params.
        /// </summary>
        private void SetFileRequiredParams()
        {
            // Values for the slot selected by File. SetDefaultParams puts most of these labels
            // back to other values on Stop.
            SetParValue("Log Period", "30.000");
            SetParValue("Rotation Scale", "cggtts");
            SetParValue("Rotation Factors", "16");
            SetParValue("Rotation Phases", "-120");
            SetParValue("File Prefix", "cgg");
            SetParValue("Elevation Mask", "0");
        }

        /// <summary>
        /// The set dest required params.
        /// </summary>
        private void SetDestRequiredParams()
        {
            // The only destination requirement written here is the Host value taken from Format.
            SetFormat();
        }

        internal void Init()
        {
            // Antenna types come from a database file next to the executing assembly. AntennaId is
            // created as a StringListParamViewModel, which the cast below relies on.
            var assemblyFolder = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (assemblyFolder != null)
            {
                ((StringListParamViewModel)AntennaId).AvailValues = HubDbUtilities.GetAntennasType(System.IO.Path.Combine(assemblyFolder, ReceiverControls.Constants.AntDbName));
            }
        }

        /// <summary>
        /// The update file.
        /// </summary>
        private async Task UpdateFile()
        {
            // Both placeholders are filled before reading, so FilePackModel and DestPackModel
            // target the current letters. Without a receiver, only the local values change.
            ReplaceFileParams(File);
            ReplaceDestParams(Dest.ToString());
            if (_receiver != null)
            {
                await FilePackModel.PrintAsync(_receiver);
                foreach (var p in FilePackModel.Params.Where(p => p is IChangable))
                {
                    ((IChangable)p).IsChanged = false;
                }
            }

            // While recording, the receiver's values are left as read.
            if (IsStarted)
            {
                return;
            }

            SetFileRequiredParams();
            // Marks this slot in the destination's file list. For example, File 'b' gives index 1,
            // so "{n,n,n,n,n}" becomes "{n,y,n,n,n}".
            AdjustFlagVal("Destination Files", (byte)(File - 97), "y");
            // With rotation mode off, every slot's implicit management flag is cleared first, so
            // only the selected one ends up 'y'. With it on, existing flags are kept and this one
            // is added.
            if (!_rotMode)
            {
                ClearFlagVal("Implicit Management");
            }

            AdjustFlagVal("Implicit Management", (byte)(File - 97), "y");
            RaisePropertyChanged("IsFileRecorded");
            // Destination Files is among the params UpdateDest re-reads, so UpdateDest applies the
            // file flag again after its read.
            await UpdateDest();
        }

        /// <summary>
        /// The update dest.
        /// </summary>
        private async Task UpdateDest()
        {
            ReplaceDestParams(Dest.ToString());
            if (_receiver != null)
            {
                await DestPackModel.PrintAsync(_receiver);
                foreach (var p in DestPackModel.Params.Where(p => p is IChangable))
                {
                    ((IChangable)p).IsChanged = false;
                }
            }

            // The host is cached before SetDestRequiredParams overwrites it with Format, so
            // IsDestInUse reflects the value read from the receiver.
            var hostPar = FilePacket.FirstOrDefault(p => p is RcParamViewModel && ((RcParamViewModel)p).Label == "Host");
            if (hostPar != null)
            {
                _destHost = hostPar.Value;
            }

            if (IsStarted)
            {
                return;
            }

            SetDestRequiredParams();
            // Reapplies the file flag, since the read above replaced the local value.
            AdjustFlagVal("Destination Files", (byte)(File - 97), "y");
            RaisePropertyChanged("IsDestInUse");
        }

        /// <summary>
        /// The replace file params.
        /// </summary>
        /// <param name="file">
        /// The file.
        /// </param>
        private void ReplaceFileParams(char file)
        {
            // The casts hold because both properties keep only RcParamViewModel items.
            foreach (RcParamViewModel p in CurFileCharPacket)
            {
                // %F% takes the letter and %FF% takes File - 97. For File 'c', the letter is "c"
                // and the index is "2".
                p.Replace("%F%", file.ToString());
            }

            foreach (RcParamViewModel p in CurFileNumPacket)
            {
                p.Replace("%FF%", (File - 97).ToString());
            }
        }

        /// <summary>
        /// The replace dest params.
        /// </summary>
        /// <param name="replace">
        /// The replace.
        /// </param>
        private void ReplaceDestParams(string replace)
        {
            // Fills %D% in each destination param with the given text, which callers take from a
            // Dests letter.
            foreach (RcParamViewModel p in DestPackModel.Params)
            {
                p.Replace("%D%", replace);
            }
        }

        /// <summary>
        /// The clear flag val.
        /// </summary>
        /// <param name="parLabel">
        /// The par label.
        /// </param>
        private void ClearFlagVal(string parLabel)
        {
            // Turns every 'y' in the value into 'n', so "{y,n,y}" becomes "{n,n,n}". A missing
            // param or an empty value is left alone.
            var par = FilePacket.FirstOrDefault(p => p is RcParamViewModel && ((RcParamViewModel)p).Label == parLabel);
            if (par != null && !string.IsNullOrEmpty(par.Value))
            {
                par.Value = par.Value.Replace("y", "n");
            }
        }

        /// <summary>
        /// The adjust flag val.
        /// </summary>
        /// <param name="parLabel">
        /// The par label.
        /// </param>
        /// <param name="val">
        /// The val.
        /// </param>
        /// <param name="flgVal">
        /// The flg val.
        /// </param>
        private void AdjustFlagVal(string parLabel, byte val, string flgVal)
        {
            var par = FilePacket.FirstOrDefault(p => p is RcParamViewModel && ((RcParamViewModel)p).Label == parLabel);
            if (par != null && !string.IsNullOrEmpty(par.Value))
            {
                // The braces are stripped, one comma-separated entry is replaced, and the braces
                // are put back.
                par.Value = "{" + GetFileFlags(par.Value.Trim(new char[] { '{', '}' }), val, flgVal) + "}";
            }
        }

        /// <summary>
        /// The get file flags.
        /// </summary>
        /// <param name="val">
        /// The val.
        /// </param>
        /// <param name="flag">
        /// The flag.
        /// </param>
        /// <param name="flgVal">
        /// The flg val.
        /// </param>
        /// <returns></returns>
        private static string GetFileFlags(string val, byte flag, string flgVal)
        {
            // Empty entries are dropped, so "n,,n" counts as two entries and later indexes shift.
            // An index past the end changes no entry.
            string[] flags = val.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (flags.Length > flag)
            {
                flags[flag] = flgVal;
            }

            return string.Join(",", flags);
        }

        /// <summary>
        /// The set par value.
        /// </summary>
        /// <param name="label">
        /// The label.
        /// </param>
        /// <param name="val">
        /// The val.
        /// </param>
        private void SetParValue(string label, string val)
        {
            // Labels are matched exactly and only the first match is used; an unknown label does
            // nothing.
            var par = FilePacket.FirstOrDefault(p => p is RcParamViewModel && ((RcParamViewModel)p).Label == label);
            if (par != null)
            {
                par.Value = val;
            }
        }

        /// <summary>
        /// The set format.
        /// </summary>
        private void SetFormat()
        {
            SetParValue("Host", Format);
        }

        /// <summary>
        /// The start.
        /// </summary>
        internal async Task Start(IRcModel rcModel)
        {
            // Header values are gathered locally first, so SetPaketModel below carries the current
            // lab data and delays.
            GetHeaders();
            // The full parameter set is written only when the em_cgg command returns a null or
            // empty reply.
            if (string.IsNullOrEmpty(await rcModel.SendSingleParam(_cggEmCommand)))
            {
                // Push and rotation mode are switched off first. The whole set is then sent, with
                // both modes on from SetRequiredParams and listed last in FilePacket.
                await ModeOffPackModel.SetAsync(rcModel);
                await SetPaketModel.SetAsync(rcModel);
            }

            // A one-second pause comes before the refresh that re-reads the receiver and syncs
            // File and Dest.
            await Task.Delay(1000);
            await UpdateParams(rcModel);
        }

        internal void GetHeaders()
        {
            // Starts from LabData's header entries and adds the four delay keys, formatted with
            // invariant culture. These are the same keys UpdateDelays parses back.
            var hlabDict = LabData.GetHeaders();
            hlabDict.Add("INTDLY_GPS", IntDelays[0].Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            hlabDict.Add("INTDLY_GPSP2", IntDelays[1].Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            hlabDict.Add("CABDLY", CabDly.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            hlabDict.Add("REFDLY", RefDly.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            _headers.SetValuesFromDict(hlabDict);
        }

        /// <summary>
        /// The stop.
        /// </summary>
        /// <param name="rcModel">
        /// The rc model.
        /// </param>
        internal async Task Stop(IRcModel rcModel)
        {
            // Clears this slot's implicit management flag before the per-file packet is sent.
            AdjustFlagVal("Implicit Management", (byte)(File - 97), "n");
            ReplaceFileParams(File);
            ReplaceDestParams(Dest.ToString());
            // Restores the default values locally. The two sets below send them with the
            // placeholders filled for the current File and Dest.
            SetDefaultParams();
            await FilePackModel.SetAsync(_receiver);
            await DestPackModel.SetAsync(_receiver);
            // Recording of this slot is stopped, and the cgg message entry is removed using the
            // same message spec string as _cggEmCommand.
            await rcModel.SendSingleParam(GreisParamUtilities.StopFile(File));
            await rcModel.SendSingleParam(new GreisCommand(GreisCommandType.RemoveCommand, "remove_cgg", "/msg/telneren/cgg:{0,0,1,0x1c}", string.Empty, string.Empty));
            // After a half-second pause, info is refreshed. If no slot is recording anything, push
            // and rotation mode are turned off too.
            await Task.Delay(500);
            await UpdateInfoParams();
            if (_info.RecFiles != null)
            {
                if (!_info.RecFiles.Any(f => !string.IsNullOrEmpty(f.Value)))
                {
                    await ModeOffPackModel.SetAsync(rcModel);
                    await Task.Delay(500);
                }
            }

            // A final refresh re-reads all params. If no slot still holds a cgg recording, it
            // prepares the required values again.
            await UpdateParams(rcModel);
        }

        /// <summary>
        /// The set default params.
        /// </summary>
        private void SetDefaultParams()
        {
            // Sets the labels written by SetFileRequiredParams, other than Elevation Mask, to the
            // values Stop sends: prefix "log", scale "ref", factors 1, phases 0 and log period 1.
            var par = FilePacket.FirstOrDefault(f => f is RcParamViewModel && ((RcParamViewModel)f).Label == "File Prefix");
            if (par != null)
            {
                par.Value = "log";
            }

            par = FilePacket.FirstOrDefault(f => f is RcParamViewModel && ((RcParamViewModel)f).Label == "Rotation Scale");
            if (par != null)
            {
                par.Value = "ref";
            }

            par = FilePacket.FirstOrDefault(f => f is RcParamViewModel && ((RcParamViewModel)f).Label == "Rotation Factors");
            if (par != null)
            {
                par.Value = "1";
            }

            par = FilePacket.FirstOrDefault(f => f is RcParamViewModel && ((RcParamViewModel)f).Label == "Rotation Phases");
            if (par != null)
            {
                par.Value = "0";
            }

            par = FilePacket.FirstOrDefault(f => f is RcParamViewModel && ((RcParamViewModel)f).Label == "Log Period");
            if (par != null)
            {
                par.Value = "1";
            }

            par = FilePacket.FirstOrDefault(p => p is RcParamViewModel && ((RcParamViewModel)p).Label == "Host");
            if (par != null)
            {
                // An empty quoted string, which IsDestInUse treats as no host.
                par.Value = "\"\"";
            }
        }

        #endregion

        /// <summary>
        /// Gets the file packet.
        /// </summary>
        public IParamModel[] FilePacket { get; } =
            {
                new RcParamViewModel("raw/time/sync", "Time Sync") { IsEnabled = false }, 
                new RcParamViewModel("pos/clk/fixpos", "Fix Pos") { IsEnabled = false }, 
                new RcParamViewModel("log/rot/sc/period", "Rotation Period") { IsEnabled = false }, 
                new RcParamViewModel("log/rot/sc/scales/%FF%", "Rotation Scale") { IsEnabled = false }, 
                new RcParamViewModel("log/rot/sc/factors/%FF%", "Rotation Factors") { IsEnabled = false }, 
                new RcParamViewModel("log/rot/sc/phases/%FF%", "Rotation Phases") { IsEnabled = false }, 
                new RcParamViewModel("log/%F%/sc/period", "Log Period") { IsEnabled = false }, 
                new RcParamViewModel("log/push/dest/%D%/host", "Host") { IsEnabled = false }, 
                new RcParamViewModel("log/push/dest/%D%/files", "Destination Files") { IsEnabled = false }, 
                new RcParamViewModel("log/%F%/name/pre", "File Prefix") { IsEnabled = false }, 
                new RcParamViewModel("out/elm/cur/file/%F%", "Elevation Mask") { IsEnabled = false }, 
                new RcParamViewModel("log/imp", "Implicit Management") { IsEnabled = false }, 
                new RcParamViewModel("log/rot/rmold", "Oldest File Removal") { IsEnabled = false }, 
                new RcParamViewModel("log/push/mode", "Push Mode") { IsEnabled = false }, 
                new RcParamViewModel("log/rot/mode", "Rotation Mode") { IsEnabled = false }
            };

        /// <summary>
        /// Gets the antenna id.
        /// </summary>
        public IParamModel AntennaId { get; private set; } = new StringListParamViewModel("ref/ant/id", "Antenna Id");

        /// <summary>
        /// Gets the cartesian coordinates.
        /// </summary>
        public IParamModel CartesianCoordinates { get; private set; } = new CartesianPositionViewModel("/par/ref/pos/gps/xyz");

        /// <summary>
        /// Five header strings on the receiver, read and written as one packet and exchanged with
        /// the rest of the class as a key/value dictionary.
        /// </summary>
        private readonly String128ArrayPacketViewModel _headers = new String128ArrayPacketViewModel(
                                                                  new ParamsPacketModel(
                                                                      new IParamModel[]
                                                                          {
                                                                              new ParamModel("timing/cggtts/hdrs/0"), 
                                                                              new ParamModel("timing/cggtts/hdrs/1"), 
                                                                              new ParamModel("timing/cggtts/hdrs/2"), 
                                                                              new ParamModel("timing/cggtts/hdrs/3"), 
                                                                              new ParamModel("timing/cggtts/hdrs/4"), 
                                                                          }));

        /// <summary>
        /// Gets the lab data.
        /// </summary>
        public LabDataViewModel LabData { get; } = new LabDataViewModel();

        /// <summary>
        /// Gets the int delays.
        /// </summary>
        public DoubleChangableValue[] IntDelays { get; } =
            {
                new DoubleChangableValue("GPSL1"), 
                new DoubleChangableValue("GPSL2"), 
                new DoubleChangableValue("GLOL1"), 
                new DoubleChangableValue("GLOL2"), 
                new DoubleChangableValue("GALE1"), 
                new DoubleChangableValue("GALE5a"), 
                new DoubleChangableValue("BDSB1I"), 
                new DoubleChangableValue("BDSB2I"), 
            };

        /// <summary>
        /// Gets or sets the cab dly.
        /// </summary>
        public DoubleChangableValue CabDly { get; set; } = new DoubleChangableValue("CABDLY");

        /// <summary>
        /// Gets or sets the ref dly.
        /// </summary>
        public DoubleChangableValue RefDly { get; set; } = new DoubleChangableValue("REFDLY");

        /// <summary>
        /// The raise property changed.
        /// </summary>
        /// <param name="propertyName">
        /// The property name.
        /// </param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // Fires only when a handler is attached. The setters raise it every time, even when
            // the value does not change.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
