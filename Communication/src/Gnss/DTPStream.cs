using System;
using System.Text;
using System.Threading;
using Communication.Radio;
using Utilities;

namespace Communication.Gnss
{
  /// <summary>
  /// Implements the data transfer protocol (DTP) file transfer, stream mode, in base class,
  /// thus adding blocking to file transfers.
  /// </summary>
  public class DTPStream : DTP
    {
    /// <summary>
    /// Contains the number of stream acknowledgements received from the GPS stream send method.
    /// </summary>
    int _ackNum;

    /// <summary>
    /// Constructor for DTP class protocol operations.
    /// </summary>
    /// <param name="session">Derivation of CommunicationSession, which is a communication link.</param>
    /// <param name="blockSize">Data block size in the range 100 to 1024.</param>
    /// <param name="paddingByte">Byte to pad data to blockSize</param>
    /// <param name="endOfFileByteToSend">Byte value to indicating last block being sent (EOF)</param>
    public DTPStream(ICommunicationSession session, int blockSize = 512, Byte paddingByte = 0, Byte endOfFileByteToSend = 0X03) :
      base(session, blockSize, paddingByte, endOfFileByteToSend)
      {
      Logger.TraceInfo("DTPStream constr");
      }

    /// <summary>
    /// Transmit a data packet to the receiver without waiting for a response.
    /// </summary>
    protected override void TransmitPacket()
    {
      // A user cancel sends the abort byte and blocks until the receiver's reply wakes the waiting
      // thread.
      if (_userCanceled)
        {
        CancelByUser(); 
        return;
        }

      // assume no ACK was received
      _packetSuccessfullySent = false;

      // check if this is the last block in the file transmission, second section of this if is for 
      // the case where the file size was an even multiple of the block size, so the last section 
      // was not over-sized
      var ordinal = _lastSendBlock ? LAST : ORDINAL;
      // On the last block the two header bytes carry the count of user bytes left in this packet
      // rather than the block number; only the low two bytes of the little-endian int are sent.
      var blockNumber = BitConverter.GetBytes((int)(_lastSendBlock ? (uint)(TotalUserDataBytesPacketized - TotalUserDataBytesSent)
                                                                                : _blockNum));
      // Frame layout is one header byte, two count bytes, then a full block of data, e.g. 512 + 3
      // = 515 bytes for the default block size.
      var dataToSend = new Byte[_blockSize+1+2];

      dataToSend[0] = ordinal;
      dataToSend[1] = blockNumber[0];
      dataToSend[2] = blockNumber[1];

      Array.Copy(_dataPacketToSend, 0, dataToSend, 3, _dataPacketToSend.Length);
      // Calculate the crc checksum of the block including the block header and cumulative into previous crcs 
      _lastCrc = _crc.ComputeChecksum (dataToSend, _lastCrc);
      var checkSum = BitConverter.GetBytes(_lastCrc);

      // Stream mode sends and moves on without waiting, so acknowledgements are counted later in
      // PortDataReceived against _blockNum.
      // _blockNum counts frames sent; the end of the transfer is detected when _ackNum catches up
      // with it.
      _blockNum++;

      _session.Send(dataToSend);

      // The state is switched before the checksum goes out so an ACK arriving while the rest of
      // the frame is still being written is judged in the right state.
      _currentState = _lastSendBlock ? States.SenderAwaitingEndOfFileConfirmation : States.SenderPacketSent;

      _session.Send (checkSum);  // 2 bytes

      _session.Send(new byte[] { EOB }); 

      _packetSuccessfullySent = true;
      }
  
    /// <summary>
    /// Serial port ReceivedData event handler
    /// </summary>
    /// <param name="recv">New data received from the attached transport link (serial, BT, USB)</param>
    protected override void PortDataReceived(byte[] recv)
      {
      // If the received buffer length is zero, simply return and ignore data
      if (recv.Length == 0)
        {
        return;
        }

      switch (_currentState)
        {
        // ============== Receiver Processing States ==============   


        // This is the command intiation for a file transfer from the receiving end of the file. The
        // receiver is sending <nak> to the transmitter and expecting the SOH to be sent from 
        // the transmitter.
        case States.ReceiverFileInitiation:

          // Disable the initiation timer if enabled
          if (_receiverFileInitiationTimer != null)
            {
            _receiverFileInitiationTimer.Change (-1, -1);
            }

          // Turn on the Nak watchdog
          if (_receiverNakWatchdog == null)
            {
            _receiverNakWatchdog = new Timer (NakNag, null, ReceiverTimeoutMillisec, ReceiverTimeoutMillisec);
            }
          else
            {
            _receiverNakWatchdog.Change (ReceiverTimeoutMillisec, ReceiverTimeoutMillisec);
            }

          // turn on block header detector, and parse the input data stream
          _currentState = States.ReceiverHeaderSearch;
          ReceiverPacketBuilder (recv);
          break;


        case States.ReceiverHeaderSearch:

        case States.ReceiverBlockNumSearch:

        case States.ReceiverBlockNumComplementSearch:

        case States.ReceiverDataBytesSearch:

        case States.ReceiverErrorCheckSearch:

          // A new data packet has arrived from the transmitter (sender), so reset the watchdog so we don't get a timeout
          ResetNakWatchdog ();
          ReceiverPacketBuilder (recv);
          break;


        // ============== Sender Processing States ==============       


        // waiting for the receiver to acknowledge that it is ready to receive a file. This will be a <nak>
        // character from the receiver
        case States.SenderAwaitingFileInitiation:

          // New data has been received from the other side, so reset the receiver still alive watchdog
          ResetReceiverStillAliveWatchdog ();

          if (Array.IndexOf (recv, NAK) > -1)
            {
            // Moving off the initiation state means later NAKs are no longer taken as a start
            // request.
            _currentState = States.SenderAlertForPossibleCancellation; // will stop Timeout watchdog ticks
            _waitForResponseFromReceiver.Set ();                 // kill the sender thread timeout
            break;
            }

          DetectCancellation(recv);
          break;

        case States.SenderAlertForPossibleCancellation: // used to detect extra data in the buffer at the end of a transmission

           ResetReceiverStillAliveWatchdog ();

           DetectCancellation (recv);
           break;

        // This is the core of the transmit logic where the transmitter is waiting for the management character <ack> or <nak>,
        // indicating that the packet was successfully received by the receiver or the packet should be resent.
        case States.SenderPacketSent:
        case States.SenderAwaitingEndOfFileConfirmation:

          ResetReceiverStillAliveWatchdog ();

          // check for ACK first
          if (Array.IndexOf (recv, ACK) > -1)
          {
            // Acknowledgements are only counted, not matched to a block; every ACK byte in the
            // buffer is counted.
            foreach (var b in recv)
              {
              if (b == ACK)
                {
                _ackNum++;
                }
              }

            // now look for panic retransmits while close to the end of the xmission. This   
            // occurs when the block transfer far exceeds the receiver speed, since
            // the serial driver can buffer many megabytes. This will block any nak that occurs
            // just before the last block acknowledgment is received due to slow transmit speed.
            if (_currentState == States.SenderAwaitingEndOfFileConfirmation &&
                _blockNum == _ackNum)
              {
              // All done - one last ack for eob block received
              _endOfFileAcknowledgementReceived = true;
              _waitForResponseFromReceiver.Set();

              Abort(); // Stops the thread
              return;
              }
            break;
            }
          // Check for a NAK
          else if (Array.IndexOf (recv, NAK) > -1)
            {
            // Stream mode cannot resend a block because the CRC has already moved on, so any NAK
            // ends the transfer; the first byte of the buffer is used as the reason code.
            Abort ();
            Error = GetAbortReason(recv[0]);
            _terminationReason = TerminationReasonEnum.TooManyRetries;
            return;
            }

          DetectCancellation(recv);

          break;
        } // switch
    }


    /// <summary>
    /// Send the end of file indicator to the receiver
    /// </summary>
    /// <returns>Total length of the outbound packet (without special characters for control</returns>
    public override int EndFile()
      {
      // Logged before sending so the block and ACK counts show how far the transfer got if the
      // wait below never returns.
      Logger.TraceInfo ("DTPStream EndFile  block num " + _blockNum.ToString() + " _ackNum " + _ackNum.ToString());

      _lastSendBlock = true;

      _waitForResponseFromReceiver.Reset();

      // An empty packet is not sent. A full packet is held back until more bytes need room, so a
      // file that fills its blocks exactly still ends with a full LAST frame.
      if(_numUserDataBytesAddedToCurrentPacket>0){
        TransmitPacket ();

        TotalUserDataBytesSent += _numUserDataBytesAddedToCurrentPacket;
      }

      // Set the next operating state to looking for the next packet header. There is no transition
      // at this point since the send of an EOT by the transmitter causes the serial port to issue a 
      // ReceivedData event. This causes the code to look immediately for an ACK from the receiver. The 
      // state looking for the packet header is there in case the transmitter (for some reason) fails
      // to send the EOT character after an ACK message.
      _currentState = States.SenderAwaitingEndOfFileConfirmation;

      // This waits with no timeout; only a final ACK, or whatever else sets the handle, releases
      // it.
      _waitForResponseFromReceiver.WaitOne();

      _terminationReason = _endOfFileAcknowledgementReceived ? TerminationReasonEnum.EndOfFile :
        TerminationReasonEnum.NoResponseFromReceiver;

      if (!_endOfFileAcknowledgementReceived)
      {
        Abort();
      }

      // Gives the byte count of the last packet, not the total sent.
      return _numUserDataBytesAddedToCurrentPacket;
      }
    }
  }
