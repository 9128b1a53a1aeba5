/*
 * Internal interface with one settable char Antenna, visible only inside its assembly.
 */
namespace SpectraInterfaces
{
    interface IAntSpectra
    {
        char Antenna { get; set; }
    }
}
