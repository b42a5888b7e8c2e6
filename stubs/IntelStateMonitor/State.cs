// Stand-in for the system state monitor library (IntelStateMonitor): see README.md.
using System.Collections.Generic;

namespace IntelStateMonitor
{
    /// <summary>
    /// A state whose value is changed by its set's caller instead of being read from the system.
    /// </summary>
    public class State : IState
    {
        /// <summary>
        /// Constructor: the value is 0.
        /// </summary>
        /// <param name="name">State name.</param>
        /// <param name="possibleValueLiterals">Literals of the possible values, value i being literal i.</param>
        public State(string name, params string[] possibleValueLiterals)
        {
            Name = name;
            mPossibleValueLiterals = possibleValueLiterals;
        }

        /// <summary>
        /// State name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Current value.
        /// </summary>
        public uint CurrentStateValue { get; internal set; }

        /// <summary>
        /// Literal of the current value (empty when the value has none).
        /// </summary>
        public string CurrentStateValueLiteral
        {
            get
            {
                return CurrentStateValue < mPossibleValueLiterals.Length ? mPossibleValueLiterals[CurrentStateValue] : "";
            }
        }

        /// <summary>
        /// Literals of the possible values, value i being literal i.
        /// </summary>
        public IEnumerable<string> GetPossibleValueLiterals()
        {
            return mPossibleValueLiterals;
        }

        // attributes

        private string[] mPossibleValueLiterals;
    }
}
