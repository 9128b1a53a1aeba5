using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Utilities;
using Xunit;

namespace NetViewModem.Tests.UtilitiesTests
{
    public class PipelineTests
    {
        private class LineHandler : IChunkHandler<string>
        {
            private string _rest = string.Empty;

            public IChunk<string> ProcessData(byte[] data)
            {
                var text = _rest + Encoding.ASCII.GetString(data);
                var end = text.LastIndexOf('\n');
                if (end < 0)
                {
                    _rest = text;
                    return null;
                }
                _rest = text.Substring(end + 1);
                return new Chunk<string> { Data = text.Substring(0, end).Split('\n') };
            }
        }

        private class CollectingConsumer<T> : ChunkConsumer<T>
        {
            public readonly List<T> Items = new List<T>();

            public CollectingConsumer()
            {
                InitActionBlock();
            }

            public override void ConsumeChunk(T[] data)
            {
                Items.AddRange(data);
            }
        }

        [Fact]
        public async Task BytesBecomeChunksForTheLinkedConsumer()
        {
            var protocol = new ChunkProtocol<string>(new LineHandler());
            var consumer = new CollectingConsumer<string>();
            var nothing = new ActionBlock<IChunk<string>>(c => { });
            protocol.LinkFilteredConsumer(consumer.TargetBlock, c => c != null);
            // Null chunks (no complete line yet) go to a second link, so they do not block the source.
            protocol.LinkConsumer(nothing);

            protocol.SourceBlock.Post(Encoding.ASCII.GetBytes("$GPGGA,1\n$GP"));
            protocol.SourceBlock.Post(Encoding.ASCII.GetBytes("RMC,2"));
            protocol.SourceBlock.Post(Encoding.ASCII.GetBytes("\nlast\n"));
            protocol.SourceBlock.Complete();
            await consumer.TargetBlock.Completion;

            Assert.Equal(new[] { "$GPGGA,1", "$GPRMC,2", "last" }, consumer.Items);
        }

        [Fact]
        public async Task RawHandlerPassesBytesThrough()
        {
            var protocol = new ChunkProtocol<byte>(new RawChunkHandler());
            var consumer = new CollectingConsumer<byte>();
            protocol.LinkConsumer(consumer.TargetBlock);

            protocol.SourceBlock.Post(new byte[] { 1, 2 });
            protocol.SourceBlock.Post(new byte[] { 3 });
            protocol.SourceBlock.Complete();
            await consumer.TargetBlock.Completion;

            Assert.Equal(new byte[] { 1, 2, 3 }, consumer.Items.ToArray());
        }

        [Fact]
        public async Task PeriodicTaskRunsUntilTheTokenIsCancelled()
        {
            var cts = new CancellationTokenSource();
            var count = 0;
            var task = TaskUtilities.Run(() => Interlocked.Increment(ref count), System.TimeSpan.FromMilliseconds(10), cts.Token);

            while (Volatile.Read(ref count) < 3)
                await Task.Delay(10);
            cts.CancelToken();
            await task;
            var stopped = Volatile.Read(ref count);
            await Task.Delay(100);

            Assert.True(task.IsCompleted && !task.IsFaulted);
            Assert.InRange(Volatile.Read(ref count), stopped, stopped + 1);
        }
    }
}
