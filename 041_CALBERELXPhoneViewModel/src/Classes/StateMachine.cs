/*
 * Tracks a separate current state per token object and advances it through a table of (state,
 * operation) → next-state transitions. MoveNext looks up the token's current state together with
 * the operation, stores the result and then calls the abstract OnNextState hook. It throws until
 * at least one transition is registered. Token states are read and written under _sync.
 */
using System;
using System.Collections.Generic;

namespace CALBEREL.XPhone.ViewModel.Classes
{
    public abstract class StateMachine<TState, TOperation>
    {
        /// <summary>
        /// Keys compare state and operation by value through StateTransition.Equals and
        /// GetHashCode.
        /// </summary>
        private readonly IDictionary<StateTransition, TState> _transitions = new Dictionary<StateTransition, TState>();
        private readonly IDictionary<object, TState> _currentStates = new Dictionary<object, TState>();
        private readonly object _sync = new object();

        /// <summary>
        /// Called from MoveNext after the new state is stored and while _sync is still held.
        /// </summary>
        public abstract void OnNextState(object token, TOperation operation, TState oldState, TState newState);

        /// <summary>
        /// An unknown token gives default(TState), which looks the same as a token that really is
        /// in that state.
        /// </summary>
        public TState GetCurrentState(object token)
        {
            TState state;
            // This lock and those in AddToken, MoveNext, RemoveToken and Cleanup all use _sync.
            lock (_sync)
                return _currentStates.TryGetValue(token, out state) ? state : default(TState);
        }

        /// <summary>
        /// A duplicate (state, operation) pair makes Dictionary.Add throw.
        /// </summary>
        public void AddStateTransition(TState initialState, TState finalState, TOperation operation)
        {
            _transitions.Add(new StateTransition(initialState, operation), finalState);
        }

        public void AddToken(object token, TState initialState)
        {
            lock (_sync)
            {
                // An existing token keeps its state, and initialState is then ignored.
                if (!_currentStates.ContainsKey(token))
                    _currentStates.Add(token, initialState);
            }
        }

        public void RemoveToken(object token)
        {
            lock (_sync)
                _currentStates.Remove(token);
        }

        private sealed class StateTransition
        {
            private readonly TState _currentState;
            private readonly TOperation _operation;

            internal StateTransition(TState currentState, TOperation command)
            {
                _currentState = currentState;
                _operation = command;
            }

            public override int GetHashCode()
            {
                return 7*(_currentState.GetHashCode() + _operation.GetHashCode());
            }

            public override bool Equals(object obj)
            {
                StateTransition st = obj as StateTransition;
                if (st != null)
                    return _currentState.Equals(st._currentState) && _operation.Equals(st._operation);
                return false;
            }

            public override string ToString()
            {
                return string.Format("StateTransition: state {0} -> {1}", _currentState, _operation);
            }
        }

        public TState MoveNext(object token, TOperation operation)
        {
            TState result = default(TState);
            lock (_sync)
            {
                if (_transitions.Count == 0)
                    throw new InvalidOperationException("There is no state machine constructed.", new Exception("Please construct the state machine by calling " + "AddStateTransition multiple times for each state transition."));

                TState currentState;
                // An unknown token returns default(TState) with no transition and no OnNextState
                // call.
                if (_currentStates.TryGetValue(token, out currentState))
                {
                    // Example: with (Idle, Dial) → Ringing registered and the token in Idle, Dial
                    // returns Ringing; Dial again from Ringing throws here and leaves the state
                    // Ringing.
                    if (!_transitions.TryGetValue(new StateTransition(currentState, operation), out result))
                        throw new Exception(string.Format("Invalid transition for {0}: {1} -> {2}", token, currentState, operation));

                    // update the state
                    _currentStates[token] = result;

                    OnNextState(token, operation, currentState, result);
                }
            }
            return result;
        }

        public void Cleanup()
        {
            // Keeps the registered transitions.
            lock (_sync)
                _currentStates.Clear();
        }
    }
}
