using System;
using System.Threading.Tasks;
using Gnss;
using NetInterfaces;
using ReceiverStandIn;
using Xunit;

namespace NetViewModem.Tests.GnssTests
{
    /// <summary>
    /// The stand-in (its params.txt with the given lines put over it; "-path" drops one), a
    /// detected session to it, and the GnssReceiver holding that session, made as Controllers makes it.
    /// </summary>
    internal sealed class ReceiverRig : IDisposable
    {
        public Receiver StandIn;
        public GnssReceiver Receiver;

        public static Task<ReceiverRig> OpenAsync(params string[] paramLines)
        {
            return OpenAsync(null, paramLines);
        }

        /// <summary>
        /// As OpenAsync(paramLines), with setUp applied to the stand-in before it starts.
        /// </summary>
        public static async Task<ReceiverRig> OpenAsync(Action<Receiver> setUp, params string[] paramLines)
        {
            var standIn = StandInLink.NewStandIn(paramLines);
            setUp?.Invoke(standIn);
            var link = await StandInLink.OpenAsync(standIn);
            var session = link.Session;
            Assert.True(await link.DetectAsync());
            var receiver = new GnssReceiver(session.Id, session.Model, Vendor.unknown);
            await receiver.AddSession(session);
            return new ReceiverRig { StandIn = standIn, Receiver = receiver };
        }

        public string Param(string path)
        {
            Assert.True(StandIn.TryGet(path, out var value), path);
            return value;
        }

        public void Dispose()
        {
            Receiver.Dispose();
            StandIn.Stop();
        }
    }
}