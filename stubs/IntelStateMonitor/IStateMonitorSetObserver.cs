// Stand-in for the system state monitor library (IntelStateMonitor): see README.md.
namespace IntelStateMonitor
{
    /// <summary>
    /// Observer of the state changes of a state monitor set.
    /// </summary>
    public interface IStateMonitorSetObserver
    {
        /// <summary>
        /// Called when a state of the set has changed.
        /// </summary>
        /// <param name="stateMonitorSet">State monitor set owning state.</param>
        /// <param name="state">State.</param>
        void OnStateChanged(StateMonitorSet stateMonitorSet, IState state);
    }
}
