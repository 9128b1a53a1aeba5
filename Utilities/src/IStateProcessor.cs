using System.Threading.Tasks;

namespace Utilities
{
    /// <summary>
    /// Runs a state machine to a final state, asking for the symbol of each step.
    /// </summary>
    public interface IStateProcessor<T1, T2>
    {
        Task<T1> Process();

        Task<T2> PermitNextStep(T1 state);

        T1 State { get; }
    }
}
