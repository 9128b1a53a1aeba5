using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Controllers;
using Controllers.Receiver;
using Gnss;
using NetInterfaces;
using NetViewModem.Tests.GnssTests;
using SpectraInterfaces;
using Xunit;
using StandIn = ReceiverStandIn.Receiver;

namespace NetViewModem.Tests.ControllersTests
{
    /// <summary>
    /// The spectrum collectors against the receiver stand-in, run as ReceiverControls runs them: Init,
    /// LinkActionBlock, CollectBands (or Collect), Stop, CompleteAction.
    /// </summary>
    public class SpectrumTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        private static ActionBlock<ISpectrumValue[]> Sink(List<ISpectrumValue> values)
        {
            return new ActionBlock<ISpectrumValue[]>(v =>
            {
                lock (values) values.AddRange(v);
            });
        }

        /// <summary>
        /// The new collector collects each band it starts; every band ends on its own.
        /// </summary>
        [Fact]
        public async Task NewSpectrumCollectsEachBandItStarts()
        {
            using (var rig = await ReceiverRig.OpenAsync())
            {
                rig.Receiver.SetNewSpec();
                var spec = GnssSpectrumFactory.CreateSpectrum(rig.Receiver) as NewRcSpectrum;
                Assert.NotNull(spec);
                spec.NOut = 8;
                spec.Ants = new char[0];

                Assert.True(await spec.Init(new SpectrumInitParams()), spec.Error);
                var values = new List<ISpectrumValue>();
                var sink = Sink(values);
                spec.LinkActionBlock(sink);
                Assert.True(await spec.CollectBands(0));
                Assert.True(await spec.CollectBands(1));
                await spec.Stop();
                await spec.CompleteAction(sink);

                var points = values.Cast<BandSpectrumValue>().ToArray();
                Assert.Equal(new[] { "L1", "L2" }, points.Select(p => p.Band).Distinct());
                Assert.All(points, p => Assert.Equal(StandIn.SpectrumPoint(p.BandNum, p.Num), p.Spect.Single()));
                Assert.Equal(Enumerable.Range(0, 8), points.Where(p => p.Band == "L2").Select(p => p.Num).Distinct());
                Assert.All(points, p => Assert.Equal("filt", p.LogPint));
            }
        }

        /// <summary>
        /// Init stops at the first step the receiver refuses, before any message is ordered: a
        /// receiver without the spectrum gives its own error text, a refused setting the
        /// parameter error.
        /// </summary>
        [Theory]
        [InlineData("-/par/spectr/start", "unknown parameter")]
        [InlineData("ro /par/spectr/naver 10", "Spectrum parameter error.")]
        public async Task InitFailsAtTheStepTheReceiverRefuses(string paramLine, string error)
        {
            using (var rig = await ReceiverRig.OpenAsync(paramLine))
            {
                var spec = GnssSpectrumFactory.CreateSpectrum(rig.Receiver);

                Assert.False(await spec.Init(new SpectrumInitParams()));
                Assert.Contains(error, spec.Error);
                Assert.False(spec.Initialized);
                Assert.DoesNotContain(rig.StandIn.Commands, c => c.Contains("em,"));
            }
        }

        /// <summary>
        /// Cancel ends a collection that gets no data at once, and it counts as passing.
        /// </summary>
        [Fact]
        public async Task CancelEndsACollectionWithoutData()
        {
            using (var rig = await ReceiverRig.OpenAsync())
            {
                var spec = GnssSpectrumFactory.CreateSpectrum(rig.Receiver);
                Assert.True(await spec.Init(new SpectrumInitParams()), spec.Error);

                var collect = spec.Collect();
                await Task.Delay(300);
                Assert.True(spec.IsCollecting);
                spec.Cancel();

                Assert.Same(collect, await Task.WhenAny(collect, Task.Delay(Wait)));
                Assert.True(await collect);
                Assert.True(spec.IsCanceled);
                Assert.False(spec.IsCollecting);
            }
        }

        [Theory]
        [InlineData(Periods.Min15, 900)]
        [InlineData(Periods.Min30, 1800)]
        [InlineData(Periods.Hour1, 3600)]
        [InlineData(Periods.Hours3, 10800)]
        [InlineData(Periods.Hours24, 86400)]
        public void SchedulePeriodIsInSeconds(Periods period, int seconds)
        {
            Assert.Equal(seconds, ScheduleJob.PeriodFromPeriodWrap(period));
        }
    }
}
