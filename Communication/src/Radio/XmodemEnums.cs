namespace Communication.Radio
{
    /// <summary>
    /// Transfer flavour: XModem has 128-byte blocks and a one-byte checksum, XModemCrc 128-byte
    /// blocks and CRC-16, XModem1K 1024-byte blocks and CRC-16; XModemDtp is the receiver's DTP.
    /// </summary>
    public enum Variants
    {
        XModem,
        XModemCrc,
        XModem1K,
        XModemDtp
    }

    /// <summary>
    /// Steps of the transfer state machine; the Receiver states parse incoming blocks, the Sender
    /// states wait for the other side's replies.
    /// </summary>
    public enum States
    {
        ReceiverFileInitiation,
        ReceiverHeaderSearch,
        ReceiverBlockNumSearch,
        ReceiverBlockNumComplementSearch,
        ReceiverDataBytesSearch,
        ReceiverErrorCheckSearch,
        EobSearch,
        SenderAwaitingFileInitiation,
        SenderPacketSent,
        SenderAlertForPossibleCancellation,
        SenderAwaitingEndOfFileConfirmation
    }
}
