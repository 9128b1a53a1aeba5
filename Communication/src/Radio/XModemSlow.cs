using System.Collections.Generic;

namespace Communication.Radio
{
  /// <summary>
  /// Plain XMODEM sender that waits for a reply after every block and resends on NAK until the
  /// retry limit or a terminate.
  /// </summary>
  public class XModemSlow : XmodemFullDotNet
    {
    public XModemSlow(ICommunicationSession session, Variants variant, byte paddingByte = (byte)0X1A,
      byte endOfFileByteToSend = (byte)0X04)
      : base(session, variant, paddingByte, endOfFileByteToSend)
      {
      }

    /// <summary>
    /// Transmit a data packet to the receiver, waiting for response, and retransmitting multiple times if necessary.
    /// </summary>
    protected override void TransmitPacket()
      {
      byte [] checkSum;

      if (_variant == Variants.XModem)
        {
        // Plain XModem uses a one-byte additive checksum; the CRC variants send two CRC bytes.
        checkSum = new[]{CheckSum(_dataPacketToSend)};
        }
      else
        {
        var crcValue = _crc.ComputeChecksum(_dataPacketToSend);
        checkSum = UShortToBytes (crcValue);  // 2 bytes
        }

      var ordinal = _variant == Variants.XModem1K ? STX : SOH;

      // assume no ACK was received
      _packetSuccessfullySent = false;

      // A timeout (no response at all from the receiver) will cause a jump out of this loop. The watch dog
      // timeouts are disabled anywhere in here.

      while (!_packetSuccessfullySent && SenderConsecutiveRetryAttempts < MaxSenderRetries && !_terminateSend)
        {
        // Header byte, packet block number, complement of the block number (do to XOR with the block number gives FF)
        // These pieces of data must go out as one contiguous byte stream, so we combine them and send them all at once
        var dataToSend = new List<byte> {ordinal, _blockNumToSend, (byte) (0xFF - _blockNumToSend)};

        dataToSend.AddRange (_dataPacketToSend);

        _session.Send (dataToSend.ToArray ());

      // Reset between the two sends so a reply to the header and data is not lost before the wait
      // begins.
      _waitForResponseFromReceiver.Reset();

      _currentState = States.SenderPacketSent;

      _session.Send (checkSum);

      // block on wait handle until receive response is signaled
      _waitForResponseFromReceiver.WaitOne();

        _waitForResponseFromReceiver.Reset();

        // Between tries, stray bytes are only checked for a cancel until the next block is sent.
        _currentState = States.SenderAlertForPossibleCancellation;
        }
      }
    }
  }
