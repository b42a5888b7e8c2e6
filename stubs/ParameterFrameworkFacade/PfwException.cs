// Stand-in for the parameter framework and its facade (ParameterFrameworkFacade): see README.md.
using System;

namespace ParameterFrameworkFacade
{
    /// <summary>
    /// Parameter framework error.
    /// </summary>
    [Serializable]
    public class PfwException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Message.</param>
        /// <param name="innerException">Cause.</param>
        public PfwException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
