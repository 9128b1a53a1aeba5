/*
 * Two signal codes, ca = 0 and p = 1, with P an alias equal to p.
 */
namespace DorvoTor.Enums
{
    public enum SignalCode
    {
        ca,
        p,
        P = p
    };
}
