using System;
using System.Threading;
using System.Threading.Tasks.Dataflow;
using Utilities;

namespace Communication.Radio
{
    /// <summary>
    /// XMODEM engine (checksum, CRC and 1K blocks) over a communication session, and the base of
    /// the DTP transfers. One instance runs one transfer. The session's bytes are fed one buffer
    /// at a time to PortDataReceived; the sending thread blocks on _waitForResponseFromReceiver
    /// until a reply (or an abort) releases it, and Receive blocks on _receiverUserBlock until the
    /// transfer ends.
    /// </summary>
    public abstract class XmodemFullDotNet : IDtp
    {
        public const byte SOH = 0x01;
        public const byte STX = 0x02;
        public const byte EOT = 0x04;
        public const byte ACK = 0x06;
        public const byte NAK = 0x15;
        public const byte CAN = 0x18;
        /// <summary>'C': a CRC receiver asks for the transfer to start.</summary>
        public const byte CrcRequest = 0x43;

        /// <summary>A receiver asks to start every 10 s for a minute, so wait that long.</summary>
        private const int SenderInitiationTimeoutMillisec = 60000;
        private const int SenderResponseTimeoutMillisec = 20000;

        protected readonly ICommunicationSession _session;
        protected readonly Variants _variant;
        protected readonly Crc16 _crc = new Crc16();
        protected readonly byte _paddingByte;
        protected readonly byte _endOfFileByteToSend;

        protected volatile States _currentState;
        protected byte[] _bytesToParse = new byte[0];
        protected byte[] _remainder = new byte[0];
        protected byte[] _dataPacketReceived = new byte[0];
        protected byte[] _dataPacketToSend = new byte[0];
        protected byte[] _errorCheck = new byte[0];
        /// <summary>A whole outgoing frame filled with the padding byte; data packets start from it.</summary>
        protected byte[] _senderDataPacketMasterTemplate = new byte[0];
        protected int _dataPacketNumBytesStored;
        /// <summary>Data bytes in one block: 128, 1024, or the DTP block size.</summary>
        protected int _expectedDataPacketSize;
        protected int _numCancellationBytesToSend;
        protected int _numUserDataBytesAddedToCurrentPacket;
        /// <summary>Byte a receiver sends to ask for the transfer: NAK for the checksum, 'C' for CRC.</summary>
        protected byte _fileInitiationByteToSend;
        protected byte _blockNumToSend = 1;
        protected volatile bool _endOfFileAcknowledgementReceived;
        protected bool _expectingFirstPacket;
        protected bool _lastSendBlock;
        protected volatile bool _packetSuccessfullySent;
        protected volatile bool _terminateSend;
        protected bool _validPacketReceived;
        protected System.IO.Stream _allDataReceivedBuffer;
        protected readonly Observable<int> _loadedMonitor = new Observable<int>();
        protected Timer _receiverFileInitiationTimer;
        protected Timer _receiverNakWatchdog;
        protected readonly ManualResetEvent _receiverUserBlock = new ManualResetEvent(false);
        protected readonly ManualResetEvent _waitForResponseFromReceiver = new ManualResetEvent(false);
        protected volatile TerminationReasonEnum _terminationReason;

        private readonly ActionBlock<byte[]> _portReader;
        private readonly IDisposable _sessionLink;
        private readonly object _dispatchLocker = new object();
        private int _dispatchThreadId;
        private bool _releaseSenderPending;
        private Timer _senderWatchdog;
        private byte _blockNumExpected = 1;
        private byte _blockNumReceived;
        private byte _blockNumComplementReceived;
        private int _cancellationBytesReceived;
        private int _fileInitiationsSent;
        private int _naksSent;
        private int _totalUserDataBytesSent;
        private bool _disposed;

        /// <summary>
        /// Takes over the session's received data (the other consumers get it back on Dispose).
        /// A start request that comes before Send is kept.
        /// </summary>
        protected XmodemFullDotNet(ICommunicationSession session, Variants variant, byte paddingByte, byte endOfFileByteToSend)
        {
            _session = session;
            _variant = variant;
            _paddingByte = paddingByte;
            _endOfFileByteToSend = endOfFileByteToSend;
            _expectedDataPacketSize = variant == Variants.XModem1K ? 1024 : 128;
            _numCancellationBytesToSend = 2;
            _currentState = States.SenderAwaitingFileInitiation;
            DefineDataPacketTemplate();
            _portReader = new ActionBlock<byte[]>(data => Dispatch(data));
            _sessionLink = _session.LinkConsumer(_portReader);
        }

        #region Properties

        public int MaxSenderRetries { get; protected set; } = 10;

        public int SenderConsecutiveRetryAttempts { get; protected set; }

        /// <summary>Consecutive CAN bytes that cancel the transfer; 0 turns detection off.</summary>
        public int NumCancellationBytesRequired { get; protected set; } = 2;

        /// <summary>Silence after which the receiving side sends NAK again.</summary>
        public int ReceiverTimeoutMillisec { get; protected set; } = 10000;

        /// <summary>User bytes acknowledged by the receiver; each change is reported to the observers.</summary>
        public int TotalUserDataBytesSent
        {
            get { return _totalUserDataBytesSent; }
            protected set
            {
                _totalUserDataBytesSent = value;
                _loadedMonitor.Notify(value);
            }
        }

        /// <summary>User bytes handed to AddToOutboundPacket so far.</summary>
        public int TotalUserDataBytesPacketized { get; protected set; }

        public virtual int TotalDataBytesReceived { get; protected set; }

        public string Error { get; protected set; } = string.Empty;

        public TerminationReasonEnum TerminationReason
        {
            get { return _terminationReason; }
        }

        #endregion

        #region Sending

        /// <summary>
        /// Waits for the receiver to ask for the file, then, when data is given, sends it all and
        /// ends the file. Returns the user bytes acknowledged.
        /// </summary>
        public virtual int Send(byte[] dataToSend = null)
        {
            if (!_terminateSend)
            {
                ArmSenderWatchdog(SenderInitiationTimeoutMillisec);
                _waitForResponseFromReceiver.WaitOne();
            }
            if (_terminateSend)
                return TotalUserDataBytesSent;
            // Later start requests are only checked for a cancel.
            _currentState = States.SenderAlertForPossibleCancellation;
            ResetReceiverStillAliveWatchdog();
            if (dataToSend != null)
            {
                AddToOutboundPacket(dataToSend);
                EndFile();
            }
            return TotalUserDataBytesSent;
        }

        /// <summary>
        /// Adds the bytes to the outbound packet. A full packet is sent only when more bytes need
        /// room, so EndFile always has the last one to send.
        /// </summary>
        public virtual int AddToOutboundPacket(byte[] bytes)
        {
            TotalUserDataBytesPacketized += bytes.Length;
            var offset = 0;
            while (offset < bytes.Length && !_terminateSend)
            {
                if (_numUserDataBytesAddedToCurrentPacket == _dataPacketToSend.Length)
                {
                    _packetSuccessfullySent = false;
                    TransmitPacket();
                    if (!_packetSuccessfullySent || _terminateSend)
                    {
                        StopOnFailedPacket();
                        break;
                    }
                    TotalUserDataBytesSent += _numUserDataBytesAddedToCurrentPacket;
                    CreateDataToSend();
                    _numUserDataBytesAddedToCurrentPacket = 0;
                }
                var count = Math.Min(bytes.Length - offset, _dataPacketToSend.Length - _numUserDataBytesAddedToCurrentPacket);
                Array.Copy(bytes, offset, _dataPacketToSend, _numUserDataBytesAddedToCurrentPacket, count);
                _numUserDataBytesAddedToCurrentPacket += count;
                offset += count;
            }
            return _numUserDataBytesAddedToCurrentPacket;
        }

        /// <summary>
        /// Sends the padded last packet, then the end-of-file byte until the receiver acknowledges
        /// it. Returns the user bytes of the last packet.
        /// </summary>
        public virtual int EndFile()
        {
            _lastSendBlock = true;
            var lastPacketBytes = _numUserDataBytesAddedToCurrentPacket;
            if (lastPacketBytes > 0 && !_terminateSend)
            {
                _packetSuccessfullySent = false;
                TransmitPacket();
                if (_packetSuccessfullySent && !_terminateSend)
                    TotalUserDataBytesSent += lastPacketBytes;
                else
                    StopOnFailedPacket();
            }

            SenderConsecutiveRetryAttempts = 0;
            while (!_endOfFileAcknowledgementReceived && !_terminateSend && SenderConsecutiveRetryAttempts < MaxSenderRetries)
            {
                _waitForResponseFromReceiver.Reset();
                _currentState = States.SenderAwaitingEndOfFileConfirmation;
                _session.Send(new[] {_endOfFileByteToSend});
                _waitForResponseFromReceiver.WaitOne();
            }

            if (_endOfFileAcknowledgementReceived)
            {
                _terminationReason = TerminationReasonEnum.EndOfFile;
                _currentState = States.SenderAlertForPossibleCancellation;
                StopSenderWatchdog();
            }
            else
            {
                StopOnFailedPacket();
            }
            return lastPacketBytes;
        }

        /// <summary>
        /// Sends the current packet until the receiver acknowledges it, the retries run out or the
        /// transfer is terminated.
        /// </summary>
        protected abstract void TransmitPacket();

        /// <summary>
        /// A packet that was not acknowledged ends the transfer, unless an abort already gave the
        /// reason.
        /// </summary>
        private void StopOnFailedPacket()
        {
            if (_terminateSend)
                return;
            _terminationReason = TerminationReasonEnum.TooManyRetries;
            Error = "The receiver did not acknowledge the data after " + MaxSenderRetries + " tries";
            Abort();
        }

        #endregion

        #region Receiving

        /// <summary>
        /// Asks the sender for the file every ReceiverTimeoutMillisec and stores the blocks in the
        /// stream until the transfer ends.
        /// </summary>
        public virtual TerminationReasonEnum Receive(System.IO.Stream allDataReceivedBuffer = null)
        {
            _allDataReceivedBuffer = allDataReceivedBuffer;
            _expectingFirstPacket = true;
            FileInitiation();
            lock (_dispatchLocker)
            {
                // An error reply that came before the transfer started has already ended it.
                if (_terminateSend)
                    return _terminationReason;
                _currentState = States.ReceiverFileInitiation;
            }
            _receiverFileInitiationTimer = new Timer(SendFileInitiation, null, 0, ReceiverTimeoutMillisec);
            _receiverUserBlock.WaitOne();
            StopReceiverTimers();
            return _terminationReason;
        }

        private void SendFileInitiation(object notUsed)
        {
            if (_currentState != States.ReceiverFileInitiation)
                return;
            if (++_fileInitiationsSent > MaxSenderRetries)
            {
                _terminationReason = TerminationReasonEnum.FileInitiationTimeout;
                Error = "The sender did not start the transfer";
                Abort();
                _receiverUserBlock.Set();
                return;
            }
            _session.Send(new[] {_fileInitiationByteToSend});
        }

        /// <summary>
        /// XMODEM block parser: header (SOH or STX), block number, its complement, data, then the
        /// checksum or CRC. EOT ends the file.
        /// </summary>
        protected virtual void ReceiverPacketBuilder(byte[] freshBytes)
        {
            _bytesToParse = CombineArrays(_remainder, freshBytes);
            _remainder = new byte[0];
            var index = 0;
            while (index < _bytesToParse.Length)
            {
                var value = _bytesToParse[index];
                switch (_currentState)
                {
                    case States.ReceiverHeaderSearch:
                        index++;
                        if (value == EOT)
                        {
                            SendAck();
                            _terminationReason = TerminationReasonEnum.EndOfFile;
                            Abort();
                            _receiverUserBlock.Set();
                            return;
                        }
                        if (value == CAN)
                        {
                            if (DetectCancellation(new[] {value}))
                            {
                                _receiverUserBlock.Set();
                                return;
                            }
                            break;
                        }
                        if (value == SOH || value == STX)
                        {
                            _cancellationBytesReceived = 0;
                            _dataPacketReceived = new byte[value == STX ? 1024 : 128];
                            _dataPacketNumBytesStored = 0;
                            _errorCheck = new byte[0];
                            _currentState = States.ReceiverBlockNumSearch;
                        }
                        break;
                    case States.ReceiverBlockNumSearch:
                        _blockNumReceived = value;
                        index++;
                        _currentState = States.ReceiverBlockNumComplementSearch;
                        break;
                    case States.ReceiverBlockNumComplementSearch:
                        _blockNumComplementReceived = value;
                        index++;
                        _currentState = States.ReceiverDataBytesSearch;
                        break;
                    case States.ReceiverDataBytesSearch:
                        var count = Math.Min(_bytesToParse.Length - index, _dataPacketReceived.Length - _dataPacketNumBytesStored);
                        Array.Copy(_bytesToParse, index, _dataPacketReceived, _dataPacketNumBytesStored, count);
                        _dataPacketNumBytesStored += count;
                        index += count;
                        if (_dataPacketNumBytesStored == _dataPacketReceived.Length)
                            _currentState = States.ReceiverErrorCheckSearch;
                        break;
                    case States.ReceiverErrorCheckSearch:
                        _errorCheck = CombineArrays(_errorCheck, new[] {value});
                        index++;
                        if (_errorCheck.Length == (_variant == Variants.XModem ? 1 : 2))
                        {
                            _currentState = States.ReceiverHeaderSearch;
                            ValidatePacket();
                        }
                        break;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Stores and acknowledges the expected block; a repeat of the previous block is only
        /// acknowledged, anything else is refused with NAK.
        /// </summary>
        protected virtual void ValidatePacket()
        {
            _validPacketReceived = false;
            if ((byte) (_blockNumReceived ^ _blockNumComplementReceived) != 0xFF)
            {
                SendNak();
                return;
            }
            if (!_expectingFirstPacket && _blockNumReceived == (byte) (_blockNumExpected - 1))
            {
                SendAck();
                return;
            }
            if (_blockNumReceived != _blockNumExpected || !ValidateChecksum())
            {
                SendNak();
                return;
            }
            _blockNumExpected++;
            _expectingFirstPacket = false;
            _validPacketReceived = true;
            if (_allDataReceivedBuffer != null)
            {
                _allDataReceivedBuffer.Write(_dataPacketReceived, 0, _dataPacketReceived.Length);
                _allDataReceivedBuffer.Flush();
            }
            TotalDataBytesReceived += _dataPacketReceived.Length;
            SendAck();
        }

        protected virtual bool ValidateChecksum()
        {
            if (_variant == Variants.XModem)
                return _errorCheck[0] == CheckSum(_dataPacketReceived);
            var crc = UShortToBytes(_crc.ComputeChecksum(_dataPacketReceived));
            return _errorCheck[0] == crc[0] && _errorCheck[1] == crc[1];
        }

        /// <summary>
        /// Runs on the NAK watchdog while receiving: asks for the block again, and gives up after
        /// MaxSenderRetries silent periods.
        /// </summary>
        protected virtual void NakNag(object notUsed)
        {
            if (++_naksSent > MaxSenderRetries)
            {
                _terminationReason = TerminationReasonEnum.TooManyRetries;
                Error = "The sender stopped sending";
                Abort();
                _receiverUserBlock.Set();
                return;
            }
            SendNak();
        }

        /// <summary>
        /// A checksum receiver starts the transfer with NAK, a CRC receiver with 'C'.
        /// </summary>
        protected virtual void FileInitiation()
        {
            _fileInitiationByteToSend = _variant == Variants.XModem ? NAK : CrcRequest;
        }

        #endregion

        #region Received data

        /// <summary>
        /// Handles one buffer from the session according to the current state.
        /// </summary>
        protected virtual void PortDataReceived(byte[] recv)
        {
            if (recv.Length == 0)
                return;

            switch (_currentState)
            {
                case States.ReceiverFileInitiation:
                    if (_receiverFileInitiationTimer != null)
                        _receiverFileInitiationTimer.Change(-1, -1);
                    if (_receiverNakWatchdog == null)
                        _receiverNakWatchdog = new Timer(NakNag, null, ReceiverTimeoutMillisec, ReceiverTimeoutMillisec);
                    else
                        _receiverNakWatchdog.Change(ReceiverTimeoutMillisec, ReceiverTimeoutMillisec);
                    _currentState = States.ReceiverHeaderSearch;
                    ReceiverPacketBuilder(recv);
                    break;

                case States.ReceiverHeaderSearch:
                case States.ReceiverBlockNumSearch:
                case States.ReceiverBlockNumComplementSearch:
                case States.ReceiverDataBytesSearch:
                case States.ReceiverErrorCheckSearch:
                    ResetNakWatchdog();
                    ReceiverPacketBuilder(recv);
                    break;

                case States.SenderAwaitingFileInitiation:
                    ResetReceiverStillAliveWatchdog();
                    if (Array.IndexOf(recv, NAK) > -1 || Array.IndexOf(recv, CrcRequest) > -1)
                    {
                        _waitForResponseFromReceiver.Set();
                        break;
                    }
                    DetectCancellation(recv);
                    break;

                case States.SenderPacketSent:
                    ResetReceiverStillAliveWatchdog();
                    if (Array.IndexOf(recv, ACK) > -1)
                    {
                        ResetSenderPacketResponseWatchdog();
                        SenderConsecutiveRetryAttempts = 0;
                        _packetSuccessfullySent = true;
                        _blockNumToSend++;
                        _waitForResponseFromReceiver.Set();
                    }
                    else if (Array.IndexOf(recv, NAK) > -1)
                    {
                        ResetSenderPacketResponseWatchdog();
                        SenderConsecutiveRetryAttempts++;
                        _waitForResponseFromReceiver.Set();
                    }
                    else
                    {
                        DetectCancellation(recv);
                    }
                    break;

                case States.SenderAlertForPossibleCancellation:
                    ResetReceiverStillAliveWatchdog();
                    DetectCancellation(recv);
                    break;

                case States.SenderAwaitingEndOfFileConfirmation:
                    ResetReceiverStillAliveWatchdog();
                    if (Array.IndexOf(recv, ACK) > -1)
                    {
                        _endOfFileAcknowledgementReceived = true;
                        _waitForResponseFromReceiver.Set();
                    }
                    else if (Array.IndexOf(recv, NAK) > -1)
                    {
                        SenderConsecutiveRetryAttempts++;
                        _waitForResponseFromReceiver.Set();
                    }
                    else
                    {
                        DetectCancellation(recv);
                    }
                    break;
            }
        }

        /// <summary>
        /// NumCancellationBytesRequired CAN bytes in a row, possibly over several buffers, abort the
        /// transfer.
        /// </summary>
        protected virtual bool DetectCancellation(byte[] recv)
        {
            if (NumCancellationBytesRequired <= 0)
                return false;
            foreach (var value in recv)
            {
                _cancellationBytesReceived = value == CAN ? _cancellationBytesReceived + 1 : 0;
                if (_cancellationBytesReceived < NumCancellationBytesRequired)
                    continue;
                _terminationReason = TerminationReasonEnum.CancelNotificationReceived;
                Error = "File transfer was cancelled by the receiver";
                Abort();
                return true;
            }
            return false;
        }

        #endregion

        #region Cancel

        public virtual void SendCancelByte()
        {
            var cancel = new byte[_numCancellationBytesToSend];
            for (var i = 0; i < cancel.Length; i++)
                cancel[i] = CAN;
            _session.Send(cancel);
        }

        /// <summary>
        /// Tells the other side with CAN bytes and stops both directions; Error stays empty.
        /// </summary>
        public virtual void CancelFileTransfer()
        {
            _terminationReason = TerminationReasonEnum.UserCancelled;
            Error = string.Empty;
            SendCancelByte();
            Abort();
            _receiverUserBlock.Set();
        }

        /// <summary>
        /// Stops the transfer: the send loops end and a waiting sender is released (after the
        /// current buffer is handled, so the reason and Error set there are seen). The caller sets
        /// the reason; a waiting Receive is released by the caller too.
        /// </summary>
        protected void Abort()
        {
            _terminateSend = true;
            StopReceiverTimers();
            if (_dispatchThreadId == Thread.CurrentThread.ManagedThreadId)
                _releaseSenderPending = true;
            else
                SetEvent(_waitForResponseFromReceiver);
        }

        #endregion

        #region Helpers

        protected void SendAck()
        {
            _session.Send(new[] {ACK});
        }

        protected void SendNak()
        {
            _session.Send(new[] {NAK});
        }

        /// <summary>XMODEM checksum: the sum of the bytes, modulo 256.</summary>
        protected static byte CheckSum(byte[] bytes)
        {
            byte sum = 0;
            foreach (var value in bytes)
                sum += value;
            return sum;
        }

        /// <summary>High byte first, as XMODEM sends its CRC.</summary>
        protected static byte[] UShortToBytes(ushort value)
        {
            return new[] {(byte) (value >> 8), (byte) value};
        }

        protected static byte[] CombineArrays(byte[] first, byte[] second)
        {
            var result = new byte[first.Length + second.Length];
            Buffer.BlockCopy(first, 0, result, 0, first.Length);
            Buffer.BlockCopy(second, 0, result, first.Length, second.Length);
            return result;
        }

        protected void DefineDataPacketTemplate()
        {
            DefineDataPacketTemplateSize();
            for (var i = 0; i < _senderDataPacketMasterTemplate.Length; i++)
                _senderDataPacketMasterTemplate[i] = _paddingByte;
            CreateDataToSend();
        }

        /// <summary>
        /// Header, block number and its complement, the data, then one checksum byte or two CRC
        /// bytes.
        /// </summary>
        protected virtual void DefineDataPacketTemplateSize()
        {
            _senderDataPacketMasterTemplate = new byte[3 + _expectedDataPacketSize + (_variant == Variants.XModem ? 1 : 2)];
        }

        /// <summary>A fresh data packet, all padding.</summary>
        protected virtual void CreateDataToSend()
        {
            _dataPacketToSend = new byte[_expectedDataPacketSize];
            Array.Copy(_senderDataPacketMasterTemplate, 3, _dataPacketToSend, 0, _expectedDataPacketSize);
        }

        protected void ResetNakWatchdog()
        {
            _naksSent = 0;
            if (_receiverNakWatchdog != null)
                _receiverNakWatchdog.Change(ReceiverTimeoutMillisec, ReceiverTimeoutMillisec);
        }

        /// <summary>The receiver answered, so it gets the full response time again.</summary>
        protected void ResetReceiverStillAliveWatchdog()
        {
            ArmSenderWatchdog(SenderResponseTimeoutMillisec);
        }

        protected void ResetSenderPacketResponseWatchdog()
        {
            ArmSenderWatchdog(SenderResponseTimeoutMillisec);
        }

        private void ArmSenderWatchdog(int timeout)
        {
            lock (_dispatchLocker)
            {
                if (_disposed)
                    return;
                if (_senderWatchdog == null)
                    _senderWatchdog = new Timer(SenderTimeout, null, timeout, Timeout.Infinite);
                else
                    _senderWatchdog.Change(timeout, Timeout.Infinite);
            }
        }

        private void StopSenderWatchdog()
        {
            if (_senderWatchdog != null)
                _senderWatchdog.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// The receiver stayed silent: the transfer ends, or, when it has already ended, a sender
        /// still waiting is released.
        /// </summary>
        private void SenderTimeout(object notUsed)
        {
            if (!_terminateSend)
            {
                var initiation = _currentState == States.SenderAwaitingFileInitiation;
                _terminationReason = initiation ? TerminationReasonEnum.FileInitiationTimeout : TerminationReasonEnum.NoResponseFromReceiver;
                Error = initiation ? "The receiver did not ask for the file" : "No response from the receiver";
            }
            Abort();
        }

        private void StopReceiverTimers()
        {
            if (_receiverFileInitiationTimer != null)
                _receiverFileInitiationTimer.Change(Timeout.Infinite, Timeout.Infinite);
            if (_receiverNakWatchdog != null)
                _receiverNakWatchdog.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Buffers are handled one at a time. An Abort during one releases the waiting sender only
        /// after the buffer is done.
        /// </summary>
        private void Dispatch(byte[] data)
        {
            lock (_dispatchLocker)
            {
                _dispatchThreadId = Thread.CurrentThread.ManagedThreadId;
                try
                {
                    PortDataReceived(data);
                }
                catch (Exception ex)
                {
                    Logger.TraceError(ex);
                }
                finally
                {
                    _dispatchThreadId = 0;
                    if (_releaseSenderPending)
                    {
                        _releaseSenderPending = false;
                        SetEvent(_waitForResponseFromReceiver);
                    }
                }
            }
        }

        private static void SetEvent(EventWaitHandle handle)
        {
            try
            {
                handle.Set();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        #endregion

        public IDisposable Subscribe(IObserver<int> observer)
        {
            return _loadedMonitor.Subscribe(observer);
        }

        /// <summary>
        /// Gives the session's data back to its other consumers and stops the timers.
        /// </summary>
        public void Dispose()
        {
            lock (_dispatchLocker)
            {
                if (_disposed)
                    return;
                _disposed = true;
            }
            _sessionLink.Dispose();
            _portReader.Complete();
            if (_senderWatchdog != null)
                _senderWatchdog.Dispose();
            if (_receiverFileInitiationTimer != null)
                _receiverFileInitiationTimer.Dispose();
            if (_receiverNakWatchdog != null)
                _receiverNakWatchdog.Dispose();
            _terminateSend = true;
            SetEvent(_waitForResponseFromReceiver);
            SetEvent(_receiverUserBlock);
        }
    }
}
