/*
 * Defines status codes as enums whose members each carry display text in a
 * System.ComponentModel.Description attribute, which code can read back by reflection. Member
 * values are implicit, starting at zero in declaration order, so inserting or reordering a member
 * renumbers every member after it. ErrEnum and WarnEnum both end with a none member.
 */
namespace NetFwBase
{
    /// <summary>
    /// Numbering runs from noppp = 0 to expir = 14, with none = 15, so none is the largest value in
    /// this enum.
    /// </summary>
    public enum ErrEnum
    {
        [System.ComponentModel.Description("No PPP engine error")]
        noppp,
        [System.ComponentModel.Description("Result rejected error")]
        resreject,
        [System.ComponentModel.Description("Spoofing alert error")]
        spoof,
        [System.ComponentModel.Description("Altitude error")]
        alt,
        [System.ComponentModel.Description("No mapping message error")]
        nomap,
        [System.ComponentModel.Description("No stations error")]
        nostat,
        [System.ComponentModel.Description("Velocity error")]
        veloc,
        [System.ComponentModel.Description("No time error")]
        notime,
        [System.ComponentModel.Description("No position error")]
        nopos,
        [System.ComponentModel.Description("No ephemeris error")]
        noeph,
        [System.ComponentModel.Description("No measurements error")]
        nomeas,
        [System.ComponentModel.Description("Link error")]
        link,
        [System.ComponentModel.Description("Wet error")]
        wet,
        [System.ComponentModel.Description("Region error")]
        reg,
        [System.ComponentModel.Description("Expiration error")]
        expir,
        /// <summary>
        /// The text of none is just "No", while every other member's text here ends in "error".
        /// </summary>
        [System.ComponentModel.Description("No")]
        none
    }

    /// <summary>
    /// The first six members match PoleErrEnum in order, texts and values, so imu_meas through conv
    /// are 0 to 5 in both enums.
    /// </summary>
    public enum InsErrEnum
    {
        [System.ComponentModel.Description("ERR_NO_IMU_MEAS")]
        imu_meas,
        [System.ComponentModel.Description("ERR_NO_GNSS_MEAS")]
        sat_meas,
        [System.ComponentModel.Description("ERR_NO_GNSS_POS")]
        pos,
        [System.ComponentModel.Description("ERR_NO_GNSS_VEL")]
        vel,
        [System.ComponentModel.Description("ERR_NO_INIT")]
        ins_init,
        [System.ComponentModel.Description("ERR_NO_CONVERGENCE")]
        conv,
        /// <summary>
        /// gyro, accl and baseline (values 6 to 8) carry no Description attribute, so a reflection
        /// lookup of that attribute on them returns null.
        /// </summary>
        gyro,
        accl,
        baseline,
    }

    public enum PoleErrEnum
    {
        [System.ComponentModel.Description("ERR_NO_IMU_MEAS")]
        imu_meas,
        [System.ComponentModel.Description("ERR_NO_GNSS_MEAS")]
        sat_meas,
        [System.ComponentModel.Description("ERR_NO_GNSS_POS")]
        pos,
        [System.ComponentModel.Description("ERR_NO_GNSS_VEL")]
        vel,
        [System.ComponentModel.Description("ERR_NO_INIT")]
        ins_init,
        [System.ComponentModel.Description("ERR_NO_CONVERGENCE")]
        conv,
    }

    /// <summary>
    /// Numbering runs from needupd = 0 to nol1stat = 11, with none = 12; spoof here is a separate
    /// member from ErrEnum.spoof even though the two texts are alike.
    /// </summary>
    public enum WarnEnum
    {
        [System.ComponentModel.Description("Need update warning")]
        needupd,
        [System.ComponentModel.Description("Datums updated warning")]
        datupd,
        [System.ComponentModel.Description("Ellipsoids updated warning")]
        nellupd,
        [System.ComponentModel.Description("Global Beams updated warning")]
        beamupd,
        [System.ComponentModel.Description("Satellites updated warning")]
        satupd,
        [System.ComponentModel.Description("Static init mode warning")]
        init,
        [System.ComponentModel.Description("Spoofing alert warning")]
        spoof,
        [System.ComponentModel.Description("No L1 corrections warning")]
        nol1corr,
        [System.ComponentModel.Description("No L1 mapping message warning")]
        nol1map,
        [System.ComponentModel.Description("No L1 datum message warning")]
        nol1dat,
        [System.ComponentModel.Description("No L1 almanac warning")]
        nol1alm,
        [System.ComponentModel.Description("No L1 stations warning")]
        nol1stat,
        [System.ComponentModel.Description("No")]
        none
    }
}
