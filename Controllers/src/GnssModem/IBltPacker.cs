/*
 * Async Bluetooth modem operations: read address and PIN, send own address, check link, check port
 * off.
 */
using System.Threading.Tasks;

namespace Controllers.GnssModem
{
    public interface IBltPacker
    {
        Task<string[]> GetBltAddrAndPinAsync();
        Task<bool> OwnAddressSendAsync(char bltPort, string ownAddr);
        Task<bool> CheckBltAsync(string ownAddr);
        Task<bool> CheckBltOffAsync(char bltPort);
    }
}
