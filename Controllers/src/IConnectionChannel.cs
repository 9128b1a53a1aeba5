/*
 * Declares the channel a connection runs over, with its port, state, session, baud-rate control
 * and restore flags, plus the device view-model contract that the main model lists.
 */
using System.Threading.Tasks;
using Communication;
using Communication.Transport;
using Controllers.Receiver;

namespace Controllers
{
    public interface IConnectionChannel
    {
        IPort Port { get; }

        PortState State {get; set;}

		IClosableSession Session { get; set; }

        Task CloseAsync();
        void SetDefaultBaudRate();
        ConnectionSet GetConnectionSet();

        /// <summary>
        /// The GNSS connect flow sets this to false when the user closed the session.
        /// </summary>
        bool IsRestorable { get; set; }
       
        RestoreParams RestoreParams { get; set; }

        ConnectionChannelType Type{ get; }

        bool DelayRestore { get; set; }

        void SetModemBaudRate();
        int StoreBaudRate();
        void RestoreBaudRate(int baudRate);
        /// <summary>
        /// Compared with a newly connected receiver's ID; a different value makes the GNSS flow
        /// stop connecting to the old device.
        /// </summary>
        string LastDevice { get; set; }

        bool IsModemRestorable { get; set; }
    }

    public interface IDeviceViewModel
    {
        void RemoveViewModel();

        void Disconnect();

        Task DisconnectAsync();

        void Finish();

        string ChannelInfo { get; }

        bool Connected { get; }

        string Id { get; }

        ConnectionProtocolType Protocol { get; }

        string CustomName { get; set; }

        void Restore();

        bool CanClose { get; }

        void TryRestoreConnection(string info);
        void FaultRestoreConnection(string message);
        void WaitRestoreConnection(int delay, string info);
    }
}
