using System;
using System.IO;
using System.Text;
using System.Threading;
using Communication.Radio;
using Utilities;

namespace Communication.Gnss
    {
    /// <summary>
    /// Implements the data transfer protocol (DTP) file transfer 
    /// </summary>
    public class DTP : XmodemFullDotNet
        {
        /// <summary>
        /// Block numbers are ushort, so after 65535 they wrap to 0 on both sides, and matching
        /// still works.
        /// </summary>
        private ushort _blockDtpNumReceived;

        /// <summary>
        /// Tracks the current received data packet number when xmitting a file using the DTP protocol
        /// </summary>
        private ushort _blockDtpNumExpected;

        /// <summary>
        /// Signed, because a count of -1 in a LAST block means the transmitter has aborted.
        /// </summary>
        private short _lastBlockCount;
        public byte ORDINAL = 0X02;
        public byte EOB = 0X03;
        public byte LAST = 0X04;
        /// <summary>
        /// The same byte is both the abort request and the 0x23 "FLASH Write Error" reason code in
        /// GetAbortReason.
        /// </summary>
        public byte ABORT = 0X23;
        protected byte[] _numCountBytes; //2 bytes

        protected readonly int _blockSize;
        /// <summary>
        /// Running CRC over every frame; sender and receiver must start from the same value and
        /// stay in step block by block.
        /// </summary>
        protected ushort _lastCrc;
        protected uint _blockNum;

        protected bool _lastBlock;

        protected bool _userCanceled;

        #region Notifying properties

        private int _totalDataBytesReceived;
        public override int TotalDataBytesReceived
          {
          get
            {
            return _totalDataBytesReceived;
            }
          protected set
            {
            _totalDataBytesReceived = value;
            // Each change is pushed to the observers for progress reporting.
            _loadedMonitor.Notify(_totalDataBytesReceived);
            }
          }

        #endregion

        #region ForTesting
        private int _testCount = 0;
        #endregion

        /// <summary>
        /// Constructor for DTP class protocol operations.
        /// </summary>
        /// <param name="session">Derivation of CommunicationSession, which is a communication link.</param>
        /// <param name="blockSize">Data block size in the range 100 to 1024.</param>
        /// <param name="paddingByte">Byte to pad data to blockSize</param>
        /// <param name="endOfFileByteToSend">Byte value to indicating last block being sent (EOF)</param>
        public DTP(ICommunicationSession session, int blockSize = 512, byte paddingByte = 0, byte endOfFileByteToSend = 0X03) :
          base(session, Variants.XModemDtp, paddingByte, endOfFileByteToSend)
          {
          Logger.TraceInfo("DTP constr");
          // Every DTP block carries exactly blockSize data bytes; a short last block is padded and
          // its real length goes in the count field.
          _expectedDataPacketSize = blockSize;

          _blockSize = blockSize;

          DefineDataPacketTemplate();

          // A single ABORT byte is enough to cancel, unlike the repeated cancel bytes of XMODEM.
          _numCancellationBytesToSend = 1;

          MaxSenderRetries = 10;
          }


        /// <summary>
        /// Parser/packetizer for data received from host.
        /// </summary>
        /// <param name="freshBytes">New incoming Bytes</param>
        protected override void ReceiverPacketBuilder (byte[] freshBytes)
          {
          if (freshBytes.Length == 0)
            {
            return; // can't parse empty data
            }

          // Incoming data is appended to remainder left after each parsing iteration, 
          // but only if remainder and freshBytes are not empty 
          _bytesToParse = _remainder.Length == 0 ? freshBytes :
            _currentState == States.ReceiverHeaderSearch ? CombineArrays (_remainder, freshBytes) : freshBytes;

          var lastPacketHeaderIndex = 0;
          var startingByteToProcess = 0;

          // search until we find the starting sync byte for this packet

          while (startingByteToProcess < _bytesToParse.Length && lastPacketHeaderIndex < _bytesToParse.Length)
            {
            if(_currentState == States.ReceiverHeaderSearch){

            // Make sure all remainder bytes are processed.
            if(_remainder.Length!=0){
            _remainder = new byte[0];
            }

            // The transmitter detected a user cancel
            if(_bytesToParse[lastPacketHeaderIndex] == ABORT){
            AbortByTransmitter(TerminationReasonEnum.CancelNotificationReceived);
            return;
            }

            _validPacketReceived = false;
            // header was found, advance the state machine to the next state
            var headerByte = _bytesToParse[lastPacketHeaderIndex];

            // Bytes that are neither LAST nor ORDINAL are skipped.
            if (headerByte == LAST || headerByte == ORDINAL)
              {
              _currentState = States.ReceiverBlockNumSearch;

              _lastBlock = headerByte == LAST ? true : false;

              // start immediately with the block byte in this packet
              startingByteToProcess = lastPacketHeaderIndex + 1;

              // number of data count bytes that must be received 
              _numCountBytes = new byte[0];

              // continue to while() loop since there is more data to search in the _bytesToParse byte array 
              continue;
              }          // End of search for header
            lastPacketHeaderIndex++;
            }     // End of looking for ReceiverHeaderSearch

            // Harvest the two block number bytes
            if (_currentState == States.ReceiverBlockNumSearch)
              {
              // Count the number of stored bytes, until we get 2
              if(_numCountBytes.Length<2){
              _numCountBytes = CombineArrays (_numCountBytes, new [] { _bytesToParse [startingByteToProcess] });
              }

              // no need to loop for bytes - there will always be exactly 2
              if (_numCountBytes.Length >=2)
                {
                // found the data packet number, advance the state machine to the next state

                if(_lastBlock){
                  // Little-endian, matching BitConverter on the sending side.
                  _lastBlockCount = BitConverter.ToInt16(_numCountBytes,0);
                  }
                else{
                  _blockDtpNumReceived = BitConverter.ToUInt16(_numCountBytes, 0);
                  }

                // Skips past the second count byte; the first one was not stepped over before.
                startingByteToProcess += 1;
                _currentState = States.ReceiverDataBytesSearch;
                // A fresh buffer per frame, so bytes from a bad frame never mix into the next.
                _dataPacketReceived = new byte[_expectedDataPacketSize];
                _dataPacketNumBytesStored = 0;
                }
              else
                {
                startingByteToProcess++;
                }
              }
            else if(_currentState == States.ReceiverDataBytesSearch){
            // Number of bytes to store from this input to complete this data packet
            var numBytesToParse = _bytesToParse.Length - startingByteToProcess;
            var numBytesNeeded = _dataPacketReceived.Length - _dataPacketNumBytesStored;
            // Takes only what this frame still needs, e.g. 300 bytes buffered with 212 missing
            // stores 212 and leaves 88 for the CRC and EOB.
            var numBytesToStore = numBytesToParse >= numBytesNeeded ? numBytesNeeded : numBytesToParse;
            Array.Copy(_bytesToParse, startingByteToProcess, _dataPacketReceived, _dataPacketNumBytesStored,
              numBytesToStore);
            _dataPacketNumBytesStored += numBytesToStore;
            startingByteToProcess += numBytesToStore;

            // next state variable if the whole data block has arrived
            if (_dataPacketNumBytesStored >= _expectedDataPacketSize)
              {
              // A count of -1 in a LAST frame means the sender gave up, so the frame is dropped
              // without checking its CRC.
              if (_lastBlock && _lastBlockCount == -1)
                {
                Error = "Last block terminated";
                AbortByTransmitter(TerminationReasonEnum.CancelNotificationReceived);
                return;
                }

              // found the end of the data packet, advance the state machine to the next state
              _currentState = States.ReceiverErrorCheckSearch;
              _errorCheck = new byte[0];
              }
            } // end of DataBytesSearch
            else if(_currentState == States.ReceiverErrorCheckSearch){
            // error check byte search and store section. There will always be just two error check bytes
            if (_errorCheck.Length < 2)
              {
              _errorCheck = CombineArrays(_errorCheck, new[] { _bytesToParse[startingByteToProcess] });
              startingByteToProcess++;
              }

            // look for the EOB character
            else{
            // Moves to the EOB check without using up a byte, so the same byte is tested as EOB on
            // the next loop.
            _currentState = States.EobSearch;
            }
          } // end of ErrorCheckSearch state

          else if(_currentState == States.EobSearch){
          if(_bytesToParse[startingByteToProcess] == EOB){

            // EOB was found, advance the state machine to the header search state and
            // reset the packet received variable to null since a new packet will start
            // to be built next
            _currentState = States.ReceiverHeaderSearch;
            // A header search always begins just after the EOB, so any bytes after a full frame
            // are read as the next frame.
            lastPacketHeaderIndex = startingByteToProcess + 1;

           if(_userCanceled){
            AbortByReceiver(TerminationReasonEnum.UserCancelled);
            return;
            }

           // Validation runs only after EOB, so a frame whose end marker is missing is never
           // acknowledged.
           ValidatePacket();

            if(_validPacketReceived){
              if (_lastBlock)
                {
                // For the last frame only the real byte count is added, not the padding.
                TotalDataBytesReceived += _lastBlockCount;
                AbortByTransmitter(TerminationReasonEnum.EndOfFile);
                break;
                }
              else
                {
                TotalDataBytesReceived += _blockSize;
                }
              // Listeners will be notified
              }
            // Invalid packet and not last one received
            else
              {
              // After a bad frame the loop stops, so the rest of this buffer is discarded and the
              // sender's resend is awaited.
              break;
              }
          // end of processing of each new byte from the incoming parsing buffer
            } // end of EOB search and packet acceptance state
          // A damaged end byte rejects the block, so the sender resends it.
          else { _currentState = States.ReceiverHeaderSearch; SendNak(); break; }
          } // end of if loop
        } // end of while loop
      }  // end of ReceiverPacketBuilder


      /// <summary>
      /// Receiver asks transmitter to cancel via an ABORT charcter
      /// </summary>
      protected void CancelByUser()
      {
        Logger.TraceInfo(" DTP CancelByUser ");
        // Stops the watchdog timer
        _currentState = States.SenderAlertForPossibleCancellation;

        _waitForResponseFromReceiver.Reset();

        SendCancelByte();
        // Waits with no timeout for a reply to wake the sender thread.
        _waitForResponseFromReceiver.WaitOne();
        _terminationReason = TerminationReasonEnum.UserCancelled;
        Error = string.Empty;
      }

    /// <summary>
    /// Receiver aborts the transfer
    /// </summary>
    protected void AbortByReceiver(TerminationReasonEnum reason)
      {
        Logger.TraceInfo(" DTP AbortByReceiver " + reason.ToString());
        // Local teardown comes first, then the ABORT byte tells the other side.
        AbortByTransmitter(reason);

        SendCancelByte();
      }

      /// <summary>
      /// Cancel from transmitter received, set reason and exit ReceivedData processing and all threads
      /// </summary>
      private void AbortByTransmitter(TerminationReasonEnum reason)
        {
        Logger.TraceInfo (" DTP AbortByTransmitter " + reason.ToString());
        Abort ();
        _terminationReason = reason;
        _receiverUserBlock.Set (); 
        }

    /// <summary>
    /// Validate the header character, sequence number, checksum and end of block performed for each block
    /// in the transfer. Set the _validPacketReceived flag to false if there is a header
    /// mismatch, checksum mismatch or a sequence # mismatch.
    /// 
    /// This method is called once the entire data packet is loaded (and parsed).
    /// </summary>
    protected override void ValidatePacket()
        {
        // special case for stream mode, the last block is accepted regardless of its sequence number
        if (_blockDtpNumReceived == _blockDtpNumExpected || _lastBlock)
          {
          if (ValidateChecksum())
            {
            // The expected number goes up only on a good CRC, so a bad block is asked for again
            // under the same number.
            _blockDtpNumExpected += 1;

            _expectingFirstPacket = false;

            if (_allDataReceivedBuffer != null)
              {
              // The last block is written without its padding, e.g. a count of 100 writes 100 of
              // the 512 bytes.
              var numBytesToStore = _lastBlock ? _lastBlockCount : _dataPacketReceived.Length;

              _allDataReceivedBuffer.Write(_dataPacketReceived, 0, numBytesToStore);
              _allDataReceivedBuffer.Flush();
              }

            _validPacketReceived = true;

            SendAck();
            }
          // Bad checksum
          else
            {
            SendNak();
            _validPacketReceived = false;
            }
          }
        else if (!_expectingFirstPacket && _blockDtpNumReceived == _blockDtpNumExpected - 1)
          {
          // Missed ack from last packet, send it again
          SendAck();

          _validPacketReceived = false;
          }
        else
          {
          SendNak();

          _validPacketReceived = false;
          }
        }

      #region Overrides from XmodemFullDotNet

      protected override void CreateDataToSend()
        {
        _dataPacketToSend = new byte[_blockSize];
        }

      /// <summary>
      /// As each character is received into the serial port buffer, detect control characters.
      /// Based on the state machine's current state and if a packet transfer was initiated.
      /// </summary>
      /// <param name="recv"></param>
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
            // An error reply to the request ends the transfer at once.
            if (recv.Length > 1 && recv[0] == 'E' && recv[1] == 'R' && DetectCancellation(recv)) { _receiverUserBlock.Set(); break; }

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
            ResetReceiverStillAliveWatchdog();

            // Filter first NAK from receiver
            if (Array.IndexOf (recv, NAK) > -1)
              {
              // The state is left as it is, so the send loop sets the next state itself.
              _waitForResponseFromReceiver.Set();                 // kill the sender thread timeout data receive timeout
              break;
              }

            DetectCancellation(recv);

            break;

          // This is the core of the transmit logic where the transmitter is waiting for the management character <ack> or <nak>,
          // indicating that the packet was successfully received by the receiver or the packet should be resent.
          case States.SenderPacketSent:
            ResetReceiverStillAliveWatchdog ();

            // check for ACK first
            if (Array.IndexOf (recv, ACK) > -1)
              {
              // Any ACK in the buffer counts as success, even when NAK bytes are also there.
              ResetSenderPacketResponseWatchdog();

              SenderConsecutiveRetryAttempts = 0;
              _packetSuccessfullySent = true;
              _blockNum++;

              _waitForResponseFromReceiver.Set();
              break;
              }
            // Check for NAK, sender must retransmit the packet
            else if (Array.IndexOf (recv, NAK) > -1)
              {
              ResetSenderPacketResponseWatchdog();

              // Each NAK uses one retry, and the send loop stops at MaxSenderRetries, which is 10
              // for DTP.
              SenderConsecutiveRetryAttempts ++;
              _waitForResponseFromReceiver.Set();
              break;
              }

            DetectCancellation (recv);

            break;

        case States.SenderAlertForPossibleCancellation: // used to detect extra data in the buffer at the end of a transmission

          Logger.TraceInfo ("DTP SenderAlertForPossibleCancellation ");

            ResetReceiverStillAliveWatchdog ();

            DetectCancellation (recv);
           break;


          // In stream mode, this is where the final packet waits for the last block of the file acknowledgement. This
          // will be either <ack> or <nak>.
          case States.SenderAwaitingEndOfFileConfirmation:

             ResetReceiverStillAliveWatchdog ();

            // Filter for control characters <ack> and <nak>
            if (Array.IndexOf (recv, ACK) > -1)
              {
              _packetSuccessfullySent = true;
              _endOfFileAcknowledgementReceived = true;
              // Abort sets nothing here, so the waiting sender is freed by other code, not by this
              // branch.
              Abort();
              break;
              }
            else if (Array.IndexOf (recv, NAK) > -1)
              {
              // Explicitly reset send packet watchdog 
              ResetSenderPacketResponseWatchdog();

              SenderConsecutiveRetryAttempts += 1;
              _waitForResponseFromReceiver.Set();
              break;
              }

            DetectCancellation (recv);
            break;
          }
        }

      protected override bool DetectCancellation(byte[] recv)
        {
        // Cancel detection is off when no cancellation bytes are needed.
        if (NumCancellationBytesRequired > 0)
          {
            var foundFirmControl = -1;

            // Single bytes are never read as text, so a lone control byte falls through to the
            // range check below.
            if (recv.Length > 1)
            {
              // Assemble string from received bytes
              // eg FLD(005)=-111.000000000,00000,222222
              var asStr = Encoding.UTF8.GetString(recv);

							// NOTE: unknown sentences are ok
              if (asStr.StartsWith("ER") || asStr.Contains("%fld%") || asStr.Contains("%put%"))
              {
                Abort();
                // After a user cancel the reason stays UserCancelled and the error text is not
                // replaced.
                if (!_userCanceled)
                {
                  _terminationReason = TerminationReasonEnum.StreamInvalidBlock;
                  Error = asStr;
                }
                return true;
              }
            }

            // Process from the begining of the list looking for controls, but avoid
            // space, newline and carriage return
            for (var filterIndex = 0; filterIndex < recv.Length; filterIndex++)
              if ((recv[filterIndex] >= 0x21 && recv[filterIndex] <= 0x2F) ||
                   recv[filterIndex] == 0xFE || recv[filterIndex]==0xFF)
              {
                // Found control char, in range or FF or FE
                foundFirmControl = filterIndex;
                break;
            }

            if (foundFirmControl > -1)
              {
              Abort ();

              _terminationReason = TerminationReasonEnum.CancelNotificationReceived;
              Error = GetAbortReason(recv[foundFirmControl]);
              return true;
              }
            }
        return false;
        }

    /// <summary>
    /// Turns a receiver abort byte into a readable message; unknown codes still show their hex
    /// value.
    /// </summary>
    protected string GetAbortReason(byte a)
      {
      var str = "File transfer was aborted by the receiver. Abort reason is '0x" + a.ToString ("X") + "'";

      switch (a) {
        case 0x21:
          return str + " - DTP Receiver Error";

        case 0x22:
          return str + " - FLASH Open Error";

				case 0x23:
					return str + " - FLASH Write Error";

				case 0x24:
					return str + " - FLASH Seek Error";

				case 0x25:
					return str + " - FLASH Close Error";

				case 0xFE:
          return str + " - DTP Closed Error";

        case 0xFF:
          return str + " - DTP Timeout Error";

        default:
          return str + " - Unknown Error";
      }
    }

      #endregion Overrides from XmodemFullDotNet

      #region Overriden from Xmodem

      /// <summary>
      /// Transmit a data packet to the receiver, waiting for response, and retransmitting multiple times if necessary.
      /// </summary>
      protected override void TransmitPacket ()
        {
        if (_userCanceled)
          {
          CancelByUser();
          return;
          }

        // check if this is the last block in the file transmission, second section of this if is for 
        // the case where the file size was an even multiple of the block size, so the last section 
        // was not over-sized
        var ordinal = _lastSendBlock ? LAST : ORDINAL;
        // Same frame header as in stream mode: the remaining byte count on the last block,
        // otherwise the block number, both in the low two bytes.
        var blockNumber = BitConverter.GetBytes ((int)(_lastSendBlock ? (uint)(TotalUserDataBytesPacketized - TotalUserDataBytesSent)
                                                                                : _blockNum));
        var dataToSend = new byte[_blockSize+1+2];

        dataToSend[0] = ordinal;
        dataToSend[1] = blockNumber[0];
        dataToSend[2] = blockNumber[1];

        Array.Copy (_dataPacketToSend, 0, dataToSend, 3, _dataPacketToSend.Length);

        // Calculate the crc checksum of the block including the block header and cumulative into previous crcs 
        _lastCrc = _crc.ComputeChecksum (dataToSend, _lastCrc);
        var checkSum = BitConverter.GetBytes (_lastCrc);
        _packetSuccessfullySent = false;

        // A timeout (no response at all from the receiver) will cause a jump out of this loop. The watch dog
        // timeouts are disabled anywhere in here.

        // Keep transmitting while looking for a cancel in the receiver
        while (!_packetSuccessfullySent
               && SenderConsecutiveRetryAttempts < MaxSenderRetries && !_terminateSend)
          {
          _session.Send (dataToSend);

          _waitForResponseFromReceiver.Reset ();
          // The state is set between the sends so a fast reply is read in the right state.
          _currentState = _lastSendBlock ? States.SenderAwaitingEndOfFileConfirmation : States.SenderPacketSent;
            
          _session.Send (checkSum);  // 2 bytes

          _session.Send (new [] { EOB });  
          // An ACK or NAK sets the handle; the loop then checks success, retries and terminate.
          _waitForResponseFromReceiver.WaitOne ();
          }
        }

      /// <summary>
      /// Send the end of file indicator to the receiver
      /// </summary>
      /// <returns>Total length of the outbound packet (without special characters for control</returns>
      public override int EndFile ()
        {
        _lastSendBlock = true;

        // A transfer already ended (a cancel, a failed block) sends nothing more; a cancel would
        // otherwise wait again for a receiver that has stopped answering.
        if (_numUserDataBytesAddedToCurrentPacket > 0 && !_terminateSend)
          {
          TransmitPacket ();
          TotalUserDataBytesSent += _numUserDataBytesAddedToCurrentPacket;
          }

        {
        // Here the acknowledged flag is set by PortDataReceived while TransmitPacket waits, so no
        // extra wait is needed.
        _terminationReason = _endOfFileAcknowledgementReceived ? 
          TerminationReasonEnum.EndOfFile : TerminationReasonEnum.TooManyRetries;

        if (!_endOfFileAcknowledgementReceived)
          {
          Abort ();
          }
          }
        return _numUserDataBytesAddedToCurrentPacket;
        }


      protected override bool ValidateChecksum ()
        {
        // create the block byte for the start of the packet
        var crc = _lastBlock ? _crc.ComputeChecksum (new[] {LAST}, _lastCrc)
                              : _crc.ComputeChecksum (new[] {ORDINAL}, _lastCrc);

        // Compute the checksum of the packet length bytes
        crc = _crc.ComputeChecksum (_numCountBytes, crc);

        // Compute the checksum of the data bytes
        crc = _crc.ComputeChecksum (_dataPacketReceived, crc);
        // CRC bytes arrive little-endian, as BitConverter wrote them on the sending side.
        var checkSum = BitConverter.ToUInt16 (_errorCheck, 0);

        // Only a good block moves the running CRC on, so its resend is checked from the same value.
        if (crc == checkSum) _lastCrc = crc;
        return crc == checkSum;
        }

        public override void SendCancelByte()
          {
          var ret = new[] { ABORT };
          _session.Send(ret);
          }

        /// <summary>
        /// User cancels the file transfer, only valid on the transmit side
        /// </summary>
        public override void CancelFileTransfer()
          {
          _userCanceled = true;
          }

      #endregion

      #region Overrides for specific classes derived from XmodemFullDotNet

      protected override void DefineDataPacketTemplateSize ()
        {
        // Data plus header byte and two count bytes; the CRC and EOB go out separately.
        _senderDataPacketMasterTemplate = new byte[_blockSize + 3];
        }

      /// <summary>
      /// Determine the byte needed to initiate file transfers. This will be overridden 
      /// by classes that desire to only use a single byte for file transfers to/from
      /// a specific receiver port.
      /// </summary>
      protected override void FileInitiation ()
        {
        // A DTP receiver asks for the transfer to begin by sending NAK.
        _fileInitiationByteToSend = NAK;
        }

      /// <summary>
      /// Runs on the watchdog timer; besides re-sending NAK it is where pending terminates and
      /// cancels are acted on.
      /// </summary>
      protected override void NakNag (object notUsed)
        {
        // Sender detected (out of band) a terminate of the transfer (eg user killed the file transfer)
        if (_terminateSend)
          {     
          AbortByTransmitter(TerminationReasonEnum.CancelNotificationReceived);        
          return;
          }

        // Receiver detected a user termination of the transfer
        if (_userCanceled)
          {
          AbortByReceiver(TerminationReasonEnum.UserCancelled);
          return;
          }

        SendNak ();
        }
      #endregion
    }
  }
