using System.Collections.Generic;
using System.Linq;

namespace Gnss
{
    /// <summary>
    /// Orders task priorities by their place in a list that runs from the lowest priority to the
    /// highest; a priority missing from the list ranks below all of them.
    /// </summary>
    public class TaskSortHelper
    {
        /// <summary>
        /// Session upkeep (the ping) lowest, exclusive work highest.
        /// </summary>
        public static readonly Pq[] DefaultPriority =
            {Pq.None, Pq.SessTask, Pq.ParamsList, Pq.ParamsSingle, Pq.MesStream, Pq.Exclusively};

        private readonly List<Pq> _priority;

        public TaskSortHelper() : this(DefaultPriority)
        {
        }

        public TaskSortHelper(IEnumerable<Pq> priority)
        {
            _priority = (priority ?? DefaultPriority).ToList();
        }

        /// <summary>
        /// Place of the priority in the list; -1 when it is not listed.
        /// </summary>
        public int GetPriorityInd(Pq priority)
        {
            return _priority.IndexOf(priority);
        }

        /// <summary>
        /// Above zero when first ranks higher than second.
        /// </summary>
        public int Compare(Pq first, Pq second)
        {
            return GetPriorityInd(first).CompareTo(GetPriorityInd(second));
        }
    }
}
