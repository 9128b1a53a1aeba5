namespace Communication.Radio
{
    /// <summary>
    /// Radio modem families; SffUsb and UhfUsb are the USB modems that reboot after pairing.
    /// </summary>
    public enum ModemType
    {
        Aw,
        SffUsb,
        UhfUsb
    }

    /// <summary>
    /// Port that carries the modem's data, as its port query reports it (UART, USB or BT).
    /// </summary>
    public enum DataInterface
    {
        Uart,
        Usb,
        Bt
    }

    /// <summary>
    /// Steps a modem commander knows; each maps to one ModemCommand. The JLink steps drive the
    /// login: a line end to get a prompt, then the user name, then the password.
    /// </summary>
    public enum ModemCommands
    {
        None,
        CmdOn,
        CmdOff,
        Info,
        BtOn,
        BtPin,
        BtYes,
        BtOff,
        Dstaddr,
        DstaddrGet,
        DstaddrOff,
        MasterOn,
        MasterOff,
        DPortDataArxOn,
        DPortDataArxOff,
        DPortDataAtxOn,
        DPortDataAtxOff,
        PortDataPar,
        PortDataSet,
        Save,
        Xmod,
        Boot,
        WaitUploadAnswer,
        JLinkPrompt,
        JLinkUser,
        JLinkPassword
    }
}
