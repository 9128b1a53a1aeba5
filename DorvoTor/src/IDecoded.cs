/*
 * Contract for turning a raw byte payload and its header into a binary message.
 */
using DorvoTor.Messages;

namespace DorvoTor
{
    public interface IDecoded
    {
        TelnerenMessageBin Decode(byte[] rawData, string header);        
    }
}
