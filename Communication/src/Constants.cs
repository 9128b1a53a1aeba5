/*
 * Shared names and values for the communication code: property keys used in the connection
 * dictionaries, block and buffer sizes, login prompt fragments, text command strings, value type
 * names, baud rate lists and CAN keys.
 */
using System.Collections.Generic;

namespace Communication {
    public class Constants {
        public const string IdProperty = "UsbReceiverId";
        public const string UUIDProperty = "uuid";
        public const string ProtocolType = "ProtocolType";
        public const string INFO = "Info";
        /// <summary>
        /// MaxBlockSize (16384) is four times DefaultBlockSize, and MidBlockSize (8192) is twice
        /// it.
        /// </summary>
        public static int DefaultBlockSize = 4096;
        public static int BltBlockSize = 128;

        public static int BltMaxBuffer = 128;

        public static int MaxBlockSize = 16384;
        public static string SerialConnectionName = "Serial";
        public static string TcpConnectionName = "Tcp";
        /// <summary>
        /// These keys are static fields rather than const, so they are read at run time and any
        /// code can reassign them, which would change the keys of dictionaries built afterwards.
        /// </summary>
        public static string AddressProperty = "Address";
        public static string PortProperty = "Port";
        public static string LogicalPortProperty = "LogicalPort";
        public static string PasswordProperty = "Password";
        public static string SslProperty = "SSL";
        /// <summary>
        /// The raw flag is stored under the key "ComAdap".
        /// </summary>
        public static string RawProperty = "ComAdap";

        public static string ParityProperty = "Parity";
        public static string BaudRateProperty = "BaudRate";
        public static string DataBitsProperty = "DataBits";
        public static string StopBitsProperty = "StopBits";
        public static string RtsEnableProperty = "RtsEnable";
        public static string DriverProperty = "Driver";
        /// <summary>
        /// Text fragments compared with answers during a login.
        /// </summary>
        public const string LoginAnswer = "login:";
        public const string PasswordAnswer = "Password:";
        public const string ConfirmAnswer = "Logged";
        public const string IncorrectAnswer = "incorrect";
       
        public const string StringEnd = "\n";
        /// <summary>
        /// The two RtsCts commands differ only in the "dm\n" after "#OFF#". RtsCtsRe ends in
        /// "\r\n", unlike the other strings.
        /// </summary>
        public const string RtsCtsCommand = "\n#OFF#\ndm\n%rts%set,/par/cur/term/rtscts,off\n";
        public const string RtsCtsCommandTerminal = "\n#OFF#\n%rts%set,/par/cur/term/rtscts,off\n";
        public const string RtsCtsRe = "RE%rts%\r\n";
		public const string InitCommand = "#\ndm\n##OFF##\ndm\n%%\n";
        /// <summary>
        /// StopMessagesCommand and CloseCommand differ only in the final "\n".
        /// </summary>
        public const string StopMessagesCommand = "#\ndm\n||\ndm\n||####\ndm\n";
        public const string CloseCommand = "#\ndm\n||\ndm\n||####\ndm";
        public const string DmCommand = "#\ndm\n";

        /// <summary>
        /// Names of value types, kept as string constants.
        /// </summary>
        public const string List = "list";
        public const string Array = "array";
        public const string Integer = "integer";
        public const string Float = "float";
        public const string Enumerated = "enumerated";
        public const string Boolean = "boolean";
        public const string String = "string";

        public const int MidBlockSize = 8192;

        /// <summary>
        /// Both lists run from fastest to slowest. The GNSS list is the full list cut off at 9600.
        /// Both are mutable static lists.
        /// </summary>
        public static List<int> FullBaudRates = new List<int>() {12000000, 3000000, 1500000, 460800, 230400, 115200, 57600, 38400, 19200, 9600, 4800, 2400,1200, 600, 300};
        public static List<int> GnssBaudRates = new List<int>() {12000000, 3000000, 1500000, 460800, 230400, 115200, 57600, 38400, 19200, 9600};

        //can
        public static string CanChannelNumberProperty = "CanChannelNumber";
        /// <summary>
        /// Dictionary keys for the CAN channel settings that GeCanDictionary fills.
        /// </summary>
        public static string IDS = "Ids";
        public static string CanBaudRate = "CanBaudRate";
        public static string CanExtMessage = "CanExtMessage";
        public static string CanErrMessage = "CanErrMessage";
        public static string CanRemReqMessage = "CanRemReqMessage";

        public const string UsbConnectionName = "Usb";
    }
}
