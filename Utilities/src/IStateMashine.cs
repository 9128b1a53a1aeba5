using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// A state machine driven by commands through a transition table.
    /// </summary>
    public interface IStateMashine<T1, T2>
    {
        T1 GetState(object value);

        Dictionary<StateTransition<T1, T2>, T1> Transitions { get; }

        T1 CurrentState { get; }

        T2 CurrentCommand { get; }

        IEnumerable<T1> FinalStates { get; }

        bool IsReady { get; }

        T1 GetNext(T2 command);

        T1 MoveNext(T2 command);
    }
}
