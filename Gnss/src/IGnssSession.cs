/*
 * Defines the contract for a session with one GNSS receiver. It covers the identity strings, the
 * working mode, and the exchange of GREIS commands for replies, either by command object or by
 * command text with a timeout. A session can also configure its handshake and baud rate, ping the
 * receiver, and pick a logical port. Incoming messages come out through TelnerenRawSource.
 * Consumers such as IndGyroStreamer and RawStreamer link to that source with their own filter, or
 * use the Link methods, which return an IDisposable for the link.
 */
using System;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Communication;
using Gnss.Greis;
using DorvoTor.Interfaces;
using Utilities;

namespace Gnss
{
    public interface IGnssSession : IDeviceSession, IDisposable
    {
        UUID Uuid { get; }
        ICommunicationSession ComnSession { get; }

        string Model { get; set; }
        string CurTerm { get; set; }
        string Id { get; set; }
        string Main { get; set; }
        string Board { get; set; }

        GnssSessionMode Mode { get; set; }
        ChannelParams ChannelParams { get; }

        Task CloseSessionAsync(bool closedByUser = true);

        Task<IGreisReply> GetSingleReplyAsync(IGreisCommand command);
        Task<IGreisReply[]> GetReplyAsync(IGreisCommand[] commands);
        Task<IGreisReply[]> GetReplyAsync(string command, string comment, int timeout, bool isList = false);
        Task<IGreisReply[]> GetReplyAsync(string command, GreisReply[] replies, int timeout);
        void Send(string command);

        Task<bool> ConfigureHandshake();
        Task<bool> ConfigureBaudRate();

        bool ClosedByUser { get; set; }
        void SetBufferSizeforOmegaBlt(int omegaBltBlock);
        int RealSerialBaudRate { get; }
        string RtChannelInfo { get; }
        ISourceBlock<IGnssMessage> TelnerenRawSource { get; }

        void SetLogicalPort(char port);
        Task StartPing();
        void StopPing();

        IGreisCommand[] BeforeCloseCommand { get; set; }

        IDisposable LinkFilteredMessageBlock(ITargetBlock<IGnssMessage> consumer,
            DataflowLinkOptions linkOptions, Predicate<IGnssMessage> predicate);

        /// <summary>
        /// Takes the IDisposable returned by one of the Link methods.
        /// </summary>
        void UnlinkMessageBlockAsync(IDisposable link);

        IDisposable LinkEpochFilteredMessageBlock(ITargetBlock<IGnssMessage> consumer, DataflowLinkOptions linkOptions,
            Predicate<IGnssMessage> predicate);

        IDisposable LinkNonEpochFilteredMessageBlock(ITargetBlock<IGnssMessage> consumer,
            DataflowLinkOptions dataflowLinkOptions, Predicate<IGnssMessage> predicate);

        /// <summary>
        /// Attaches the manager that owns this session.
        /// </summary>
        void SetManager(IGnssSessionManager manager);
    }
}
