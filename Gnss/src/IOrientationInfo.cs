/*
 * Gives read-only orientation angles with their RMS values, plus the solution type, a flag and the
 * error flags.
 */
using DorvoTor.Enums;

namespace Gnss
{
    public interface IOrientationInfo
    {
        byte Flag { get; }
        double Heading { get; }
        double Pitch { get; }
        double Pitch1 { get; }
        double RmsHeading { get; }
        double RmsPitch { get; }
        double RmsRoll { get; }
        double Roll { get; }
        double Roll1 { get; }
        SolutionType Solution { get; }
        error_flags_e[] ErrorList { get; }
    }
}
