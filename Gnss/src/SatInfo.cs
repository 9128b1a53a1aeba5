using System;
using System.Collections.Generic;
using System.Globalization;
using DorvoTor.Enums;
using DorvoTor.Messages;

namespace Gnss
{
    /// <summary>
    /// One satellite of an epoch as the per-satellite messages give it. Every measured field
    /// starts at the messages' no-data value, so a missing message shows as an empty display
    /// text rather than as zero.
    /// </summary>
    public class SatInfo
    {
        public SatSystem SatSys { get; set; }

        public byte Num { get; set; }

        /// <summary>
        /// GLONASS frequency number; 0 for the other systems.
        /// </summary>
        public int Freq { get; set; }

        /// <summary>
        /// Azimuth as sent (AZ), in units of 2 degrees.
        /// </summary>
        public byte AzRaw { get; set; } = TelnerenMessageBin.NoDataByteVal;

        /// <summary>
        /// Elevation in degrees (EL).
        /// </summary>
        public sbyte Elev { get; set; } = TelnerenMessageBin.NoSByteDataVal;

        /// <summary>
        /// Signal to noise ratios in dB-Hz: Sn1 from EC, Sn2 E1, Sn3 E2, Sn4 E3, Sn5 E5, Sn6 El.
        /// </summary>
        public byte Sn1 { get; set; } = TelnerenMessageBin.NoDataByteVal;

        public byte Sn2 { get; set; } = TelnerenMessageBin.NoDataByteVal;

        public byte Sn3 { get; set; } = TelnerenMessageBin.NoDataByteVal;

        public byte Sn4 { get; set; } = TelnerenMessageBin.NoDataByteVal;

        public byte Sn5 { get; set; } = TelnerenMessageBin.NoDataByteVal;

        public byte Sn6 { get; set; } = TelnerenMessageBin.NoDataByteVal;

        public int Doppler { get; set; } = TelnerenMessageBin.NoDataIntVal;

        /// <summary>
        /// Navigation status code (SS).
        /// </summary>
        public byte Status { get; set; } = TelnerenMessageBin.NoDataByteVal;

        /// <summary>
        /// Tracking time in seconds (TC).
        /// </summary>
        public ushort TrackT { get; set; } = TelnerenMessageBin.NoDataUShortVal;

        public ushort CSlipL1 { get; set; } = TelnerenMessageBin.NoDataUShortVal;

        public ushort CSlipL2 { get; set; } = TelnerenMessageBin.NoDataUShortVal;

        public char Antenna { get; set; }

        /// <summary>
        /// Signal lock loop flags keyed by their message (FC, F1, F2, F3, F5, Fl, the flag
        /// counterparts of EC ... El); EpochInfo fills only these keys.
        /// </summary>
        public Dictionary<string, ushort> Flags { get; } = new Dictionary<string, ushort>
        {
            { "FC", TelnerenMessageBin.NoDataUShortVal },
            { "F1", TelnerenMessageBin.NoDataUShortVal },
            { "F2", TelnerenMessageBin.NoDataUShortVal },
            { "F3", TelnerenMessageBin.NoDataUShortVal },
            { "F5", TelnerenMessageBin.NoDataUShortVal },
            { "Fl", TelnerenMessageBin.NoDataUShortVal }
        };

        public string NumDisplay => Num.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Degrees; empty without an azimuth.
        /// </summary>
        public string AzDisplay => TelnerenMessageBin.NoData(AzRaw) ? string.Empty : (AzRaw * 2).ToString(CultureInfo.InvariantCulture);

        public string ElevDisplay => TelnerenMessageBin.NoData(Elev) ? string.Empty : Elev.ToString(CultureInfo.InvariantCulture);

        public string Sn1Display => Display(Sn1);

        public string Sn2Display => Display(Sn2);

        public string Sn3Display => Display(Sn3);

        public string Sn4Display => Display(Sn4);

        public string Sn5Display => Display(Sn5);

        public string Sn6Display => Display(Sn6);

        public string TrackTDisplay => Display(TrackT);

        public string CSlipL1Display => Display(CSlipL1);

        public string CSlipL2Display => Display(CSlipL2);

        /// <summary>
        /// Sky plot values in degrees (the polar chart's radius and angle); NaN without data, so
        /// the satellite is not plotted.
        /// </summary>
        public double Elevation => TelnerenMessageBin.NoData(Elev) ? double.NaN : Elev;

        public double Azimut => TelnerenMessageBin.NoData(AzRaw) ? double.NaN : AzRaw * 2;

        /// <summary>
        /// Sky plot position in [-1, 1]: the distance from the centre is the zenith angle over
        /// 90 degrees (the horizon and below give 1), X grows to the east and Y to the south, so
        /// north is at the top of a screen. 0 without azimuth or elevation.
        /// </summary>
        public double X => HasPosition ? Radius * Math.Sin(AzRad) : 0;

        public double Y => HasPosition ? -Radius * Math.Cos(AzRad) : 0;

        private bool HasPosition => !TelnerenMessageBin.NoData(AzRaw) && !TelnerenMessageBin.NoData(Elev);

        private double AzRad => AzRaw * 2 * Math.PI / 180;

        private double Radius => Math.Min(1, Math.Max(0, (90 - Elev) / 90.0));

        private static string Display(byte value)
        {
            return TelnerenMessageBin.NoData(value) ? string.Empty : value.ToString(CultureInfo.InvariantCulture);
        }

        private static string Display(ushort value)
        {
            return TelnerenMessageBin.NoData(value) ? string.Empty : value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
