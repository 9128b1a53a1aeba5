using System;
using Communication.Transport;

namespace Communication
{
    /// <summary>
    /// Numeric order may be stored or compared, so new reasons belong at the end.
    /// </summary>
    public enum TerminationReasonEnum
      {
      TransferStillActiveNotTerminated,
      UserCancelled,
      EndOfFile,
      FileInitiationTimeout,
      CancelNotificationReceived,
      TooManyRetries,
      NoResponseFromReceiver,
      StreamInvalidBlock
      };



    /// <summary>
    /// Interface for class that allows for xmodem file transfers, including CRC,
    /// conditionally supporting just one character for initiation of the xmodem
    /// session, and sending a single character to indicate no services are available.
    /// </summary>
    public interface IXModem
    {
        /// <summary>
        /// Entry method to the class for transferring files. Tell the object to start the transfer.
        /// </summary>
        /// <param name="dataToSend">Info to send to the receiver</param>
        int Send(byte[] dataToSend = null);

        int TotalUserDataBytesSent { get; }

        /// <summary>
        /// Send bytes buffered to XModem
        /// </summary>
        /// <returns>Total current packet length</returns>
        int AddToOutboundPacket(byte[] bytes);

        /// <summary>
        /// Stream has ended, (incompletely) fill this packet and send it
        /// </summary>
        /// <returns>Total size of the outbound packet, 0 if unclosed packet was empty</returns>
        int EndFile();

        int TotalDataBytesReceived { get; }
        
        /// <summary>
        /// Entry method to the class for receiving a file.
        /// </summary>
        /// <param name="allDataReceivedBuffer">Buffer to receive the data into</param>
        TerminationReasonEnum Receive(System.IO.Stream allDataReceivedBuffer = null);

        /// <summary>
        /// The reason why the session was terminated, if <see cref="Receive"/> returned a legit value.
        /// </summary>
        TerminationReasonEnum TerminationReason { get; }
    }

    /// <summary>
    /// Interface for class that allows for dtp file transfers
    /// </summary>
    public interface IDtp : IXModem, IObservable<int>, IDisposable
    {
        /// <summary>
        /// User wants to terminate the file transfer, will be ignored by the receiver side.
        /// </summary>
        void CancelFileTransfer ();

        /// <summary>
        /// Empty after a user cancel; otherwise holds the abort message or the device's error
        /// reply.
        /// </summary>
        string Error { get;}

        /// <summary>
        /// Sends the abort byte to the other side.
        /// </summary>
        void SendCancelByte ();
    }
}
