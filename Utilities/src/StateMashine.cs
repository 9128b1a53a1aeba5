/*
 * Base for table-driven state machines: a subclass fills Transitions with (state, command) keys
 * mapped to next states, and the base looks moves up in that dictionary. GetNext only computes the
 * next state, while MoveNext also stores it as CurrentState. StateTransition supplies the key
 * equality the lookup relies on. FinalStates is only stored here, and IsReady defaults to false.
 */
using System;
using System.Collections.Generic;

namespace Utilities
{
    public class StateTransition<T1, T2>
    {
        public T1 CurrentState { get; private set; }
        public T2 Command { get; private set; }

        public StateTransition(T1 currentState, T2 command)
        {
            CurrentState = currentState;
            Command = command;
        }

        /// <summary>
        /// Hashes the same two fields that Equals compares, so equal keys land in the same
        /// dictionary bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return 17 + 31 * CurrentState.GetHashCode() + 31* Command.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as StateTransition<T1, T2>;

            if (other == null)
            {
                System.Diagnostics.Debug.WriteLine("Other null ");
                return false;
            }

            return other != null && CurrentState.Equals(other.CurrentState) && Command.Equals(other.Command);
        }
    }

    public abstract class StateMashine<T1, T2> : IStateMashine<T1, T2>
    {
        public abstract T1 GetState(object value);

        /// <summary>
        /// Must be assigned by a subclass before GetNext is called.
        /// </summary>
        public virtual  Dictionary<StateTransition<T1, T2>, T1> Transitions { get; protected set; }

        public StateMashine(T1 initialState, IEnumerable<T1> finalStates)
        {
            CurrentState = initialState;
            FinalStates = finalStates;
        }

        public T1 CurrentState { get; protected set; }

        public T2 CurrentCommand { get; protected set; }

        public IEnumerable<T1> FinalStates { get; private set; }

        public virtual bool IsReady => false;

        public virtual T1 GetNext(T2 command)
        {
            CurrentCommand = command;

            var transition = new StateTransition<T1, T2>(CurrentState, CurrentCommand);

            T1 state;

            // CurrentCommand is already updated when this throws, while CurrentState is left as it
            // was.
            if (!Transitions.TryGetValue(transition, out state))
                throw new Exception("Invalid transition: " + CurrentState + " -> " + CurrentCommand);

            return state;
        }

        public T1 MoveNext(T2 command)
        {
            CurrentState = GetNext(command);

            return CurrentState;
        }
    }
}
