using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DorvoTor;
using DorvoTor.Enums;
using Gnss.Greis;
using static Gnss.GreisParamUtilities;
using Gnss.RcModels;
using LocalResources.Properties;
using NetInterfaces;
using Utilities;

namespace Gnss
{
    /// <summary>
    /// A GREIS receiver and all its sessions. Commands go through the session manager as tasks
    /// (one at a time per session); message streams are ordered on the session they are linked
    /// to. The model class (capabilities and command packs) comes from the model name, then from
    /// the board and ASIC the receiver reports.
    /// </summary>
    public partial class GnssReceiver : IRcModel
    {
        /// <summary>
        /// Log file ports of the receiver.
        /// </summary>
        private static readonly char[] LogPorts = { 'a', 'b', 'c', 'd', 'e' };

        private readonly IGnssSessionManager _manager = new GnssSessionManager();
        private readonly Dictionary<UUID, IGreisCommand[]> _beforeClose = new Dictionary<UUID, IGreisCommand[]>();
        private readonly Vendor _vendor;
        private bool _disposed;

        public GnssReceiver(string id, string model, Vendor vendor)
        {
            Id = id;
            Model = model;
            _vendor = vendor;
            StaticInfo = new RcSettings { ID = id, Model = model, Vendor = vendor };
            SpecificModel = SpecificModelCreator.Create(model);
            SetBoardProps();
        }

        public string Id { get; }

        public string Model { get; private set; }

        public RcSettings StaticInfo { get; set; }

        public ISpecificModel SpecificModel { get; private set; }

        public string Error { get; private set; }

        /// <summary>
        /// True while the receiver has a session.
        /// </summary>
        public bool Connected => _manager.SessionCount > 0;

        public ObservableCollection<TelnerenFile> TelnerenFiles { get; } = new ObservableCollection<TelnerenFile>();

        public PositionStreamer PositionStream { get; } = new PositionStreamer();

        public EpochStreamer EpochStream { get; set; } = new EpochStreamer();

        public NonEpochStreamer NonEpochStream { get; set; } = new NonEpochStreamer();

        #region sessions

        public IDisposable Subscribe(IObserver<SessionInfo[]> observer)
        {
            return _manager.Subscribe(observer);
        }

        /// <summary>
        /// The session joins the queue and is kept alive by its ping.
        /// </summary>
        public async Task AddSession(IGnssSession session)
        {
            await _manager.AddSession(session);
            if (_beforeClose.TryGetValue(session.Uuid, out var commands)) session.BeforeCloseCommand = commands;
            _ = session.StartPing();
        }

        /// <summary>
        /// Streams linked to the session are unlinked; the session itself is not closed.
        /// </summary>
        public async Task<IGnssSession> RemoveSession(UUID uuid)
        {
            var session = await _manager.RemoveSession(uuid);
            if (session != null) Detach(session);
            return session;
        }

        /// <summary>
        /// Stops the session's ping and unlinks the streams linked to it.
        /// </summary>
        private void Detach(IGnssSession session)
        {
            session.StopPing();
            foreach (var streamer in Streamers.Where(s => s.Session == session))
                streamer.Unlink();
        }

        /// <summary>
        /// Closes the session (with its before-close commands) and removes it.
        /// </summary>
        public async Task CloseSessionAsync(UUID uuid)
        {
            var session = _manager.GetSessionByUuid(uuid);
            if (session == null) return;
            await RemoveSession(uuid);
            await session.CloseSessionAsync();
        }

        /// <summary>
        /// Removes every session and closes its port at once, without before-close commands.
        /// </summary>
        public void DisconnectAll()
        {
            foreach (var session in _manager.SessionInfo.Select(i => _manager.GetSessionByUuid(i.Uuid)).Where(s => s != null))
            {
                _manager.RemoveSession(session.Uuid);
                Detach(session);
                session.Dispose();
            }
        }

        public async Task DisconnectAllAsync()
        {
            foreach (var info in _manager.SessionInfo)
                await CloseSessionAsync(info.Uuid);
        }

        public Task<IGnssSession> LockChannelAsync(UUID sessionUuid, GnssSessionMode mode)
        {
            return _manager.LockSessionAsync(sessionUuid, mode);
        }

        /// <summary>
        /// A free session, as long as another one is left for the commands; null otherwise.
        /// </summary>
        public IGnssSession GetChannelToLock()
        {
            return _manager.FreeSessionCount > 1 ? _manager.NextSession : null;
        }

        /// <summary>
        /// True when the sessions' channel reads in blocks below the default size (Bluetooth).
        /// </summary>
        public bool IsSmallBlock()
        {
            var session = _manager.NextSession;
            return session != null && session.ChannelParams.BlockSize < Communication.Constants.DefaultBlockSize;
        }

        public void SetBeforeCloseCommands(UUID uuid, IGreisCommand[] buildEm)
        {
            _beforeClose[uuid] = buildEm;
            var session = _manager.GetSessionByUuid(uuid);
            if (session != null) session.BeforeCloseCommand = buildEm;
        }

        public void ClearBeforeCloseCommands(UUID uuid)
        {
            _beforeClose.Remove(uuid);
            var session = _manager.GetSessionByUuid(uuid);
            if (session != null) session.BeforeCloseCommand = null;
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            DisconnectAll();
            _manager.Dispose();
        }

        #endregion

        #region commands

        /// <summary>
        /// Null when no session took the commands or none answered in time.
        /// </summary>
        public Task<IGreisReply[]> SendParamPackAsync(IGreisCommand[] commands)
        {
            return RunAsync(commands, Pq.ParamsList);
        }

        /// <summary>
        /// Empty on success, else the receiver's error text (or a timeout text).
        /// </summary>
        public async Task<string> SendSingleParam(GreisCommand command)
        {
            var reply = await RunSingleAsync(command);
            if (reply == null) return Resources.OperationTimeoutString;
            return reply.Ok ? string.Empty : (reply.Reply ?? string.Empty).Trim();
        }

        /// <summary>
        /// The printed value, or "error" when the receiver refused or did not answer.
        /// </summary>
        public async Task<string> PrintSingleParam(GreisCommand command)
        {
            var reply = await RunSingleAsync(command);
            return reply != null && reply.Ok ? Text(reply) : "error";
        }

        /// <summary>
        /// The raw message interval (ms); 0 when it cannot be read.
        /// </summary>
        public async Task<int> GetMsint()
        {
            return GreisParamUtilities.ParseMsIntReply(await SendParamPackAsync(GreisParamUtilities.GetMsint())).FirstOrDefault();
        }

        /// <summary>
        /// The interval (ms) the print command reads; 0 when it cannot be read.
        /// </summary>
        public async Task<int> GetMsint(GreisCommand command)
        {
            return ToInt(await PrintSingleParam(command));
        }

        public async Task<int> GetImuDevMsint()
        {
            return await GetMsint(Print("imu_dev_msint", "/par/imu/dev/msint"));
        }

        /// <summary>
        /// The messages the port outputs (GREIS "print,/par/out/dev/ser/a:on"), or "error".
        /// </summary>
        public async Task<string> GetPortOutputAsync(string port)
        {
            var reply = await RunSingleAsync(new GreisCommand(GreisCommandType.on, "port_out", "/par/out/" + port.Trim().Trim('/')));
            return reply != null && reply.Ok ? Text(reply) : "error";
        }

        #endregion

        #region receiver info

        /// <summary>
        /// Reads the identity (StaticInfoPacket) and the ASIC; a reported model other than the
        /// known one gets its own model class, then the board and ASIC are set on it.
        /// </summary>
        public async Task GetStaticInfoAsync()
        {
            var commands = SpecificModel.StaticInfoPacket.Concat(new[] { AsiqPacket }).ToArray();
            var replies = await SendParamPackAsync(commands);
            var info = RcUtils.GetStaticInfo(replies);
            if (string.IsNullOrEmpty(info.ID))
            {
                Error = Resources.OperationTimeoutString;
                return;
            }
            if (info.Vendor == Vendor.unknown) info.Vendor = _vendor;
            StaticInfo = info;
            if (!string.IsNullOrEmpty(info.Model) && info.Model != Model)
            {
                Model = info.Model;
                SpecificModel = SpecificModelCreator.Create(Model);
            }
            SpecificModel.Board = info.BoardVer;
            SpecificModel.Asiq = Value(replies, "asiq");
            SetBoardProps();
        }

        /// <summary>
        /// File count (reply "log_files") and what each log port records (replies "rec_a" ...):
        /// a port that records nothing, or did not answer, gets an empty value.
        /// </summary>
        public async Task<ReceiverInfoParams> GetInfoParamsAsync()
        {
            var replies = await SendParamPackAsync(SpecificModel.ParamInfoDataPacket);
            if (replies == null) return null;
            return new ReceiverInfoParams
            {
                FileCount = FileNames(Value(replies, "log_files")).Length,
                RecFiles = LogPorts.ToDictionary(p => p, p => OutputList(Value(replies, $"rec_{p}")))
            };
        }

        /// <summary>
        /// The interfaces of the model with the states the receiver reports.
        /// </summary>
        public async Task<IEnumerable<RcCommunInerface>> GetDeviceStatesAsync()
        {
            SpecificModel.UpdateCommunInterfaces(await SendParamPackAsync(SpecificModel.DevicesSendPack));
            return SpecificModel.CommunInerfaces;
        }

        /// <summary>
        /// The signal of each slot per system: "/par/sig/slots/gps" lists the slots' signals
        /// ("{CA,P1,P2}"); a system the receiver does not list keeps the default slots.
        /// </summary>
        public async Task<Dictionary<SatSystem, Dictionary<int, SignalFreq>>> GetSignalSlots()
        {
            var systems = SysSignalUtils.DefaultSignals.Keys.ToArray();
            var replies = await SendParamPackAsync(systems.Select(s => Print($"slots_{s}", $"/par/sig/slots/{s.ToString().ToLowerInvariant()}")).ToArray());
            return systems.ToDictionary(s => s, s =>
            {
                var names = RcUtils.ListParse(Value(replies, $"slots_{s}"));
                return names.Length == 0
                    ? new Dictionary<int, SignalFreq>(SysSignalUtils.DefaultSignals[s])
                    : names.Select((n, i) => new { n, i }).ToDictionary(x => x.i, x => new SignalFreq { Name = x.n });
            });
        }

        #endregion

        #region files

        /// <summary>
        /// Reads the names in /log; files whose name starts with '.' are hidden, files a log port
        /// is writing are Recording.
        /// </summary>
        public async Task<bool> GetFileList()
        {
            var reply = await RunSingleAsync(new GreisCommand(GreisCommandType.list, "log_files", "/log"));
            if (reply == null || !reply.Ok)
            {
                Error = reply == null ? Resources.OperationTimeoutString : Text(reply);
                return false;
            }
            var recording = await GetRecordingAsync();
            TelnerenFiles.Clear();
            foreach (var name in FileNames(Text(reply)))
                TelnerenFiles.Add(new TelnerenFile { Name = name, IsHidden = name.StartsWith(".", StringComparison.Ordinal), State = FileState(name, recording) });
            return true;
        }

        /// <summary>
        /// The first complete visible file; null when there is none.
        /// </summary>
        public TelnerenFile GetFileToDownLoad()
        {
            return TelnerenFiles.FirstOrDefault(f => f.State == TelnerenFileState.Fixed && !f.IsHidden);
        }

        public async Task<bool> UpdateRecording()
        {
            var recording = await GetRecordingAsync();
            if (recording == null) return false;
            foreach (var file in TelnerenFiles)
                file.State = FileState(file.Name, recording);
            return true;
        }

        /// <summary>
        /// The file each log port writes ("/par/log/a/name"); an empty value when it writes none.
        /// Null when no session answered.
        /// </summary>
        public async Task<Dictionary<char, string>> GetRecordingAsync()
        {
            var replies = await SendParamPackAsync(LogPorts.Select(p => Print($"log_name_{p}", $"/par/log/{p}/name")).ToArray());
            return replies == null ? null : LogPorts.ToDictionary(p => p, p => Value(replies, $"log_name_{p}") ?? string.Empty);
        }

        /// <summary>
        /// The file RTPK processes ("/par/rtpk/file"); empty when none.
        /// </summary>
        public async Task<RtpkStatus> GetRtpkStatusAsync()
        {
            var file = await PrintSingleParam(Print("rtpk_file", "/par/rtpk/file"));
            return new RtpkStatus { FileName = file == "error" ? string.Empty : file };
        }

        /// <summary>
        /// Latitude, longitude (degrees) and height of the reference ARP ("/par/ref/arp//geo");
        /// empty when it cannot be read.
        /// </summary>
        public async Task<double[]> GetRefArpParamsAsync()
        {
            var value = await PrintSingleParam(Print("ref_arp", "/par/ref/arp//geo"));
            return ParseUtils.ParseGeodeticCoordinats(value).Length == 0 ? new double[0] : ParseUtils.GetGeodeticCoordinats(value);
        }

        #endregion

        #region streams

        /// <summary>
        /// Links the streamer to a session and sends its Em there; false (and the streamer
        /// completed) when the receiver refused or there is no session.
        /// </summary>
        public async Task<bool> OrderMessages(IMessageStreamer streamer)
        {
            var session = _manager.NextSession;
            if (session == null || streamer.Em == null) return false;
            await streamer.LinkToSession(session);
            var replies = await RunAsync(streamer.Em, Pq.MesStream, session);
            if (replies != null && replies.Length == streamer.Em.Length && replies.All(r => r.Ok)) return true;
            await streamer.Complete();
            return false;
        }

        /// <summary>
        /// Sends the streamer's Dm on its session; the streamer stays linked until completed.
        /// </summary>
        public async Task DisableMessages(IMessageStreamer epochStream)
        {
            if (epochStream.Dm == null) return;
            await RunAsync(epochStream.Dm, Pq.MesStream, epochStream.Session);
        }

        public Task<bool> OrderPosMessages()
        {
            return OrderMessages(PositionStream);
        }

        /// <summary>
        /// The model's epoch messages (EpochMessages, DmEpochMessages).
        /// </summary>
        public Task<bool> OrderEpochMessages()
        {
            EpochStream.Em = SpecificModel.EpochMessages();
            EpochStream.Dm = SpecificModel.DmEpochMessages();
            return OrderMessages(EpochStream);
        }

        /// <summary>
        /// The messages set on NonEpochStream by its user.
        /// </summary>
        public Task<bool> OrderNonEpochMessages()
        {
            return OrderMessages(NonEpochStream);
        }

        private IEnumerable<MessageStreamerBase> Streamers => new MessageStreamerBase[] { PositionStream, EpochStream, NonEpochStream }.Where(s => s != null);

        #endregion

        #region helpers

        private static readonly GreisCommand AsiqPacket = Print("asiq", "/par/rcv/ver/asic");

        private async Task<IGreisReply[]> RunAsync(IGreisCommand[] commands, Pq priority, IGnssSession session = null)
        {
            if (commands == null || commands.Length == 0) return new IGreisReply[0];
            var task = new ReplyGnssTask(commands, priority, session);
            await _manager.AddTask(task);
            return task.Replies;
        }

        private async Task<IGreisReply> RunSingleAsync(IGreisCommand command)
        {
            var replies = await RunAsync(new[] { command }, Pq.ParamsSingle);
            return replies?.FirstOrDefault(r => r.Comment == command.Comment);
        }

        /// <summary>
        /// The reply's lines joined by ',' and trimmed of blanks and quotes.
        /// </summary>
        private static string Text(IGreisReply reply)
        {
            var lines = (reply.Reply ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join(",", lines.Select(l => l.Trim()).Where(l => l.Length > 0)).Trim('"');
        }

        /// <summary>
        /// Text of the Ok reply with this comment; null when it is missing or refused.
        /// </summary>
        private static string Value(IGreisReply[] replies, string comment)
        {
            var reply = replies?.FirstOrDefault(r => r != null && r.Comment == comment);
            return reply != null && reply.Ok ? Text(reply) : null;
        }

        /// <summary>
        /// "{a.jps,b.jps}" (or one name a line) to its names.
        /// </summary>
        private static string[] FileNames(string list)
        {
            return (list ?? string.Empty).Split(new[] { '{', '}', ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// "/par/out/dev/log/a={jps/RT={1,0}}" or "{jps/RT={1,0}}" to "{jps/RT={1,0}}"; an empty
        /// list, and no value, give "".
        /// </summary>
        private static string OutputList(string value)
        {
            if (value == null) return string.Empty;
            var brace = value.IndexOf('{');
            var list = brace < 0 ? value.Substring(value.IndexOf('=') + 1) : value.Substring(brace);
            return list.Trim() == "{}" ? string.Empty : list.Trim();
        }

        private static TelnerenFileState FileState(string name, Dictionary<char, string> recording)
        {
            return recording != null && recording.ContainsValue(name) ? TelnerenFileState.Recording : TelnerenFileState.Fixed;
        }

        #endregion
    }
}
