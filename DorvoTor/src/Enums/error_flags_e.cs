/*
 * Error conditions as bit flags, each a distinct power of two, so one mask can hold several errors
 * at once.
 */
using Utilities;

namespace DorvoTor.Enums
{
    public enum error_flags_e
    {
        [LocalizedEnumAttribute("imu_meas")]
        ERR_NO_IMU_MEAS = 0x1,

        [LocalizedEnumAttribute("sat_meas")]
        ERR_NO_GNSS_MEAS = 0x2,

        [LocalizedEnumAttribute("pos")]
        ERR_NO_GNSS_POS = 0x4,

        [LocalizedEnumAttribute("vel")]
        ERR_NO_GNSS_VEL = 0x8,

        [LocalizedEnumAttribute("ins_init")]
        ERR_NO_INIT = 0x10,

        [LocalizedEnumAttribute("conv")]
        ERR_NO_CONVERGENCE = 0x20,

        /// <summary>
        /// This flag jumps to 0x200, so bits 0x40 to 0x100 have no named member.
        /// </summary>
        [LocalizedEnumAttribute("no_static_align")]
        ERR_NO_STATIC_ALIGN = 0x200
    }
}
