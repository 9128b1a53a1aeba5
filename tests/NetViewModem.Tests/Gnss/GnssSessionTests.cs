using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using DorvoTor.Interfaces;
using Gnss;
using Gnss.Greis;
using NetInterfaces;
using Xunit;

namespace NetViewModem.Tests.GnssTests
{
    /// <summary>
    /// GnssSession against the receiver stand-in, in the steps Controllers' GnssConnectionModel takes.
    /// </summary>
    public class GnssSessionTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);

        [Fact]
        public async Task OpensOverTcpAndDetectsTheReceiver()
        {
            using (var link = await StandInLink.OpenAsync())
            {
                var session = link.Session;

                Assert.True(await link.DetectAsync());
                Assert.Equal("A1B2C3D4E5F6", session.Id);
                Assert.Equal("TRIUMPH2", session.Model);
                Assert.Equal("TRG2", session.Board);

                // GnssConnectionModel.GetInitInfo
                var info = RcUtils.GetStaticInfo(await session.GetReplyAsync(GreisParamUtilities.MainInfoPacket));
                Assert.Equal("A1B2C3D4E5F6", info.ID);
                Assert.Equal("08154711", info.Serial);
                Assert.Equal(Vendor.JAVADGNSS, info.Vendor);
                var term = await session.GetSingleReplyAsync(GreisParamUtilities.CurTermPacket);
                Assert.True(term.Ok);
                Assert.Equal("/dev/tcp/a", term.Reply.Trim());
                Assert.True(string.IsNullOrEmpty(session.Error));
            }
        }

        /// <summary>
        /// A small WriteBlockSize splits the batch into several round trips.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(70)]
        public async Task BatchRepliesMatchTheirCommandsAndRefusedSetIsAnError(int writeBlockSize)
        {
            using (var link = await StandInLink.OpenAsync())
            {
                if (writeBlockSize > 0) link.Session.ChannelParams.WriteBlockSize = writeBlockSize;
                var commands = new IGreisCommand[]
                {
                    GreisParamUtilities.GetImuMsint,
                    GreisParamUtilities.SetRawMsint(50),
                    GreisParamUtilities.Parse("%raw%print,/par/raw/msint"),
                    GreisParamUtilities.Parse("%set_id%set,/par/rcv/id,X"),
                    GreisParamUtilities.Parse("%none%print,/par/none")
                };

                var replies = await link.Session.GetReplyAsync(commands);

                Assert.Equal(commands.Select(c => c.Comment), replies.Select(r => r.Comment));
                Assert.Equal("100", replies[0].Reply.Trim());
                Assert.True(replies[1].Ok);
                Assert.Equal("50", replies[2].Reply.Trim());
                Assert.True(replies[3].IsError);
                Assert.False(replies[3].Ok);
                Assert.True(replies[4].IsError);
                Assert.True(link.Receiver.TryGet("/par/rcv/id", out var id));
                Assert.Equal("A1B2C3D4E5F6", id);
            }
        }

        [Fact]
        public async Task ReplySplitAcrossTwoReadsIsStillMatched()
        {
            using (var link = await StandInLink.OpenAsync(r => r.SplitReplies = true))
            {
                var replies = await link.Session.GetReplyAsync(GreisParamUtilities.MainInfoPacket);

                Assert.Equal(6, replies.Length);
                Assert.All(replies, r => Assert.True(r.Ok));
                Assert.Equal("TRIUMPH2", replies.Single(r => r.Comment == "model").Reply.Trim());
            }
        }

        /// <summary>
        /// A silent port fails detection without an error (the caller then tries again); a command
        /// left unanswered gives null after its timeout, and the next one gets its own reply.
        /// </summary>
        [Fact]
        public async Task CommandWithoutReplyTimesOut()
        {
            using (var link = await StandInLink.OpenAsync(r => r.Silent = true))
            {
                Assert.False(await link.Session.DetectDevice());
                Assert.True(string.IsNullOrEmpty(link.Session.Error));

                var clock = Stopwatch.StartNew();
                var command = GreisParamUtilities.GetImuMode;
                Assert.Null(await link.Session.GetReplyAsync(command.GetCommand, command.Comment, 300));
                Assert.InRange(clock.ElapsedMilliseconds, 250, 3000);

                link.Receiver.Silent = false;
                var reply = await link.Session.GetSingleReplyAsync(GreisParamUtilities.GetMagMode);
                Assert.Equal("mag_mode", reply.Comment);
                Assert.True(reply.IsError);
            }
        }

        [Fact]
        public async Task EmStreamReachesTheFilteredLinkUntilDm()
        {
            using (var link = await StandInLink.OpenAsync())
            {
                var session = link.Session;
                var received = new BufferBlock<IGnssMessage>();
                session.LinkFilteredMessageBlock(received, new DataflowLinkOptions(), m => m.MessType == "~~");

                var em = await session.GetSingleReplyAsync(GreisParamUtilities.Parse("%em%em,/wrap/1,/msg/telneren/{RT,ET}:0.05"));
                Assert.True(em.Ok);
                for (var i = 0; i < 3; i++)
                    Assert.Equal("~~", (await received.ReceiveAsync(Wait)).MessType);

                var dm = await session.GetReplyAsync(GreisParamUtilities.DmEpoch);
                Assert.True(dm.Single().Ok);
                await Task.Delay(200);
                received.TryReceiveAll(out _);
                await Task.Delay(300);
                Assert.Equal(0, received.Count);
            }
        }

        [Fact]
        public async Task WrapMessagesReachTheirLinksWhateverTheirId()
        {
            using (var link = await StandInLink.OpenAsync())
            {
                var session = link.Session;
                var decoded = new BufferBlock<IGnssMessage>();
                session.LinkFilteredMessageBlock(decoded, new DataflowLinkOptions(), m => m.MessType == "~~");
                var gyro = new BufferBlock<IGnssMessage>();
                session.TelnerenRawSource.LinkTo(gyro, new DataflowLinkOptions {PropagateCompletion = true},
                    x => x is WrapGnssMessage message && message.Id == 4);

                await session.GetReplyAsync(new IGreisCommand[]
                {
                    GreisParamUtilities.Parse("%e50%em,/wrap/50,/msg/telneren/RT:0.02"),
                    GreisParamUtilities.Parse("%e4%em,/wrap/4,/msg/telneren/RT:0.05"),
                    GreisParamUtilities.Parse("%e1%em,/wrap/1,/msg/telneren/RT:0.05")
                });

                for (var i = 0; i < 5; i++)
                {
                    Assert.Equal("~~", (await decoded.ReceiveAsync(Wait)).MessType);
                    Assert.Equal(4, ((WrapGnssMessage) await gyro.ReceiveAsync(Wait)).Id);
                }
            }
        }

        /// <summary>
        /// The stand-in drops a client that sends nothing for 3.5 s. The ping loop starts before
        /// the session has a manager or any request (its first round, at 3 s, finds neither); the
        /// manager comes with a command at 3.15 s, and the ping at 6 s keeps the link past 6.65 s.
        /// </summary>
        [Fact]
        public async Task PingKeepsAnIdleSessionOpen()
        {
            using (var link = await StandInLink.OpenAsync(r => r.IdleTimeout = TimeSpan.FromSeconds(3.5)))
            using (var manager = new GnssSessionManager())
            {
                var session = link.Session;
                var clock = Stopwatch.StartNew();
                var ping = session.StartPing();

                await Task.Delay(3150);
                await manager.AddSession(session);
                Assert.NotNull(await session.GetSingleReplyAsync(GreisParamUtilities.CurTermPacket));

                await Task.Delay(7000 - (int) clock.ElapsedMilliseconds);
                Assert.Contains("%ping%print,/cur/term", link.Receiver.Commands);
                var command = GreisParamUtilities.CurTermPacket;
                var reply = await session.GetReplyAsync(command.GetCommand, command.Comment, 1000);
                Assert.Equal("/dev/tcp/a", reply.Single().Reply.Trim());

                session.StopPing();
                Assert.Same(ping, await Task.WhenAny(ping, Task.Delay(Wait)));
            }
        }

        [Fact]
        public async Task CloseRestoresThePortAndSendsTheBeforeCloseCommands()
        {
            using (var link = await StandInLink.OpenAsync())
            {
                var session = link.Session;
                Assert.True(await link.DetectAsync());
                await session.GetSingleReplyAsync(GreisParamUtilities.Parse("%em%em,/wrap/1,/msg/telneren/RT:0.05"));
                session.BeforeCloseCommand = new IGreisCommand[] {GreisParamUtilities.SetImuMode("on")};

                await session.CloseSessionAsync();

                var commands = link.Receiver.Commands.ToList();
                var em = commands.IndexOf("%em%em,/wrap/1,/msg/telneren/RT:0.05");
                var dm = commands.FindIndex(em, c => c == "dm");
                var beforeClose = commands.IndexOf("%set_imu_mode%set,/par/imu/mode,on");
                Assert.InRange(dm, em + 1, beforeClose - 1);
                Assert.True(link.Receiver.TryGet("/par/imu/mode", out var mode));
                Assert.Equal("on", mode);
                Assert.True(session.ClosedByUser);
                Assert.False(link.Transport.IsOpen);
            }
        }
    }
}
