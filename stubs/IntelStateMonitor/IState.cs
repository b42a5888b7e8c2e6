// Stand-in for the system state monitor library (IntelStateMonitor): see README.md.
using System.Collections.Generic;

namespace IntelStateMonitor
{
    /// <summary>
    /// A system state with its current value.
    /// </summary>
    public interface IState
    {
        /// <summary>
        /// State name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Current value.
        /// </summary>
        uint CurrentStateValue { get; }

        /// <summary>
        /// Literal of the current value (empty when the value has none).
        /// </summary>
        string CurrentStateValueLiteral { get; }

        /// <summary>
        /// Literals of the possible values, value i being literal i.
        /// </summary>
        IEnumerable<string> GetPossibleValueLiterals();
    }
}
