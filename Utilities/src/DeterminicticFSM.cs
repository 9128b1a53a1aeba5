/*
 * Holds a deterministic finite automaton built from lists of states, symbols and transitions. The
 * constructor copies the state and alphabet lists first, because the transition, initial-state and
 * final-state filters all check against them. Any transition whose states or symbol are unknown is
 * dropped without an error, as is any transition whose start-and-symbol pair is already taken, and
 * so are unknown initial or final states. Callers then use FindTransitition and IsFinal, and
 * AddInitialState doubles as the way to move the current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    /// <summary>
    /// Identity is the start state plus the symbol. EndState takes no part in equality or hashing,
    /// so two transitions that differ only in their target count as equal.
    /// </summary>
    public class Transition<T1,T2>
    {
        public T1 StartState { get; private set; }
        public T2 Symbol { get; private set; }
        public T1 EndState { get; private set; }

        public Transition(T1 startState, T2 symbol, T1 endState)
        {
            StartState = startState;
            Symbol = symbol;
            EndState = endState;
        }

        public override int GetHashCode()
        {
            return 17 + 31 * StartState.GetHashCode() + 31 * Symbol.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as Transition<T1, T2>;

            if (other == null)
            {
                System.Diagnostics.Debug.WriteLine("Other null ");
                return false;
            }


            return other != null && StartState.Equals(other.StartState) && Symbol.Equals(other.Symbol);
        }
    }

    public class DeterministicFSM<T1,T2>
    {
        private T1 _q0;
        readonly List<T1> _q = new List<T1>();
        readonly List<T2> _sigma = new List<T2>();
        readonly List<Transition<T1,T2>> _delta = new List<Transition<T1, T2>>();
        readonly List<T1> _f = new List<T1>();

        public DeterministicFSM(IEnumerable<T1> q , IEnumerable<T2> sigma, IEnumerable<Transition<T1,T2>> delta, T1 q0, IEnumerable<T1> f)
        {
            _q = q.ToList();
            _sigma = sigma.ToList();
            AddTransitions(delta);
            AddInitialState(q0);
            AddFinalStates(f);
        }

        private void AddTransitions(IEnumerable<Transition<T1, T2>> transitions)
        {
            foreach (var transition in transitions.Where(ValidTransition))
            {
                _delta.Add(transition);
            }
        }

        /// <summary>
        /// When two transitions leave the same state on the same symbol, the first one listed is
        /// kept and later ones fail the duplicate check.
        /// </summary>
        private bool ValidTransition(Transition<T1, T2> transition)
        {
            return _q.Contains(transition.StartState) && _q.Contains(transition.EndState) && _sigma.Contains(transition.Symbol) && !TransitionAlreadyDefined(transition);
        }

        private bool TransitionAlreadyDefined(Transition<T1, T2> transition)
        {
            return _delta.Any(t => t.StartState.Equals(transition.StartState) && t.Symbol.Equals(transition.Symbol));
        }

        /// <summary>
        /// A state outside _q is ignored. The previous value stays, or default(T1) if no state was
        /// ever accepted.
        /// </summary>
        public void AddInitialState(T1 q0)
        {
            if (_q.Contains(q0))
            {
                _q0 = q0;
            }
        }

        private void AddFinalStates(IEnumerable<T1> finalStates)
        {
            foreach (var finalState in finalStates.Where(finalState => _q.Contains(finalState)))
            {
                _f.Add(finalState);
            }
        }

        public T1 InitialState
        {
            get { return _q0; }
        }

        public bool IsFinal(T1 state)
        {
            return _f.Contains(state);
        }

        /// <summary>
        /// Returns null when no transition matches, since List.Find yields the default for a
        /// reference type.
        /// </summary>
        public Transition<T1, T2> FindTransitition(T1 state, T2 symbol)
        {
            return _delta.Find(t => t.StartState.Equals(state) && t.Symbol.Equals(symbol));
        }
    }
}
