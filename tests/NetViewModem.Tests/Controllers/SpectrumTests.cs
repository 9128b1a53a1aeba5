using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Controllers;
using Controllers.GnssModem;
using Controllers.Receiver;
using Gnss;
using ModemSpectraData;
using NetInterfaces;
using NetViewModem.Tests.GnssTests;
using SpectraInterfaces;
using Xunit;
using StandIn = ReceiverStandIn.Receiver;

namespace NetViewModem.Tests.ControllersTests
{
    /// <summary>
    /// The spectrum collectors against the receiver stand-in, run as 015 runs them: Init,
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
        /// The factory gives the old collector for a receiver without the new spectrum; its sweep
        /// is collected up to the final frequency number, with the settings sent first and the
        /// messages disabled and the sweep stopped after.
        /// </summary>
        [Fact]
        public async Task OldSpectrumSweepIsCollectedUpToItsFinalFrequency()
        {
            using (var rig = await ReceiverRig.OpenAsync())
            {
                var spec = GnssSpectrumFactory.CreateSpectrum(rig.Receiver) as RcSpectrum;
                Assert.NotNull(spec);
                Assert.IsNotType<NewRcSpectrum>(spec);

                Assert.True(await spec.Init(new SpectrumInitParams { NAver = 20, MAver = SpectrumMode.max }), spec.Error);
                Assert.Equal("20", rig.Param("/par/spectr/naver"));
                Assert.Equal("max", rig.Param("/par/spectr/maver"));
                var values = new List<ISpectrumValue>();
                var sink = Sink(values);
                spec.LinkActionBlock(sink);

                Assert.True(await spec.CollectBands());
                Assert.True(await spec.Stop());
                await spec.CompleteAction(sink);

                var sweep = values.Cast<SpectrumValue>().ToArray();
                Assert.Equal(new[] { 0, 1, 2 }, sweep.Select(v => v.Num));
                Assert.Equal(Enumerable.Range(0, 4).Select(i => StandIn.SpectrumPoint(1, i)), sweep[1].Spect);
                Assert.Equal(2, spec.LastValue);
                Assert.True(string.IsNullOrEmpty(spec.Error));
                Assert.False(spec.IsCollecting);
                Assert.Equal("off", rig.Param("/par/spectr/start"));
                Assert.Contains(rig.StandIn.Commands, c => c.EndsWith("dm,,/msg/telneren/sP"));
            }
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

        /// <summary>
        /// The radio scan of the receiver's modem: points that come before the scan parameters are
        /// known are held, then passed on with the first one after; the collection runs until
        /// cancelled, and stopping switches the modem back.
        /// </summary>
        [Fact]
        public async Task RadioScanIsCollectedUntilCancelled()
        {
            using (var rig = await ReceiverRig.OpenAsync())
            {
                var modem = new ScanningModem();
                var spec = new RadioSpectrum(rig.Receiver, modem);
                Assert.True(await spec.Init(), spec.Error);
                Assert.Equal(string.Empty, await spec.StartSpec());
                var values = new List<ISpectrumValue>();
                var sink = Sink(values);
                spec.LinkActionBlock(sink);
                var parameters = spec.WaitForParams().ContinueWith(t => spec.Initialized = string.IsNullOrEmpty(t.Result));
                var collect = spec.Collect();

                Assert.True(await parameters);
                Assert.Same(modem.SpecParams, spec.SpectrumParams);
                var deadline = DateTime.UtcNow + Wait;
                while (DateTime.UtcNow < deadline && values.Count < 4)
                    await Task.Delay(100);
                spec.Cancel();
                Assert.True(await collect);
                await spec.Stop();
                await spec.CompleteAction(sink);

                var scan = values.Cast<ModemSpectrum>().ToArray();
                Assert.True(scan.Length >= 4);
                Assert.Equal(new[] { 403000, 403025, 403050, 403000 }, scan.Take(4).Select(s => s.CurFrq));
                Assert.Equal(new[] { -95, -80, -101, -95 }, scan.Take(4).Select(s => s.CurAmp));
                Assert.Equal(new[] { "store b dev/ser/b", "prepare", "scan", "params", "off b", "restore" }, modem.Calls.Distinct());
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

        /// <summary>
        /// The receiver's spectrum modem on driver b, always in scan mode; it records what the
        /// collector asks of it.
        /// </summary>
        private class ScanningModem : IGnssModem
        {
            public List<string> Calls { get; } = new List<string>();
            public char PairDriver => 'a';
            public char DcDriver => 'a';
            public char SpecDriver => 'b';
            public char InternalDriver { get; set; } = 'a';
            public ModemDriverState PairDriverState => new ModemDriverState();
            public ModemDriverState DcDriverState => new ModemDriverState();
            public ModemDriverState SpecDriverState => new ModemDriverState { Driver = 'b', ModemPortRaw = "/dev/ser/b", ModemState = "scan" };
            public ModemDriverState InternalDriverState => new ModemDriverState();
            public bool BltMode => false;
            public bool IsPaired => false;
            public IEnumerable<BltPortState> BltPorts { get; set; }
            public string Out { get; set; }
            public bool IsInternalModemReady => true;
            public bool IsInternalModemOff => false;
            public ModemSpectrumParams SpecParams { get; } = new ModemSpectrumParams { MinFreq = 403000, MaxFreq = 403050, FreqStep = 25 };
            public PairingWaiting PairingWaiting { get; set; }

            private Task<T> Call<T>(string call, T result)
            {
                lock (Calls) Calls.Add(call);
                return Task.FromResult(result);
            }

            public Task<bool> ModemModeStoreAsync(char driver, string port) => Call($"store {driver} {port}", true);
            public Task<bool> ModemModeOffAsync(char driver) => Call($"off {driver}", true);
            public Task ModemModeRestoreAsync() => Call("restore", true);
            public Task<string> PrepareSpectrum() => Call("prepare", string.Empty);
            public Task<string> SetModeScan() => Call("scan", string.Empty);
            public Task<string> GetSpectrumParams() => Call("params", string.Empty);
            public Task<bool> RefreshSpecPortAndStateAsync() => Task.FromResult(true);
            public Task<string[]> GetModemPortModeStateAsync(char driver) => Task.FromResult(new string[0]);
            public Task<bool> RefreshPairPortAndStateAsync() => Task.FromResult(true);
            public Task<bool> RefreshInternalPortAndStateAsync() => Task.FromResult(true);
            public Task<bool> RefreshDcPortAndStateAsync() => Task.FromResult(true);
            public Task RefreshBltPortsAsync() => Task.FromResult(0);
            public Task<bool> CheckBltModeAsync() => Task.FromResult(false);
            public Task<string> CheckDevicesForPairingAsync() => Task.FromResult(string.Empty);
            public Task<string> CheckDevicesForUnpairingAsync(string pairedBlt) => Task.FromResult(string.Empty);
            public Task<string> GetChanAddrAsync(char bltPort) => Task.FromResult(string.Empty);
            public Task<string> GetModemInternalIdAsync() => Task.FromResult(string.Empty);
            public Task RefreshAllDriverPortAndStateAsync() => Task.FromResult(0);
            public Task CheckPairingWaiting() => Task.FromResult(0);
            public Task<string[]> GetBltAddrAndPinAsync() => Task.FromResult(new string[0]);
            public Task<bool> OwnAddressSendAsync(char bltPort, string ownAddr) => Task.FromResult(false);
            public Task<bool> CheckBltAsync(string ownAddr) => Task.FromResult(false);
            public Task<bool> CheckBltOffAsync(char bltPort) => Task.FromResult(false);
        }
    }
}
