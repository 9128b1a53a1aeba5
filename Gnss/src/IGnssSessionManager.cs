/*
 * Defines a pool of GNSS sessions that also runs tasks on them. Observers receive SessionInfo
 * arrays. Sessions can be looked up, removed or locked by UUID into a chosen mode, and task
 * priority can be set by a list or by the preset methods.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Utilities;

namespace Gnss
{
    public interface IGnssSessionManager : IObservable<SessionInfo[]>, IDisposable
    {
        Task AddSession(IGnssSession session);

        Task AddTask(IGnssTask task);

        int SessionCount { get; }

        int FreeSessionCount { get; }

        int BusySessionCount { get; }

        SessionInfo[] SessionInfo { get; }

        Task<IGnssSession> RemoveSession(UUID uuid);

        void RemoveAllSessions();

        IGnssSession GetSessionByUuid(UUID uuid);

        IGnssSession NextSession { get; }

        void SetTaskPriority(List<Pq> priority);

        void SetFilePriority();

        void SetCorrectionPriority();

        Task<IGnssSession> LockSessionAsync(UUID uuid, GnssSessionMode mode);

        void ClearSessionTasks(GnssSession gnssSession);
    }
}
