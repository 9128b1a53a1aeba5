/*
 * Builds an IDtp from a session, a block size and a stream mode.
 */
using Communication;

namespace Controllers.Receiver
{
    public interface IAbstractDtpFactory
    {
        IDtp CreateDtp(ICommunicationSession session, int blockSize, bool streamMode);
    }
}
