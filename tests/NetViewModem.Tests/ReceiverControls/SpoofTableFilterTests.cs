using System.Data;
using System.Linq;
using DorvoTor.Enums;
using DorvoTor.Messages;
using ReceiverControls.Spoofing;
using Xunit;

namespace NetViewModem.Tests.ReceiverControlsTests
{
    /// <summary>
    /// The spoofing tile's grid of one system: the view SpoofTableFilterConverter makes of the
    /// table that the sj messages fill.
    /// </summary>
    public class SpoofTableFilterTests
    {
        [Fact]
        public void ViewOfASystemHoldsItsSatellitesAndFollowsTheTable()
        {
            var table = new SpoofTable();
            table.AddMessage(Sj(SatSystemSpoofEnum.GPS, 12, 5), new byte[0]);
            table.AddMessage(Sj(SatSystemSpoofEnum.GLO, 3), new byte[0]);

            var gps = SpoofTable.GetSysView(table.Datatable, SatSystemSpoofEnum.GPS);
            Assert.Equal(new short[] { 5, 12 }, Nums(gps));

            // Satellite 12 left the slot, 7 came: the view shows the table as it is now.
            table.AddMessage(Sj(SatSystemSpoofEnum.GPS, 5, 7), new byte[0]);
            Assert.Equal(new short[] { 5, 7 }, Nums(gps));
            Assert.Equal(new short[] { 3 }, Nums(SpoofTable.GetSysView(table.Datatable, SatSystemSpoofEnum.GLO)));
        }

        private static short[] Nums(DataView view)
        {
            return view.Cast<DataRowView>().Select(r => (short)r["Num"]).ToArray();
        }

        private static SpoofSjMessage Sj(SatSystemSpoofEnum sys, params short[] sats)
        {
            return new SpoofSjMessage("sj", 0)
            {
                Usi = (byte)sys,
                Peaks = sats.Select(n => new SpoofSjMessage.PeakSj { Num = n, MainPeak = 100, SecondPeak = 20, DeltaRange = 5 }).ToArray()
            };
        }
    }
}
