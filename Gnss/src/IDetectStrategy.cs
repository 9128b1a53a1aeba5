/*
 * Finds a device, then restores the port it used.
 */
using System.Threading.Tasks;

namespace Gnss
{
    public interface IDetectStrategy
    {
        Task<bool> DetectDevice();
        Task RestorePort();
    }
}
