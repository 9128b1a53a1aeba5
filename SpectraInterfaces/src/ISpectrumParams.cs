/*
 * Exposes one settable int LastNum; InitDyn and InitParamsDyn take this type, possibly as null.
 */
namespace SpectraInterfaces
{
    public interface ISpectrumParams
    {
        int LastNum { get; set; }
    }
}
