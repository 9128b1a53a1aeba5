namespace Communication.Radio
{
    /// <summary>
    /// Radio modem command texts and prompts. Formats with {0} take an address or a PIN.
    /// </summary>
    public static class Constants
    {
        /// <summary>Generic login prompt of the JLink modem.</summary>
        public const string JLinkLogin = "login:";
        public const string JLinkUser = "root";
        public const string JLinkPassword = "root";

        /// <summary>AW PIO start upgrade (MCU firmware over XMODEM).</summary>
        public const string Mcu = "AT+MCU\r\n";

        /// <summary>Escape from data mode into command mode.</summary>
        public const string AwCmdOn = "+++";
        public const string AwCmdOff = "AT+EXIT\r\n";
        public const string AwInfo = "AT+INFO\r\n";
        public const string AwBtOn = "AT+BT=ON\r\n";
        public const string AwBrPin = "AT+BTPIN={0}\r\n";
        public const string AwBtYes = "AT+BTPAIR=YES\r\n";
        public const string AwBtOff = "AT+BT=OFF\r\n";
        public const string AwDstaddr = "AT+DSTADDR={0}\r\n";
        public const string AwDstaddrGet = "AT+DSTADDR?\r\n";
        /// <summary>Bluetooth address of no device, written without colons.</summary>
        public const string EmptyAddr = "000000000000";
        public const string AwMasterOn = "AT+MASTER=ON\r\n";
        public const string AwMasterOff = "AT+MASTER=OFF\r\n";
        public const string AwDPortDataArxOn = "AT+DPORTDATA=ARX,ON\r\n";
        public const string AwDPortDataArxOff = "AT+DPORTDATA=ARX,OFF\r\n";
        public const string AwDPortDataAtxOn = "AT+DPORTDATA=ATX,ON\r\n";
        public const string AwDPortDataAtxOff = "AT+DPORTDATA=ATX,OFF\r\n";
        /// <summary>Asks which port carries the data; the reply names UART, USB or BT.</summary>
        public const string AwPortDataPar = "AT+PORTDATA?\r\n";
        public const string AwPortDataParSet = "AT+PORTDATA={0}\r\n";
        public const string AwSave = "AT+SAVE\r\n";
        /// <summary>Starts the radio firmware upgrade; the modem answers NAK, ready for XMODEM.</summary>
        public const string XMod = "AT+XMOD\r\n";
        public const string Boot = "AT+BOOT\r\n";
        public const string ModemAnswerDone = "DONE\r\n";
    }
}
