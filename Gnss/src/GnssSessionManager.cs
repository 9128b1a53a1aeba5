using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Utilities;

namespace Gnss
{
    /// <summary>
    /// Holds a receiver's sessions, each with its own queue of tasks run one at a time, highest
    /// priority first (equal priorities in the order queued). A session locked into a mode other
    /// than Cmd or Idle takes no tasks until it is locked back into Cmd. Observers get a snapshot
    /// of the sessions whenever one is added, removed or locked.
    /// </summary>
    public class GnssSessionManager : IGnssSessionManager
    {
        private class SessionEntry
        {
            public IGnssSession Session;
            public readonly List<IGnssTask> Tasks = new List<IGnssTask>();
            /// <summary>
            /// The run through the queue; null while the session is idle.
            /// </summary>
            public Task Running;

            public bool IsLocked => Session.Mode != GnssSessionMode.Cmd && Session.Mode != GnssSessionMode.Idle;
            public bool IsBusy => Running != null || IsLocked;
        }

        /// <summary>
        /// While files are transferred, list requests (file lists) come right after exclusive work.
        /// </summary>
        private static readonly Pq[] FilePriority =
            {Pq.None, Pq.SessTask, Pq.ParamsSingle, Pq.MesStream, Pq.ParamsList, Pq.Exclusively};

        /// <summary>
        /// While corrections flow, ordering messages goes before everything else.
        /// </summary>
        private static readonly Pq[] CorrectionPriority =
            {Pq.None, Pq.SessTask, Pq.ParamsList, Pq.ParamsSingle, Pq.Exclusively, Pq.MesStream};

        private readonly List<SessionEntry> _sessions = new List<SessionEntry>();
        private readonly Observable<SessionInfo[]> _observable = new Observable<SessionInfo[]>();
        private readonly object _locker = new object();
        private TaskSortHelper _sortHelper = new TaskSortHelper();
        private bool _disposed;

        #region sessions

        public Task AddSession(IGnssSession session)
        {
            lock (_locker)
            {
                if (_sessions.Any(s => s.Session.Uuid == session.Uuid)) return Task.FromResult(0);
                session.SetManager(this);
                _sessions.Add(new SessionEntry {Session = session});
            }
            NotifySessions();
            return Task.FromResult(0);
        }

        public int SessionCount
        {
            get { lock (_locker) return _sessions.Count; }
        }

        public int FreeSessionCount
        {
            get { lock (_locker) return _sessions.Count(s => !s.IsBusy); }
        }

        public int BusySessionCount
        {
            get { lock (_locker) return _sessions.Count(s => s.IsBusy); }
        }

        public SessionInfo[] SessionInfo
        {
            get
            {
                lock (_locker)
                    return _sessions.Select(s => new SessionInfo
                    {
                        Uuid = s.Session.Uuid,
                        Info = s.Session.ChannelInfo,
                        CurTerm = s.Session.CurTerm
                    }).ToArray();
            }
        }

        /// <summary>
        /// Takes the session out (its queued tasks end unfinished) and returns it; it is not
        /// closed here. Null when no session has this uuid.
        /// </summary>
        public Task<IGnssSession> RemoveSession(UUID uuid)
        {
            SessionEntry entry;
            lock (_locker)
            {
                entry = Find(uuid);
                if (entry == null) return Task.FromResult<IGnssSession>(null);
                _sessions.Remove(entry);
                DropTasks(entry);
            }
            NotifySessions();
            return Task.FromResult(entry.Session);
        }

        public void RemoveAllSessions()
        {
            UUID[] uuids;
            lock (_locker) uuids = _sessions.Select(s => s.Session.Uuid).ToArray();
            foreach (var uuid in uuids) RemoveSession(uuid);
        }

        public IGnssSession GetSessionByUuid(UUID uuid)
        {
            lock (_locker) return Find(uuid)?.Session;
        }

        /// <summary>
        /// The unlocked session with the least work waiting, the larger block size first; null
        /// when every session is locked.
        /// </summary>
        public IGnssSession NextSession
        {
            get { lock (_locker) return NextEntry()?.Session; }
        }

        /// <summary>
        /// Locks the session into mode once the task it runs has ended; tasks still queued for it
        /// move to another session when they were not meant for this one, else end unfinished.
        /// Locking into Cmd or Idle gives the session back to the queue.
        /// </summary>
        public async Task<IGnssSession> LockSessionAsync(UUID uuid, GnssSessionMode mode)
        {
            SessionEntry entry;
            Task running;
            List<IGnssTask> moved;
            lock (_locker)
            {
                entry = Find(uuid);
                if (entry == null) return null;
                entry.Session.Mode = mode;
                running = entry.Running;
                moved = entry.IsLocked ? entry.Tasks.ToList() : new List<IGnssTask>();
                foreach (var task in moved) entry.Tasks.Remove(task);
            }
            foreach (var task in moved)
            {
                if (task.Session == null) AddTaskToQueue(task);
                else task.TaskCompletion.TrySetResult(false);
            }
            // The run stops after its current task once the session is locked.
            if (running != null && entry.IsLocked) await running;
            NotifySessions();
            return entry.Session;
        }

        public void ClearSessionTasks(GnssSession gnssSession)
        {
            lock (_locker)
            {
                var entry = Find(gnssSession.Uuid);
                if (entry != null) DropTasks(entry);
            }
        }

        #endregion

        #region tasks

        /// <summary>
        /// Queues the task on its own session when it names one, else on NextSession; the returned
        /// task ends when the work is done. A task of the lowest priorities is not queued on a
        /// session that has work already, and a task no session can take ends at once; both end
        /// false.
        /// </summary>
        public Task AddTask(IGnssTask task)
        {
            return AddTaskToQueue(task);
        }

        private Task<bool> AddTaskToQueue(IGnssTask task)
        {
            lock (_locker)
            {
                task.SortHelper = _sortHelper;
                var entry = task.Session != null ? Find(task.Session.Uuid) : NextEntry();
                if (entry == null || entry.IsLocked || (task.IsMinPriority && entry.Running != null))
                {
                    task.TaskCompletion.TrySetResult(false);
                    return task.TaskCompletion.Task;
                }
                entry.Tasks.Add(task);
                if (entry.Running == null) entry.Running = RunQueue(entry);
                return task.TaskCompletion.Task;
            }
        }

        private async Task RunQueue(SessionEntry entry)
        {
            // Leaves the caller (and its lock) before the first task starts.
            await Task.Yield();
            while (true)
            {
                IGnssTask task;
                lock (_locker)
                {
                    task = entry.IsLocked || !_sessions.Contains(entry) ? null : TakeNext(entry);
                    if (task == null)
                    {
                        entry.Running = null;
                        return;
                    }
                }
                try
                {
                    await task.ApplyTask(entry.Session);
                }
                catch (Exception e)
                {
                    Logger.TraceError(e);
                }
                // A task that failed has not set its result.
                task.TaskCompletion.TrySetResult(false);
            }
        }

        private IGnssTask TakeNext(SessionEntry entry)
        {
            IGnssTask next = null;
            foreach (var task in entry.Tasks)
                if (next == null || _sortHelper.Compare(task.Priority, next.Priority) > 0)
                    next = task;
            if (next != null) entry.Tasks.Remove(next);
            return next;
        }

        public void SetTaskPriority(List<Pq> priority)
        {
            lock (_locker)
            {
                _sortHelper = new TaskSortHelper(priority);
                foreach (var task in _sessions.SelectMany(s => s.Tasks)) task.SortHelper = _sortHelper;
            }
        }

        public void SetFilePriority()
        {
            SetTaskPriority(FilePriority.ToList());
        }

        public void SetCorrectionPriority()
        {
            SetTaskPriority(CorrectionPriority.ToList());
        }

        #endregion

        private SessionEntry Find(UUID uuid)
        {
            return _sessions.FirstOrDefault(s => s.Session.Uuid == uuid);
        }

        private SessionEntry NextEntry()
        {
            return _sessions.Where(s => !s.IsLocked)
                .OrderBy(s => s.Tasks.Count + (s.Running != null ? 1 : 0))
                .ThenByDescending(s => s.Session.ChannelParams?.BlockSize ?? 0)
                .FirstOrDefault();
        }

        private static void DropTasks(SessionEntry entry)
        {
            foreach (var task in entry.Tasks) task.TaskCompletion.TrySetResult(false);
            entry.Tasks.Clear();
        }

        private void NotifySessions()
        {
            _observable.Notify(SessionInfo);
        }

        public IDisposable Subscribe(IObserver<SessionInfo[]> observer)
        {
            var unsubscriber = _observable.Subscribe(observer);
            observer.OnNext(SessionInfo);
            return unsubscriber;
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            RemoveAllSessions();
            _observable.NotifyCompleted();
        }
    }
}
