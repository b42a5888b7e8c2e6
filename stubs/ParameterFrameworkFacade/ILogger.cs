// Stand-in for the parameter framework and its facade (ParameterFrameworkFacade): see README.md.
namespace ParameterFrameworkFacade
{
    /// <summary>
    /// Logger of the parameter framework.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Logs an entry.
        /// </summary>
        /// <param name="isWarning">Warning or info entry.</param>
        /// <param name="entry">Entry.</param>
        void Log(bool isWarning, string entry);
    }
}
