using System.IO;
using System.Threading.Tasks;
using Communication;
using Communication.Gnss;
using Gnss;
using Gnss.Greis;

namespace Controllers.Receiver
{
    /// <summary>
    /// One file sent to or read from the receiver over DTP on a locked session: the GREIS command
    /// ("put" or "get", comment = the command name) starts the receiver's side, then the blocks
    /// go over the session.
    /// </summary>
    public class GnssFileTransfer : FileTransferProcessor
    {
        private readonly IGnssSession _session;
        private readonly string _command;
        private readonly byte[] _data;
        private readonly Stream _target;

        /// <summary>
        /// Sends data with the command (a "put").
        /// </summary>
        public GnssFileTransfer(IGnssSession session, int blockSize, string command, byte[] data)
            : base(session.ComnSession, blockSize, false, new DtpFactory())
        {
            _session = session;
            _command = command;
            _data = data;
            Length = data.Length;
        }

        /// <summary>
        /// Receives into target what the command (a "get") sends; length is the size expected.
        /// </summary>
        public GnssFileTransfer(IGnssSession session, int blockSize, string command, Stream target, int length)
            : base(session.ComnSession, blockSize, false, new DtpFactory())
        {
            _session = session;
            _command = command;
            _target = target;
            Length = length;
        }

        /// <summary>
        /// True when the whole file went over.
        /// </summary>
        public Task<bool> RunAsync()
        {
            return StartLoading();
        }

        public override void CancelFileTransfer()
        {
            Canceled = true;
            base.CancelFileTransfer();
        }

        protected override bool TransferFile(IDtp dtp)
        {
            var name = _command.Substring(0, _command.IndexOf(','));
            _session.Send(new GreisCommand(GreisCommandType.put, name, _command).GetCommand);
            if (_data != null)
            {
                return dtp.Send(_data) == _data.Length && dtp.TerminationReason == TerminationReasonEnum.EndOfFile;
            }
            return dtp.Receive(_target) == TerminationReasonEnum.EndOfFile;
        }

        /// <summary>
        /// Plain DTP blocks of the given size.
        /// </summary>
        private sealed class DtpFactory : IAbstractDtpFactory
        {
            public IDtp CreateDtp(ICommunicationSession session, int blockSize, bool streamMode)
            {
                return streamMode ? new DTPStream(session, blockSize) : new DTP(session, blockSize);
            }
        }
    }
}
