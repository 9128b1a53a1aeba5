using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Communication.Transport;
using Gnss;
using Xunit;

namespace NetViewModem.Tests.GnssTests
{
    public class GnssSessionManagerTests
    {
        /// <summary>
        /// Records the order tasks run in; the first one can be held to let others queue.
        /// </summary>
        private class RecordingTask : GnssTask<int>
        {
            private readonly List<Pq> _log;
            private readonly Task _gate;

            public RecordingTask(Pq priority, List<Pq> log, Task gate = null) : base(priority)
            {
                _log = log;
                _gate = gate ?? Task.FromResult(0);
            }

            public TaskCompletionSource<bool> Started { get; } = new TaskCompletionSource<bool>();

            public override async Task<IEnumerable<int>> ApplyConcreteTask()
            {
                Started.TrySetResult(true);
                await _gate;
                lock (_log) _log.Add(Priority);
                return new[] {1};
            }
        }

        private static GnssSession NewSession()
        {
            return new GnssSession(new TcpTransport("127.0.0.1", 1, "", "", false));
        }

        [Fact]
        public async Task QueuedTasksRunHighestPriorityFirst()
        {
            using (var manager = new GnssSessionManager())
            using (var session = NewSession())
            {
                await manager.AddSession(session);
                var log = new List<Pq>();
                var gate = new TaskCompletionSource<bool>();

                var held = new RecordingTask(Pq.ParamsSingle, log, gate.Task);
                var first = manager.AddTask(held);
                await held.Started.Task;
                var tasks = new[]
                {
                    manager.AddTask(new RecordingTask(Pq.ParamsList, log)),
                    manager.AddTask(new RecordingTask(Pq.Exclusively, log)),
                    manager.AddTask(new RecordingTask(Pq.ParamsList, log)),
                    manager.AddTask(new RecordingTask(Pq.MesStream, log))
                };
                Assert.Equal(1, manager.BusySessionCount);
                gate.SetResult(true);
                await Task.WhenAll(tasks);
                await first;

                Assert.Equal(new[] {Pq.ParamsSingle, Pq.Exclusively, Pq.MesStream, Pq.ParamsList, Pq.ParamsList}, log.ToArray());
            }
        }

        /// <summary>
        /// A locked session takes no tasks: they go to the free one, or fail when none is left.
        /// </summary>
        [Fact]
        public async Task LockedSessionTakesNoTasks()
        {
            using (var manager = new GnssSessionManager())
            using (var first = NewSession())
            using (var second = NewSession())
            {
                var seen = new List<SessionInfo[]>();
                manager.Subscribe(new Observer(seen));
                await manager.AddSession(first);
                await manager.AddSession(second);

                Assert.Same(first, await manager.LockSessionAsync(first.Uuid, GnssSessionMode.Exclusive));
                Assert.Same(second, manager.NextSession);
                var task = new RecordingTask(Pq.ParamsSingle, new List<Pq>());
                await manager.AddTask(task);
                Assert.Same(second, task.Session);

                await manager.LockSessionAsync(second.Uuid, GnssSessionMode.MessageStream);
                var refused = new RecordingTask(Pq.ParamsSingle, new List<Pq>());
                await manager.AddTask(refused);
                Assert.False(await refused.TaskCompletion.Task);
                Assert.Null(manager.NextSession);

                Assert.Equal(2, seen[seen.Count - 1].Length);
                Assert.Same(first, await manager.RemoveSession(first.Uuid));
                Assert.Equal(second.Uuid, seen[seen.Count - 1][0].Uuid);
            }
        }

        private class Observer : IObserver<SessionInfo[]>
        {
            private readonly List<SessionInfo[]> _seen;

            public Observer(List<SessionInfo[]> seen)
            {
                _seen = seen;
            }

            public void OnNext(SessionInfo[] value)
            {
                _seen.Add(value);
            }

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }
    }
}
