using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Communication;
using Communication.Gnss;
using Communication.Radio;
using Xunit;

namespace NetViewModem.Tests.CommunicationTests
{
    public class FileTransferTests
    {
        private const byte Ack = 0x06, Nak = 0x15, Can = 0x18, Eot = 0x04;
        private const byte Ordinal = 0x02, Last = 0x04, Eob = 0x03;

        private static readonly byte[] File = Enumerable.Range(0, 1300).Select(i => (byte) (i * 7 + 3)).ToArray();

        /// <summary>
        /// XMODEM-1K receiver: asks with 'C', checks each block's number, complement and CRC,
        /// acknowledges good blocks and refuses bad ones.
        /// </summary>
        private static byte[] XModem1KReceiver(LoopbackPeer peer)
        {
            var received = new List<byte>();
            byte expected = 1;
            peer.Write((byte) 'C');
            while (true)
            {
                var header = peer.ReadByte();
                if (header == Eot)
                {
                    peer.Write(Ack);
                    return received.ToArray();
                }
                Assert.Equal(0x02, header);
                var number = peer.Read(2);
                var data = peer.Read(1024);
                var crc = peer.Read(2);
                var good = number[0] == expected && number[1] == (byte) ~expected && (crc[0] << 8 | crc[1]) == LoopbackPeer.Crc(data);
                if (good)
                {
                    received.AddRange(data);
                    expected++;
                }
                peer.Write(good ? Ack : Nak);
            }
        }

        /// <summary>
        /// DTP receiver: asks with NAK, checks the block numbers and the running CRC of every
        /// frame, and keeps the real length of the LAST frame. Refuses the first `refuse` frames.
        /// </summary>
        private static byte[] DtpReceiver(LoopbackPeer peer, int blockSize, int refuse = 0)
        {
            var received = new List<byte>();
            ushort crc = 0;
            ushort expected = 0;
            peer.Write(Nak);
            while (true)
            {
                var frame = peer.Read(3 + blockSize);
                var sum = BitConverter.ToUInt16(peer.Read(2), 0);
                Assert.Equal(Eob, peer.ReadByte());
                var frameCrc = LoopbackPeer.Crc(frame, crc);
                var count = BitConverter.ToInt16(frame, 1);
                var last = frame[0] == Last;
                if (refuse-- > 0 || sum != frameCrc || !last && (frame[0] != Ordinal || count != expected))
                {
                    peer.Write(Nak);
                    continue;
                }
                crc = frameCrc;
                expected++;
                received.AddRange(frame.Skip(3).Take(last ? count : blockSize));
                peer.Write(Ack);
                if (last)
                    return received.ToArray();
            }
        }

        [Fact]
        public async Task XModemUploadCompletes()
        {
            using (var peer = new LoopbackPeer())
            using (var session = await peer.OpenSessionAsync())
            using (var xmodem = new XModemSlow(session, Variants.XModem1K))
            {
                var receiving = Task.Run(() => XModem1KReceiver(peer));
                var sent = await Task.Run(() => xmodem.Send(File));
                var received = await receiving;

                Assert.Equal(TerminationReasonEnum.EndOfFile, xmodem.TerminationReason);
                Assert.Equal(File.Length, sent);
                Assert.Equal(2048, received.Length);
                Assert.Equal(File, received.Take(File.Length));
                Assert.All(received.Skip(File.Length), b => Assert.Equal(0x1A, b));
            }
        }

        [Fact]
        public async Task XModemCancelledByReceiverEndsWithError()
        {
            using (var peer = new LoopbackPeer())
            using (var session = await peer.OpenSessionAsync())
            using (var xmodem = new XModemSlow(session, Variants.XModem))
            {
                var receiving = Task.Run(() =>
                {
                    peer.Write(Nak);
                    Assert.Equal(0x01, peer.ReadByte());
                    peer.Read(2 + 128 + 1);
                    peer.Write(Can, Can);
                });
                var sent = await Task.Run(() => xmodem.Send(File));
                await receiving;

                Assert.Equal(0, sent);
                Assert.Equal(TerminationReasonEnum.CancelNotificationReceived, xmodem.TerminationReason);
                Assert.NotEmpty(xmodem.Error);
            }
        }

        [Theory]
        [InlineData(0)]
        [InlineData(2)]
        public async Task DtpUploadCompletes(int refusedFrames)
        {
            using (var peer = new LoopbackPeer())
            using (var session = await peer.OpenSessionAsync())
            using (var dtp = new DTP(session, 512))
            {
                var progress = new List<int>();
                dtp.Subscribe(new Progress(progress));
                var receiving = Task.Run(() => DtpReceiver(peer, 512, refusedFrames));
                await Task.Run(() => dtp.Send(File));
                var received = await receiving;

                Assert.Equal(TerminationReasonEnum.EndOfFile, dtp.TerminationReason);
                Assert.Equal(File, received);
                Assert.Equal(File.Length, dtp.TotalUserDataBytesSent);
                Assert.Equal(new[] {512, 1024, 1300}, progress.Where(p => p > 0));
                Assert.Empty(dtp.Error);
            }
        }

        [Fact]
        public async Task DtpNakedBlockEndsWithError()
        {
            using (var peer = new LoopbackPeer())
            using (var session = await peer.OpenSessionAsync())
            using (var dtp = new DTP(session, 512))
            {
                var receiving = Task.Run(() =>
                {
                    peer.Write(Nak);
                    var frames = new List<byte[]>();
                    for (var i = 0; i < dtp.MaxSenderRetries; i++)
                    {
                        frames.Add(peer.Read(3 + 512 + 3));
                        peer.Write(Nak);
                    }
                    return frames;
                });
                await Task.Run(() => dtp.Send(File));
                var resent = await receiving;

                Assert.Equal(TerminationReasonEnum.TooManyRetries, dtp.TerminationReason);
                Assert.NotEmpty(dtp.Error);
                Assert.All(resent, frame => Assert.Equal(resent[0], frame));
            }
        }

        [Fact]
        public async Task DtpDownloadCompletes()
        {
            using (var peer = new LoopbackPeer())
            using (var session = await peer.OpenSessionAsync())
            using (var dtp = new DTP(session, 512))
            using (var file = new MemoryStream())
            {
                var sending = Task.Run(() =>
                {
                    Assert.Equal(Nak, peer.ReadByte());
                    ushort crc = 0;
                    for (var block = 0; block * 512 < File.Length; block++)
                    {
                        var data = File.Skip(block * 512).Take(512).ToArray();
                        var last = (block + 1) * 512 >= File.Length;
                        var frame = new byte[3 + 512];
                        frame[0] = last ? Last : Ordinal;
                        BitConverter.GetBytes((short) (last ? data.Length : block)).CopyTo(frame, 1);
                        data.CopyTo(frame, 3);
                        crc = LoopbackPeer.Crc(frame, crc);
                        peer.Write(frame.Concat(BitConverter.GetBytes(crc)).Concat(new[] {Eob}).ToArray());
                        Assert.Equal(Ack, peer.ReadByte());
                    }
                });
                var reason = await Task.Run(() => dtp.Receive(file));
                await sending;

                Assert.Equal(TerminationReasonEnum.EndOfFile, reason);
                Assert.Equal(File, file.ToArray());
                Assert.Equal(File.Length, dtp.TotalDataBytesReceived);
            }
        }

        private class Progress : IObserver<int>
        {
            private readonly List<int> _values;

            public Progress(List<int> values)
            {
                _values = values;
            }

            public void OnNext(int value) => _values.Add(value);

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }
    }
}
