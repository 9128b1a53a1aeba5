/*
 * Identity details of a closable receiver connection, and whether the user closed it.
 */
using Communication;
using NetInterfaces;
using Utilities;

namespace Controllers.Receiver
{
    public interface IGnssConnectionModel : IClosableSession
    {
        UUID Uuid { get; }
        string Id { get; }
        string Model { get; }
        Vendor Vendor { get;  }
        string Sn { get;  }
        bool ClosedByUser { get; }
    }
}
