/*
 * Base for prioritized GNSS jobs whose concrete work yields items of T. ApplyTask stores the
 * session first so ApplyConcreteTask can use it, then resolves TaskCompletion with true only when
 * that work returned a non-null, non-empty sequence. Tasks sort by SortHelper comparing their
 * priorities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvoTor.Interfaces;
using Utilities;

namespace Gnss
{
    public abstract class GnssTask<T> : IGnssTask, IComparable
    {
        public GnssTask(Pq priority)
        {
            Priority = priority;
        }

        #region Implementation of IGnssTask

        public TaskCompletionSource<bool> TaskCompletion { get; } = new TaskCompletionSource<bool>();

        public TaskSortHelper SortHelper { get; set; } = new TaskSortHelper();

        /// <summary>
        /// False when SortHelper is null; otherwise true for priority indexes 0 and 1.
        /// </summary>
        public bool IsMinPriority => SortHelper != null && SortHelper.GetPriorityInd(Priority) < 2;

        public abstract Task<IEnumerable<T>> ApplyConcreteTask();

        public virtual async Task<IGnssTask> ApplyTask(IGnssSession session)
        {
            Session = session;
            var data = await ApplyConcreteTask();
            try
            {
                // Sets the result only once, leaving a completion already set elsewhere untouched.
                if (!TaskCompletion.Task.IsCompleted)
                    TaskCompletion.SetResult(data != null && data.Count() > 0);
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex);
            }
            return this;
        }
        #endregion

        public Pq Priority { get; private set; }
        public IGnssSession Session { get; protected set; }

        public int CompareTo(object obj)
        {
            var task = obj as IGnssTask;
            if (task != null)
                return SortHelper.Compare(Priority, task.Priority);
            // Any object that is not an IGnssTask compares as coming after this task.
            return -1;
        }
    }
}
