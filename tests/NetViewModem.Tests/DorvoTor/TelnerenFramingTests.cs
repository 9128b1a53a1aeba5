using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DorvoTor;
using DorvoTor.Enums;
using Xunit;
using static NetViewModem.Tests.DorvoTorTests.Greis;

namespace NetViewModem.Tests.DorvoTorTests
{
    public class TelnerenFramingTests
    {
        // The header mask the Gnss GnssChunkHandler gives the handler: replies and wrapped messages.
        private static readonly Regex ReplyOrWrap = new Regex(@"(RE|ER|>>)([0-9a-fA-F]{3})");
        // Plain binary messages: any other id is framed as RawMess and its checksum is checked.
        private static readonly Regex BinaryMessage = new Regex(@"([A-Za-z~:]{2})([0-9a-fA-F]{3})");

        [Fact]
        public void ReplyAndWrappedMessageCutAcrossTwoReads()
        {
            var reply = Encoding.ASCII.GetBytes("RE00A%ver%1.2\r\n");
            var inner = Message("PG", D(0.5), D(0.25), D(100.0), F(1.5f), B(4));
            var wrapped = Wrap(7, inner);
            var stream = reply.Concat(wrapped).ToArray();
            var handler = new TelnerenChunkHandler(ReplyOrWrap);

            var first = handler.ProcessData(stream.Take(reply.Length + 20).ToArray());
            var second = handler.ProcessData(stream.Skip(reply.Length + 20).ToArray());

            var re = Assert.Single(first.Data);
            Assert.Equal(RawGnssType.Reply, re.Type);
            Assert.Equal("%ver%1.2\r\n", Encoding.ASCII.GetString(re.Body));

            var wrap = Assert.Single(second.Data);
            Assert.Equal(RawGnssType.Epochs, wrap.Type);
            Assert.Equal(">>026", wrap.Header);
            Assert.True(wrap.Validate());
            Assert.Equal(wrapped.Skip(5).ToArray(), wrap.Body);

            var message = new GnssMessage(wrap.Header, wrap.Body);
            Assert.Equal(">>", message.MessType);
            Assert.Equal(inner.Length + 3, message.Lenght);
            Assert.Equal(inner, message.Body.Skip(1).Take(inner.Length).ToArray());
        }

        [Fact]
        public void FrameWithBadChecksumIsRefused()
        {
            var good = Message("PG", D(0.5), D(0.25), D(100.0), F(1.5f), B(4));
            var bad = good.ToArray();
            bad[bad.Length - 1] ^= 0x01;
            var wrappedBad = Wrap(7, good);
            wrappedBad[wrappedBad.Length - 1] = (byte)(wrappedBad[wrappedBad.Length - 1] == (byte)'0' ? '1' : '0');

            Assert.Single(new TelnerenChunkHandler(BinaryMessage).ProcessData(good).Data);
            Assert.Null(new TelnerenChunkHandler(BinaryMessage).ProcessData(bad));
            Assert.False(new RawGnss { Type = RawGnssType.Epochs, Raw = wrappedBad }.Validate());
        }
    }
}
