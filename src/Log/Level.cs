namespace Log
{
    /// <summary>
    /// Log entry level.
    /// </summary>
    public enum Level
    {
        /// <summary>
        /// Names are logged as they stand; the tests match on them.
        /// </summary>
        Info,
        Warning,
    }
}
