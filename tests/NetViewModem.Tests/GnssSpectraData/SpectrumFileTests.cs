using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GnssSpectraData;
using SpectraInterfaces;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.GnssSpectraDataTests
{
    public class SpectrumFileTests
    {
        [Fact]
        public void CaptureSavedAsJsonLoadsBackWithReceiverAndBands()
        {
            var l1 = new SpectrumData { Band = "GpsL1", MinFreqRaw = 1570000, FreqStepRaw = 10, LastNum = 1 };
            l1.SpectrumPoints.Add(new SpectrumPoint { Number = 0, Spec = -40, AgcMin = 3, AgcMax = double.NaN });
            l1.SpectrumPoints.Add(new SpectrumPoint { Number = 1, Spec = -41, AgcMin = 4, AgcMax = 5 });
            var spectrum = new ReceiverSpectrum
            {
                title = "16-09/4",
                date = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Utc),
                receiver_info = new ReceiverSpectrumInfoBase { model = "SIGMA", serial = "S1", lat = 55.75 },
                Spectrums = new List<SpectrumData> { l1, new SpectrumData { Band = "GlnL1", NotAvailable = true } },
                conditions = new SpectrumCondition()
            };
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".spm");
            try
            {
                spectrum.JsonSerializeToFile(path);
                var back = ConvertUtils.JsonDeserializeFromFile(typeof(ReceiverSpectrum), path) as ReceiverSpectrum;

                Assert.NotNull(back);
                Assert.Equal("16-09/4", back.title);
                Assert.Equal("SIGMA", back.receiver_info.model);
                Assert.Equal(55.75, back.receiver_info.lat);
                var bands = back.Spectrums.ToList();
                Assert.Equal(2, bands.Count);
                Assert.Equal(2, bands[0].SpectrumPoints.Count);
                Assert.True(double.IsNaN(bands[0].SpectrumPoints[0].AgcMax));
                Assert.Equal(1570.0, bands[0].MinFreq);
                Assert.Equal(0.01, bands[0].FreqStep, 9);
                Assert.True(bands[0].IsNotEmpty);
                Assert.True(bands[1].NotAvailable);

                var index = ReceiverSpectrumBands.Create(back);
                Assert.Equal(new[] { "GpsL1", "GlnL1" }, index.Bands);
                Assert.Equal(spectrum.date, index.Date);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Theory]
        [InlineData("W1", "gpsl1", true)]
        [InlineData("W1", "gall1", false)]
        [InlineData("W2", "gale6", true)]
        [InlineData("W3", "beib2", true)]
        [InlineData("W3", "gpsl1", false)]
        [InlineData("11", "0", true)]
        public void WideBandCoversTheBandsOfItsGroup(string wide, string band, bool inside)
        {
            var wideBand = new SpectrumData { Band = wide };
            Assert.True(wideBand.IsComplexBand);

            bool found = SpectrumData.W1(wide) ? SpectrumData.InW1Band(band)
                : SpectrumData.W2(wide) ? SpectrumData.InW2Band(band)
                : SpectrumData.W3(wide) && SpectrumData.InW3Band(band);

            Assert.Equal(inside, found);
        }

        [Fact]
        public void InnerBandIsOneWhoseFrequenciesOverlap()
        {
            var w1 = new SpectrumData { Band = "W1", MinFreqRaw = 1559000, FreqStepRaw = 50, LastNum = 1000 };
            var l1 = new SpectrumData { Band = "GpsL1", MinFreqRaw = 1570000, FreqStepRaw = 10, LastNum = 1000 };
            var l2 = new SpectrumData { Band = "GpsL2", MinFreqRaw = 1222000, FreqStepRaw = 10, LastNum = 1000 };
            var down = new SpectrumData { Band = "GlnL1", MinFreqRaw = 1615000, FreqStepRaw = -10, LastNum = 1000 };

            Assert.True(w1.IsIntersected(l1));
            Assert.True(l1.IsIntersected(w1));
            Assert.False(w1.IsIntersected(l2));
            Assert.True(w1.IsIntersected(down));
            Assert.False(l1.IsComplexBand);
        }

        [Fact]
        public void BandsAreCollectedByRisingFrequency()
        {
            var parameters = new SpectrumParams
            {
                BandsFreqs = new[]
                {
                    new BandFreqs { Bands = new[] { "GpsL1", "GpsL2", "GpsL5" }, MinFreq = new double[] { 1570000, 1222000, 1171000 } }
                },
                BandsToCollect = new[] { "GpsL1", "Extra", "GpsL5", "GpsL1" }
            };

            Assert.Equal(new[] { "GpsL5", "GpsL1", "Extra" }, parameters.GetOrderedBandsToCollect());
        }
    }
}
