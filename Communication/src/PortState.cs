/*
 * A snapshot of a port's connection state, with factory methods for the error, connected,
 * disconnected, connecting and detecting cases.
 */
using NetInterfaces;

namespace Communication {
    public class PortState {
        public bool Error { get; set; }
        public string Message { get; set; }
        public ConnectionProtocolType Protocol { get; set; }
        public int CurrentBaudRate { get; set; }
        /// <summary>
        /// Stays Unknown unless it is set; every factory below sets it.
        /// </summary>
        public ConnectionState State { get; set; } = ConnectionState.Unknown;
        public string Info { get; set; }

        public static PortState GetErrorState(string message)
        {
            // The message is trimmed, so a null message throws.
            return new PortState() {Error = true, Message = message.Trim(), State = ConnectionState.Disconnected, Info = string.Empty};
        }

        public static PortState GetConnectedState(ConnectionProtocolType protocol, string info = null)
        {
            return new PortState() { State = ConnectionState.Connected, Protocol = protocol, Info = info};
        }

        public static PortState GetDisconnectedState(string info = null)
        {
            return new PortState() { State = ConnectionState.Disconnected, Info = info };
        }

        public static PortState GetConnectingState(string info = null)
        {
            return new PortState() { State = ConnectionState.Connecting, Info = info };
        }

        /// <summary>
        /// Detecting is reported as Connecting with the text in Info. With a baud rate of 0
        /// CurrentBaudRate keeps its default of 0, so both branches give the same result.
        /// </summary>
        public static PortState GetDetectingState(string detectingString, int baudRate = 0)
        {
            if (baudRate == 0)
            {
                return new PortState() { State = ConnectionState.Connecting, Info = detectingString };
            }
            return new PortState() { State = ConnectionState.Connecting, Info = detectingString, CurrentBaudRate = baudRate };
        }
    }
}
