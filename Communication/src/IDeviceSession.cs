using System.Threading.Tasks;

namespace Communication
{
    /// <summary>
    /// Device-level view of a session, used for detecting the receiver and setting its baud rate.
    /// </summary>
    public interface IDeviceSession
    {
        string Error { get; set; }
        /// <summary>
        /// Returns  baudrate used for Port-based sessions. 
        /// </summary>
        int PortBaudRate { get;}

        /// <summary>
        /// Start the session for receiving messages
        /// </summary>
        Task[] StartAsync();

        /// <summary>
        /// Try to detect reciever on assigned port
        /// </summary>
        /// <returns>true, if receiver was detected</returns>
        Task<bool> DetectDevice();

        /// <summary>
        /// Sets the target device's port to specified baud rate.
        /// </summary>
        /// <param name="baudRate"></param>
        bool TryBaudRate(int baudRate);

        /// <summary>
        /// Closes the session
        /// </summary>
        void Close();

        string ChannelInfo { get; }
    }
}
