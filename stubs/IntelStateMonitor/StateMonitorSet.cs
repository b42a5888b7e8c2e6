// Stand-in for the system state monitor library (IntelStateMonitor): see README.md.
using System.Collections.Generic;
using System.Linq;

namespace IntelStateMonitor
{
    /// <summary>
    /// A named set of states that tells its observer, while started, of each state change.
    /// </summary>
    public class StateMonitorSet
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Set name.</param>
        /// <param name="states">States of the set.</param>
        public StateMonitorSet(string name, params State[] states)
        {
            Name = name;
            mStates = states;
        }

        /// <summary>
        /// Set name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// States of the set.
        /// </summary>
        public IEnumerable<IState> GetStates()
        {
            return mStates;
        }

        /// <summary>
        /// Starts monitoring: state changes are told to the observer.
        /// </summary>
        /// <param name="observer">Observer.</param>
        public void Start(IStateMonitorSetObserver observer)
        {
            mObserver = observer;
        }

        /// <summary>
        /// Stops monitoring.
        /// </summary>
        public void Stop()
        {
            mObserver = null;
        }

        /// <summary>
        /// Changes a state as the system would and, while started, tells the observer.
        /// </summary>
        /// <param name="stateName">State name.</param>
        /// <param name="value">New value.</param>
        public void SetStateValue(string stateName, uint value)
        {
            State state = mStates.Single(s => s.Name == stateName);
            state.CurrentStateValue = value;

            IStateMonitorSetObserver observer = mObserver;
            if (observer != null)
            {
                observer.OnStateChanged(this, state);
            }
        }

        // attributes

        private State[] mStates;
        private volatile IStateMonitorSetObserver mObserver;
    }
}
