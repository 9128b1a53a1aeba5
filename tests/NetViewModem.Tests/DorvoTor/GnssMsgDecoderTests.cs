using System;
using System.Linq;
using System.Text.RegularExpressions;
using DorvoTor;
using DorvoTor.Enums;
using DorvoTor.Messages;
using Xunit;
using static NetViewModem.Tests.DorvoTorTests.Greis;

namespace NetViewModem.Tests.DorvoTorTests
{
    public class GnssMsgDecoderTests
    {
        private static readonly Regex BinaryMessage = new Regex(@"([A-Za-z~:]{2})([0-9a-fA-F]{3})");

        /// <summary>
        /// Frames the message through the chunk handler (which checks its checksum) and decodes it
        /// by its id.
        /// </summary>
        private static TelnerenMessage Decode(byte[] frame)
        {
            var raw = Assert.Single(new TelnerenChunkHandler(BinaryMessage).ProcessData(frame).Data);
            return GnssMsgDecoder.DecodeTelnerenMessage(new GnssMessage(raw.Header, raw.Body));
        }

        [Fact]
        public void GeodeticPosition()
        {
            var pg = Assert.IsType<GeodeticPositionMessage>(Decode(Message("PG", D(Math.PI / 4), D(-Math.PI / 6), D(150.25), F(0.75f), B(4))));

            Assert.Equal(45.0, pg.DecLatDouble, 9);
            Assert.Equal(-30.0, pg.DecLonDouble, 9);
            Assert.Equal(150.25, pg.Alt);
            Assert.Equal(0.75f, pg.pSigma);
            Assert.Equal(SolutionType.rtk_fixed, pg.Solution);
        }

        [Fact]
        public void SatelliteIndexesMapToSystems()
        {
            byte[] usi = { 1, 37, 38, 70, 71, 119, 120, 192, 193, 210, 211, 254, 0, 255 };
            var si = Assert.IsType<SatIndMessage>(Decode(Message("SI", usi)));

            Assert.Equal(usi, si.ValArray);
            Assert.Equal(new[] { SatSystem.GPS, SatSystem.GPS, SatSystem.GLO, SatSystem.GLO, SatSystem.GAL, SatSystem.GAL,
                                 SatSystem.SBAS, SatSystem.SBAS, SatSystem.QZSS, SatSystem.QZSS, SatSystem.BDS, SatSystem.BDS,
                                 SatSystem.UNKN_0, SatSystem.UNKN_255 },
                         si.ValArray.Select(SatIndMessage.MapIndToSys).ToArray());
            // GLONASS indexes carry the frequency number offset by 45; Galileo and BeiDou start at 1.
            Assert.Equal(new byte[] { 1, 2, 5, 5 }, new byte[] { 1, 47, 75, 215 }.Select(SatIndMessage.MapIndToPrn));
        }

        [Fact]
        public void RtkEngineStatusFromSuMuPu()
        {
            var usage = Enumerable.Range(0, 252).Select(i => (byte)(i % 3)).ToArray();
            var su = Assert.IsType<SuMessage>(Decode(Message("su", usage)));
            var mu = Assert.IsType<MuMessage>(Decode(Message("mu", B(1, 0x01, 9, 7, 5, 2), U32(1200), U32(345), F(87.5f), F(0.02f), B(3, 6, 1))));
            // Rover at 45 N, 30 E, 100 m on WGS-84.
            var pu = Assert.IsType<PuMessage>(Decode(Message("pu", D(3912409.7022316125), D(2258830.7947635246), D(4487419.119544039))));

            Assert.Equal(6, su.Rtks.Count);
            Assert.Equal(usage[42 + 6 + 1], su.Rtks[1][1, 1]);
            var status = new RtkEngineStatus(mu.RtkEngines[0], su.Rtks[0], pu.RoversPos[0]);
            Assert.Equal(9, status.NgGps);
            Assert.Equal(1200u, status.EpochsSinceReset);
            Assert.Equal(87.5f, status.Progress);
            Assert.Equal(6, status.NBds);
            Assert.Equal(33, mu.RtkEngines[0].AllSats);
            Assert.Equal(45.0, status.GeodeticPos.BDeg, 7);
            Assert.Equal(30.0, status.GeodeticPos.LDeg, 7);
            Assert.Equal(100.0, status.GeodeticPos.H, 3);
        }

        [Fact]
        public void Spectrum()
        {
            var sp = Assert.IsType<NewSpecMessage>(Decode(Message("Sp",
                I32(1575420), B(1, 3), I16(4), I16(-100), I16(0), I16(250), I16(-32768),
                F(1575.42f), F(0.5f), I32(4), Text("L1", 8), I32(123456), Text("RF", 8), B((byte)'A'))));

            Assert.Equal(1575420, sp.Frq0);
            Assert.Equal(new short[] { -100, 0, 250, -32768 }, sp.Points);
            Assert.Equal(1575.42f, sp.Frq00);
            Assert.Equal(0.5f, sp.CurStep);
            Assert.Equal("L1", sp.Band);
            Assert.Equal(123456, sp.TimeTag);
            Assert.Equal("RF", sp.Mode);
            Assert.Equal('A', sp.Antenna);

            // A log point that fills its 8-byte slot has no closing zero.
            sp = Assert.IsType<NewSpecMessage>(Decode(Message("Sp",
                I32(1575420), B(1, 3), I16(4), I16(-100), I16(0), I16(250), I16(-32768),
                F(1575.42f), F(0.5f), I32(4), Text("L1", 8), I32(123456), Text("RFLOG123", 8), B((byte)'A'))));
            Assert.Equal("RFLOG123", sp.Mode);
            Assert.Equal('A', sp.Antenna);
        }

        [Fact]
        public void Spoofing()
        {
            var sj = Assert.IsType<SpoofSjMessage>(Decode(Message("sj",
                B(0xFF, 0x01), I16(2), I16(1), I16(40), I16(7),
                I16(5), I16(900), I16(300), I32(-1500),
                I16(12), I16(800), I16(790), I32(20))));

            Assert.Equal(0xFF, sj.Usi);
            Assert.Equal(2, sj.Num);
            Assert.Equal(40, sj.NoiseMean);
            Assert.Equal(2, sj.Peaks.Length);
            Assert.Equal(new short[] { 5, 12 }, sj.Peaks.Select(p => p.Num));
            Assert.Equal(new short[] { 300, 790 }, sj.Peaks.Select(p => p.SecondPeak));
            Assert.Equal(new[] { -1500, 20 }, sj.Peaks.Select(p => p.DeltaRange));
        }

        [Fact]
        public void QuadBaselinesAreDispatched()
        {
            var bl = Assert.IsType<QuaBaseLinesMessage>(Decode(Message("bL",
                F(1), F(2), F(3), F(4), F(5), F(6), F(7), F(8), F(9), F(0.1f), F(0.2f), F(0.3f), B(4, 3, 1))));

            Assert.Equal(new float[] { 4, 5, 6 }, bl.Bl1);
            Assert.Equal(new byte[] { 4, 3, 1 }, bl.Sol);
        }

        [Fact]
        public void InsErrorWordToFlags()
        {
            Assert.Equal(new[] { error_flags_e.ERR_NO_IMU_MEAS, error_flags_e.ERR_NO_GNSS_VEL, error_flags_e.ERR_NO_GNSS_POS, error_flags_e.ERR_NO_STATIC_ALIGN },
                         GnssMsgDecoder.GetErrorList(0x020D));
        }
    }
}
