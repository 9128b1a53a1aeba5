/*
 * Defines a message stream that links to a session and uses the Em and Dm command sets, which
 * CalibIndGyroProcess sets for its gyro stream.
 */
using System;
using System.Threading.Tasks;
using Gnss.Greis;

namespace Gnss
{
    public interface IMessageStreamer : IDisposable
    {
        IGreisCommand[] Em { get; set; }
        IGreisCommand[] Dm { get; set; }
        Task LinkToSession(IGnssSession session);
        void DisableMes();
        Task Complete();
        bool IsLinked { get; }
        IGnssSession Session { get; }
    }
}
