using System.ComponentModel;
using LocalResources.Properties;
using Utilities;

namespace Communication
{
    public enum ConnectionChannelType
    {
		/// <summary>
		/// Order matters if values are stored or compared as numbers; add new members at the end.
		/// </summary>
		TCPI,
        TCP,
        [Description("SERIAL / USB->SERIAL / BLUETOOTH")] 
        SER,
        [Description("USB (old driver)")] 
        USB,
        CAN,
        UHF,
        REMOTE
    }

    public enum ConnectionProtocolType
    {
        /// <summary>
        /// Shows an empty display name for None.
        /// </summary>
        [LocalizedEnum("")]
        None,

        [LocalizedEnum("ReceiverDefaultString", NameResourceType = typeof (Resources))]
        GNSS,

        [LocalizedEnum("ModemString", NameResourceType = typeof(Resources))]
        Modem,

        [LocalizedEnum("RemoteString", NameResourceType = typeof(Resources))]
        Remote,
        [LocalizedEnum("TerminalString", NameResourceType = typeof(Resources))]
        Direct,

        /// <summary>
        /// Main window choices: Auto is its Connect button's protocol; Offline is compared there
        /// but nothing sets it. Neither has a connect strategy of its own.
        /// </summary>
        Auto,
        Offline
    }

    public enum LoginState
    {
        None,
        WaitLogin,
        WaitPassword,
        Incorrect,
        Logged,
        Timeout
    }
}
