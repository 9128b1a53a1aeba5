/*
 * Exposes the dataflow target that accepts ready tasks.
 */
using System.Threading.Tasks.Dataflow;

namespace Gnss
{
    internal interface IGnssTaskProducer
    {
        ITargetBlock<IGnssTask> ReadyTasks { get; }
    }
}
