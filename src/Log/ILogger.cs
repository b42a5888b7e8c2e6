namespace Log
{
    /// <summary>
    /// Logger handed in by the host.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Logs an entry.
        /// </summary>
        /// <param name="source">Source of the entry.</param>
        /// <param name="level">Level of the entry.</param>
        /// <param name="entry">Entry.</param>
        void Log(string source, Level level, string entry);
    }
}
