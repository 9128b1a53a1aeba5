/*
 * A unit of work that runs on a session, carries a priority and signals through TaskCompletion.
 */
using System.Threading.Tasks;

namespace Gnss
{
    public interface IGnssTask
    {
        Pq Priority { get; }

        IGnssSession Session { get; }

        Task<IGnssTask> ApplyTask(IGnssSession session);
        TaskCompletionSource<bool> TaskCompletion { get;  }
        TaskSortHelper SortHelper { get; set; }
        bool IsMinPriority { get; }
    }
}
