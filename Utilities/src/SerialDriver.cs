using System.ComponentModel;

namespace Utilities
{
    /// <summary>
    /// The driver behind a serial port; the names are stored as text in the connection settings,
    /// and the descriptions are shown through GetLocalizedDescription.
    /// </summary>
    public enum SerialDriver
    {
        [Description("Unknown")]
        Unknown,
        [Description("Serial port")]
        ACleanCom,
        [Description("FTDI")]
        Ftdi,
        [Description("FTDI bus")]
        FtdiBus,
        [Description("FTDI as serial port")]
        FtdiAsSerial,
        [Description("FTDI multi-port")]
        FtdiMultiPort,
        [Description("FTDI D2XX")]
        FTD2XX_NI,
        [Description("USB")]
        Usb,
        [Description("Jungo USB")]
        JungoUsb,
        [Description("OS default USB")]
        OsDefaultUsb,
        [Description("Bluetooth")]
        Blt,
        [Description("Bluetooth TV")]
        BltTv,
        [Description("Bluetooth")]
        Bluetooth,
        [Description("Bluetooth serial")]
        BluetoothSerial,
        [Description("Comtal")]
        Comtal,
        [Description("Tytera")]
        Tytera,
        [Description("Modem")]
        Modem,
        [Description("Modem IP")]
        ModemIP,
        [Description("Virtual serial port")]
        VSerialPort
    }
}
