/*
 * Connects a GNSS receiver transport to TPL Dataflow pipelines and runs command/reply exchanges
 * over it. Incoming chunks are flattened into raw items. Reply lines become line replies fed into
 * the inherited TargetBlock, and ConsumeChunk matches them against the replies the pending
 * GetReplyAsync call expects. Epoch items are wrapped, filtered and decoded for subscribers linked
 * through the Link*FilteredMessageBlock methods. Command lists are packed into batches bounded by
 * the channel's write block size, sent, awaited under a timeout, and unanswered commands are
 * requeued; the transport given at construction fixes the detect strategy, channel sizes and batch
 * cap.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Communication;
using Communication.Gnss;
using Communication.Transport;
using Gnss.Greis;
using DorvoTor;
using DorvoTor.Enums;
using DorvoTor.Interfaces;
using Utilities;
using Constants = Communication.Constants;

namespace Gnss
{
    /// <summary>
    /// Only one request's reply state (_taskCompletion, _waitingReplies, _readyReplies) exists at a
    /// time; starting a new request replaces it and cancels the previous one.
    /// </summary>
    public class GnssSession : Consumer<IGreisLineReply>, IGnssSession
    {
        #region private fields

        private readonly CommunicationSession<RawGnss> _session;

        /// <summary>
        /// Link handles kept so DestroyPipelines can take each dataflow link down.
        /// </summary>
        private readonly IDisposable _rawLinker;
        private readonly IDisposable _replyLinker;
        private readonly IDisposable _selfLinker;
        private readonly IDisposable _mesDecoderLinker;
        private readonly IDisposable _messLinker;
        private readonly IDisposable _unclaimedLinker;

        #region pipelines

        private readonly ISourceBlock<RawGnss> _rawGnss;
        private readonly TransformBlock<IGnssMessage, IGnssMessage> _messTransformBlock;
        private readonly TransformBlock<RawGnss, WrapGnssMessage> _messTransformer;
        private readonly StreamerSourceBlock _streamerSource;

        /// <summary>
        /// Handler passed to the chunk protocol at construction.
        /// </summary>
        private readonly GnssChunkHandler _chankHandler;

        #endregion

        /// <summary>
        /// Source for the StartPing loop; StopPing cancels it and clears the field.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Replies still expected, in send order; ConsumeChunk moves finished ones from the head
        /// into _readyReplies. Both queues are replaced by InitReading and read under _locker.
        /// </summary>
        private Queue<IGreisReply> _waitingReplies;
        private Queue<IGreisReply> _readyReplies;
        /// <summary>
        /// Counter used to give a Comment to commands that have none, so every batched command has
        /// a key for matching and requeueing; it keeps rising across calls.
        /// </summary>
        private int _comCount = 0;

        /// <summary>
        /// Commands of the current batch call keyed by Comment; when two commands share a Comment
        /// only the first is stored.
        /// </summary>
        private Dictionary<string, IGreisCommand> _waitingCommands;

        /// <summary>
        /// Completed by ConsumeChunk once no replies are waiting, or cancelled by the timeout or by
        /// the next InitReading.
        /// </summary>
        private TaskCompletionSource<bool> _taskCompletion;

        private IDetectStrategy _strategy;
        private bool _disposed;
        private bool _pipelineDestroyed;

        private double _lastDataTod;
        /// <summary>
        /// A batch closes once it holds more than this many replies, so at most 151 commands by
        /// default, or 41 when the constructor lowers the cap for baud-changeable transports.
        /// </summary>
        private readonly int _maxPacket = 150;
        /// <summary>
        /// Guards the reply state shared between ConsumeChunk and InitReading.
        /// </summary>
        private readonly object _locker = new object();

        #endregion


        #region Properties

        /// <summary>
        /// Handles returned by the three Link methods, grouped by the method that made them.
        /// </summary>
        public ObservableCollection<IDisposable> EpochLinks { get; } = new ObservableCollection<IDisposable>();
        public ObservableCollection<IDisposable> NonEpochLinks { get; } = new ObservableCollection<IDisposable>();
        public ObservableCollection<IDisposable> SpecLinks { get; } = new ObservableCollection<IDisposable>();
        
        public ISourceBlock<IGnssMessage> TelnerenRawSource => _streamerSource;
        public ChannelParams ChannelParams { get; private set; }

        public IGreisCommand[] BeforeCloseCommand { get; set; }

        private IDisposable _nullLinker;
        public UUID Uuid { get; private set; } = UUID.Random();

        public void SetStrategy(IDetectStrategy strategy)
        {
            _strategy = strategy;
        }

        private IGnssSessionManager _manager;

        #region ICommunicationSession

        public ICommunicationSession ComnSession => _session;

        public string Error { get; set; }

        public int PortBaudRate => _session.PortBaudRate;
        public string ChannelInfo => _session.ChannelInfo;

        public string RtChannelInfo => _session.Transport.RtChannelInfo;

        public void SetLogicalPort(char port)
        {
            _session.Transport.LogicalPort = port;
        }

        public int UserBaudRate => _session.UserBaudRate;

        /// <summary>
        /// Reports 0 for transports whose baud rate cannot be changed, otherwise the port's rate.
        /// </summary>
        public int RealSerialBaudRate
        {
            get
            {
                if(!_session.Transport.IsBaudRateChangable) return 0;
                return PortBaudRate;
            }
        }

        public bool RtsEnable => _session.RtsEnable;

        #endregion

        public string Model { get; set; }
        public string CurTerm { get; set; }
        public string Id { get; set; }
        public string Main { get; set; }
        public string Board { get; set; }
        public GnssSessionMode Mode { get; set; }
        public bool ClosedByUser { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Builds transport → chunk protocol → session, then links the reply chain and the epoch
        /// chain, and finally sets the strategy, channel sizes and batch cap from the same
        /// transport.
        /// </summary>
        public GnssSession(TransportBase transport)
        {
            _chankHandler = new GnssChunkHandler();
            var protocol = new ChunkProtocol<RawGnss>(_chankHandler);
            _session = new GnssCommunicationSession(transport, protocol);

            // Flattens each chunk into its RawGnss items.
            _rawGnss = new TransformManyBlock<IChunk<RawGnss>, RawGnss>(x => x?.Data);

            var linkOptions = new DataflowLinkOptions {PropagateCompletion = true};

            var replyBlock = new TransformBlock<RawGnss, GnssLineReply>(x => new GnssLineReply(x));

            _rawLinker = protocol.LinkConsumer(_rawGnss as ITargetBlock<IChunk<RawGnss>>);
            // Only Reply-type items go to the line-reply chain; PropagateCompletion carries
            // completion down each chain.
            _replyLinker = _rawGnss.LinkTo(replyBlock, linkOptions, x => x.Type == RawGnssType.Reply);

            // Epoch items are wrapped with their header and a copy of the body bytes.
            _messTransformer = new TransformBlock<RawGnss, WrapGnssMessage>(x => new WrapGnssMessage(x.Header, x.Body.ToArray()));
            _messLinker = _rawGnss.LinkTo(_messTransformer, new DataflowLinkOptions{PropagateCompletion = true}, x => x.Type == RawGnssType.Epochs);
            // Turns each wrapped message into the message it carries.
            _messTransformBlock = new TransformBlock<IGnssMessage, IGnssMessage>(x => x.GetWrappedMessage());

            // Only wrapped messages with an Id below 50 go on to the subscriber block. Links made on
            // TelnerenRawSource come before this one, so a streamer takes what its filter accepts.
            _mesDecoderLinker = _messTransformer.LinkTo(_messTransformBlock, new DataflowLinkOptions { PropagateCompletion = true }, x =>
            {
                var message = x as WrapGnssMessage;
                return message != null && message.Id < 50;
            });
            // What no link takes is dropped, so it cannot hold up the messages behind it.
            _unclaimedLinker = _messTransformer.LinkTo(DataflowBlock.NullTarget<WrapGnssMessage>());
            _streamerSource = new StreamerSourceBlock(_messTransformer);
            // Decoded messages with no subscriber yet are dropped too, not kept for a later link.
            _nullLinker = _messTransformBlock.LinkTo(DataflowBlock.NullTarget<IGnssMessage>());


            // Runs before TargetBlock is linked on the next line, which delivers line replies to
            // ConsumeChunk.
            InitActionBlock();
            _selfLinker = replyBlock.LinkTo(TargetBlock,linkOptions);


            SetStrategy(GetDetectStrategy(transport));
            ChannelParams = GetChannelParams(transport);

            // Baud-changeable transports get smaller batches (see _maxPacket).
            if (transport.IsBaudRateChangable) _maxPacket = 40;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Dataflow offers a message to links in the order they were made, so the catch-all
        /// NullTarget is removed, the consumer linked, and the NullTarget linked again to stay
        /// last. Otherwise it would swallow messages ahead of the new consumer.
        /// </summary>
        public IDisposable LinkFilteredMessageBlock(ITargetBlock<IGnssMessage> consumer,
            DataflowLinkOptions linkOptions,
            Predicate<IGnssMessage> predicate)
        {

            UnlinkNullLinker();
            var link = _messTransformBlock.LinkTo(consumer, linkOptions, predicate);
            SpecLinks.Add(link);
            _nullLinker =  _messTransformBlock.LinkTo(DataflowBlock.NullTarget<IGnssMessage>());

            return link ;
        }

        /// <summary>
        /// Same relinking as LinkFilteredMessageBlock; the handle is recorded in EpochLinks.
        /// </summary>
        public IDisposable LinkEpochFilteredMessageBlock(ITargetBlock<IGnssMessage> consumer,
            DataflowLinkOptions linkOptions,
            Predicate<IGnssMessage> predicate)
        {
            UnlinkNullLinker();
            var link = _messTransformBlock.LinkTo(consumer, linkOptions, predicate);
            EpochLinks.Add(link);
            _nullLinker = _messTransformBlock.LinkTo(DataflowBlock.NullTarget<IGnssMessage>());

            return link;
        }

        /// <summary>
        /// Same relinking as LinkFilteredMessageBlock; the handle is recorded in NonEpochLinks.
        /// </summary>
        public IDisposable LinkNonEpochFilteredMessageBlock(ITargetBlock<IGnssMessage> consumer,
            DataflowLinkOptions linkOptions,
            Predicate<IGnssMessage> predicate)
        {
            UnlinkNullLinker();
            var link = _messTransformBlock.LinkTo(consumer, linkOptions, predicate);
            NonEpochLinks.Add(link);
            _nullLinker = _messTransformBlock.LinkTo(DataflowBlock.NullTarget<IGnssMessage>());

            return link;
        }

        /// <summary>
        /// Removes the handle from the first of SpecLinks, EpochLinks, NonEpochLinks that holds it;
        /// a handle found in none is ignored.
        /// </summary>
        public void UnlinkMessageBlockAsync(IDisposable link)
        {
            if (SpecLinks.Contains(link))
            {
                SpecLinks.Remove(link);
            }
            else if (EpochLinks.Contains(link))
            {
                EpochLinks.Remove(link);
            }
            else if (NonEpochLinks.Contains(link))
            {
                NonEpochLinks.Remove(link);
            }
        }

        private void UnlinkNullLinker()
        {
            if (_nullLinker != null)
            {
                _nullLinker.Dispose();
                _nullLinker = null;
            }
        }


        /// <summary>
        /// Only Blt transports change; read block, buffer and write block all take bufSize, which
        /// then bounds later command batches.
        /// </summary>
        public void SetBufferSizeforOmegaBlt(int bufSize)
        {
            if (!ComnSession.Transport.IsBlt) return;

            ChannelParams.BlockSize = bufSize;
            ChannelParams.MaxBuffer = bufSize;
            ChannelParams.WriteBlockSize = bufSize;
        }

        /// <summary>
        /// Checked in order: non-raw TCP, then serial or FTDI, then FTDI-serial, else the default,
        /// so a transport matching two tests gets the first.
        /// </summary>
        private IDetectStrategy GetDetectStrategy(TransportBase transport)
        {
            if (transport is TcpTransport && !((TcpTransport) transport).Raw)
                return new TcpDetectStrategy(this);
            if (transport.IsSerial || transport.IsFtdi)
                return new SerialDetectStrategy(this);
            if (transport.IsFtdiSerial) return new FtdiDetectStrategy(this);
            return new DetectStrategy(this);
        }

        public async Task<bool> DetectDevice()
        {
            return await _strategy.DetectDevice();
        }

        public Task[] StartAsync()
        {
            return _session.StartAsync();
        }

        public bool TryBaudRate(int scanRate)
        {
            return _session.TryBaudRate(scanRate);
        }

        /// <summary>
        /// Repeats until the queue is empty: packs commands into one string, sends it, collects the
        /// ready replies and requeues commands whose replies did not finish.
        /// </summary>
        public async Task<IGreisReply[]> GetReplyAsync(IGreisCommand[] commands)
        {
            var readyReply = new List<IGreisReply>();
            var commandQueue = new ConcurrentQueue<IGreisCommand>(commands);
            var packetCount = 0;
            _waitingCommands = new Dictionary<string, IGreisCommand>();
            while (commandQueue.Count > 0)
            {
                var list = new List<GreisReply>();

                var commandString = string.Empty;

                // Peeks first so a command that does not fit stays queued for the next batch.
                while (commandQueue.TryPeek(out var com))
                {
                    if (string.IsNullOrEmpty(com.Comment)) com.Comment = (_comCount++).ToString();
                    // Strict fit test. With WriteBlockSize 100 and commands of 30 characters: 30,
                    // 60, 90 fit; 30+90=120 does not, so the batch closes with three.
                    if (com.GetCommand.Length + commandString.Length < ChannelParams.WriteBlockSize)
                    {
                        if (!commandQueue.TryDequeue(out com)) break;
                        commandString += com.GetCommand;
                        packetCount++;
                        list.Add(new GreisReply(com.Comment, com.IsList));
                        if (!string.IsNullOrEmpty(com.Comment) &&
                            !_waitingCommands.Keys.Contains(com.Comment)) _waitingCommands.Add(com.Comment, com);
                        if (list.Count > _maxPacket) break;
                    }
                    else
                    {
                        // A command that fits in no batch is sent alone. Once it is the string,
                        // its length is at least WriteBlockSize, so the next peek also fails the
                        // fit test and closes the batch.
                        if (!string.IsNullOrEmpty(commandString)) break;
                        commandString = com.GetCommand;
                        list.Add(new GreisReply(com.Comment, com.IsList));
                        if (!commandQueue.TryDequeue(out com)) break;
                    }
                }
                try
                {
                    if (!string.IsNullOrEmpty(commandString))
                    {
                        var reply = await GetReplyAsync(commandString, list.ToArray());
                        // Null means timeout or failure; the outer loop stops and only the replies
                        // gathered so far are returned, leaving queued commands unsent.
                        if (reply == null) break;

                        readyReply.AddRange(reply);

                        // Fewer replies than expected: commands whose reply never became ready go
                        // to the end of the queue, found by Comment, for a later batch.
                        if (reply.Length >= list.Count) continue;
                        foreach (var r in list.Where(r => !r.IsReady))
                            commandQueue.Enqueue(_waitingCommands[r.Comment]);
                    }
                }
                catch (Exception e)
                {
                    // The error is logged and the loop goes on with the commands still queued.
                    Logger.TraceError(e);
                }
            }

            return readyReply.ToArray();
        }

        /// <summary>
        /// Cancels any request still waiting, so its awaiting GetReplyAsync returns null, then
        /// installs fresh state for the new replies.
        /// </summary>
        private void InitReading(GreisReply[] replies)
        {
            lock (_locker)
            {
                if (_taskCompletion != null && !_taskCompletion.Task.IsCompleted)
                    _taskCompletion.TrySetCanceled();

                _taskCompletion = new TaskCompletionSource<bool>();
                _waitingReplies = new Queue<IGreisReply>(replies);
                _readyReplies = new Queue<IGreisReply>();
            }
        }

        public async Task<IGreisReply[]> GetReplyAsync(string command, string comment, int timeout, bool isList = false)
        {
            return await GetReplyAsync(command, new[] { new GreisReply(comment, isList) }, timeout);
        }
        /// <summary>
        /// Sends one command string and waits until every reply in replies is finished or the
        /// timeout passes; timeout 0 means the transport's ReadTimeout.
        /// </summary>
        public async Task<IGreisReply[]> GetReplyAsync(string command, GreisReply[] replies, int timeout = 0)
        {
            // Set up before Send so replies arriving at once find the queues in place.
            InitReading(replies);
            var localTimeout = timeout == 0 ? _session.Transport.ReadTimeout : timeout;
            Send(command);
            try
            {
                // After localTimeout milliseconds the token fires and cancels the completion,
                // which ends the await below.
                using (new CancellationTokenSource(localTimeout).Token.Register(() =>
                {
                    _taskCompletion.TrySetCanceled();
                }))
                {
                    await _taskCompletion.Task;
                    // Replies dropped by ConsumeChunk are absent, so the array can be shorter than
                    // replies.
                    return _readyReplies.ToArray();
                }
            }
            catch (TaskCanceledException e)
            {
                Logger.TraceError(e);
                return null;
            }
            catch (Exception e)
            {
                Logger.TraceError(e);
                _taskCompletion.TrySetException(e);
                return null;
            }
        }

        /// <summary>
        /// Null when the batch call returned no reply.
        /// </summary>
        public async Task<IGreisReply> GetSingleReplyAsync(IGreisCommand command)
        {
            var res = await GetReplyAsync(new[] {command});
            if (res == null || res.Length == 0) return null;

            return res[0];
        }

        public void Send(string command)
        {
            _session.Send(command);
        }

        /// <summary>
        /// Offers each line to the head waiting reply only; lines arriving with no request pending
        /// are ignored.
        /// </summary>
        public override void ConsumeChunk(IGreisLineReply data)
        {
            lock (_locker)
            {
                if (_taskCompletion == null || _waitingReplies.Count == 0) return;
                var reply = _waitingReplies.Peek();
                if (reply == null) return;
                // Accepted lines refresh _lastDataTod; the head moves to the ready queue once it
                // reports IsReady.
                var res = reply.TryAddValue(data);
                if (res)
                {
                    _lastDataTod = DateTime.UtcNow.TimeOfDay.TotalMilliseconds;
                    if (reply.IsReady)
                    {
                        _waitingReplies.Dequeue();
                        _readyReplies.Enqueue(reply);
                    }
                }
                else if (!res && !string.IsNullOrEmpty(data.Comment))
                {
                    // A rejected line whose comment belongs to any waiting reply drops the head,
                    // and the line is not offered to that reply. With waiting [A, B] and a line
                    // for B rejected by A, A is discarded and B becomes the head.
                    if (_waitingReplies.Any(w => w.Comment == data.Comment)) _waitingReplies.Dequeue();

                    _lastDataTod = DateTime.UtcNow.TimeOfDay.TotalMilliseconds;
                }
                // Completing here releases the await in GetReplyAsync.
                if (_waitingReplies.Count == 0) _taskCompletion.TrySetResult(true);
            }
        }

        /// <summary>
        /// Orders sessions by ChannelParams.BlockSize, larger first; a non-GnssSession argument
        /// returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as GnssSession;
            if (other == null) return 1;
            if (other.ChannelParams.BlockSize > ChannelParams.BlockSize) return 1;
            if (other.ChannelParams.BlockSize == ChannelParams.BlockSize) return 0;
            return -1;
        }

        /// <summary>
        /// Synchronous close: stops pinging, closes the session, tears down the pipelines and
        /// removes this session's tasks from the manager.
        /// </summary>
        public void Close()
        {
            StopPing();
            _session.Close();
            DestroyPipelines();
            _manager?.ClearSessionTasks(this);
        }

        public async Task CloseSessionAsync(bool closedByUser = true)
        {
            ClosedByUser = closedByUser;
            // Port restore and the user's closing commands run while the session is still open,
            // before it is closed.
            await _strategy.RestorePort();
            if(closedByUser && BeforeCloseCommand != null)
            {
                await GetReplyAsync(BeforeCloseCommand);
            }

            await _session.CloseSessionAsync();
            DestroyPipelines();
        }

        /// <summary>
        /// Chooses read/write block sizes by transport kind; serial and raw TCP keep the
        /// ChannelParams defaults.
        /// </summary>
        public ChannelParams GetChannelParams(TransportBase transport)
        {
            if (transport.IsSerial || transport.IsTcpRaw)
                return new ChannelParams();

            if (transport.IsBlt)
                return new ChannelParams
                {
                    BlockSize = Communication.Constants.BltBlockSize,
                    MaxBuffer = Communication.Constants.BltMaxBuffer,
                    WriteBlockSize = Communication.Constants.BltBlockSize
                };

            if (transport.IsFtdi)
            {
                // FTDI below 1,500,000 baud uses the default block size, faster FTDI the maximum.
                if (transport.PortBaudRate < 1500000)
                    return new ChannelParams()
                    {
                        BlockSize = Communication.Constants.DefaultBlockSize,
                        WriteBlockSize = Communication.Constants.DefaultBlockSize
                    };
                return new ChannelParams
                {
                    BlockSize = Communication.Constants.MaxBlockSize,
                    WriteBlockSize = Communication.Constants.MaxBlockSize
                };
            }

            if (transport.IsNewUsb)
                return new ChannelParams()
                {
                    BlockSize = Communication.Constants.MidBlockSize,
                    WriteBlockSize = Communication.Constants.MidBlockSize
                };
            return new ChannelParams
            {
                BlockSize = Communication.Constants.MaxBlockSize,
                WriteBlockSize = Communication.Constants.MaxBlockSize
            };
        }

        public bool PortMatch()
        {
            return _session.PortMatch();
        }
        /// <summary>
        /// Failures are not thrown: the trimmed message goes to Error and false is returned.
        /// </summary>
        public async Task<bool> ConfigureHandshake()
        {
            try
            {
                _session.ConfigureHandshake();
                await Task.Delay(50);
                return true;
            }
            catch (Exception e)
            {
                Error = e.Message.Trim();
                return false;
            }
        }

        /// <summary>
        /// Same pattern as ConfigureHandshake for the baud rate.
        /// </summary>
        public async Task<bool> ConfigureBaudRate()
        {
            try
            {
                _session.ConfigureBaudRate();
                await Task.Delay(50);
                return true;
            }
            catch (Exception e)
            {
                Error = e.Message.Trim();
                return false;
            }
        }

        /// <summary>
        /// Stops any earlier loop, then hands Ping to TaskUtilities.Run with a three-second span
        /// and a new token; the using disposes that source when the run ends.
        /// </summary>
        public async Task StartPing()
        {
            Logger.TraceInfo("Start ping ");
            StopPing();
            using (_cancellationTokenSource = new CancellationTokenSource())
            {
                try
                {
                    await TaskUtilities.Run(() =>
                    {
                        Ping();
                    },TimeSpan.FromSeconds(3), _cancellationTokenSource.Token);
                }
                catch (TaskCanceledException e)
                {
                    Logger.TraceError(e);
                }
                catch (Exception e)
                {
                    Logger.TraceError(e);
                }
            }
        }

        public void Ping()
        {
            // Queues a PingGnssTask with the manager once the transport has had no data for over
            // 2900 ms, just under the three-second span StartPing uses.
            if (Math.Abs(DateTime.UtcNow.TimeOfDay.TotalMilliseconds - ComnSession.Transport.LastDataTod) > 2900)
            {
                // No ping is queued while a command batch is still waiting for replies, nor before
                // the session has a manager.
                if (_waitingReplies != null && _waitingReplies.Count > 0) return;
                if (_manager == null) return;
                var taskWork = new PingGnssTask(this);
                _manager.AddTask(taskWork);
            }
        }

        /// <summary>
        /// Cancels the StartPing loop; the field is cleared so a later StartPing creates a new
        /// source.
        /// </summary>
        public void StopPing()
        {
            if (_cancellationTokenSource == null) return;
            Logger.TraceInfo("Start ping ");
            TaskUtilities.CancelToken(_cancellationTokenSource);
            _cancellationTokenSource = null;
        }

        public void SetManager(IGnssSessionManager manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// Runs once; later calls return at the flag. Links are disposed before the session.
        /// </summary>
        private void DestroyPipelines()
        {
            if (_pipelineDestroyed) return;
            _rawLinker?.Dispose();
            _messLinker?.Dispose();
            _replyLinker?.Dispose();
            _selfLinker?.Dispose();
            _messLinker?.Dispose();
            _mesDecoderLinker?.Dispose();
            _unclaimedLinker?.Dispose();
            _nullLinker?.Dispose();
            _session?.Dispose();
            _pipelineDestroyed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose can be called repeatedly; only the first call stops pinging and destroys the
        /// pipelines.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                if (_cancellationTokenSource != null) StopPing();

                DestroyPipelines();
            }

            _disposed = true;
        }

        #endregion

    }
}
