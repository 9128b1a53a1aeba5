/*
 * Fills receiver identity and location fields from a settings object, stopping early where data is
 * missing so later fields keep their defaults.
 */
using System;
using System.Globalization;
using NetInterfaces;
using SpectraInterfaces;

namespace SpectraControls
{
    public class ReceiverSpectrumInfo:ReceiverSpectrumInfoBase
    {
        public ReceiverSpectrumInfo(RcSettings staticInfo)
        {
            if (staticInfo == null)
            {
                return;
            }
            receiver_id = staticInfo.ID;
            model = staticInfo.Model;
            vendor = staticInfo.Vendor.ToString();
            fw_version = staticInfo.FWVersion;
            board_ver = staticInfo.BoardVer;
            hw = staticInfo.Hw;
            serial = staticInfo.Serial;
            
            // Without a geo point, identity is set but lat, lon and alt stay unset.
            if (staticInfo.GeoPoint == null)
            {
                return;
            }
            lat = staticInfo.GeoPoint.LatDouble;
            lon = staticInfo.GeoPoint.LonDouble;
            if (String.IsNullOrEmpty(staticInfo.GeoPoint.Alt))
            {
                return;
            }

            // Invariant culture means "123.5" parses as 123.5 whatever the machine locale.
            alt = Double.Parse(staticInfo.GeoPoint.Alt, CultureInfo.InvariantCulture);
        }

        public Device[] devices { get; set; }
    }
}
