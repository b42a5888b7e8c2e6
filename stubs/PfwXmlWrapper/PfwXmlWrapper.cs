// Plain stand-in for the PFW XML configurator tool (PfwXmlWrapper): see README.md.
// It writes no file; it only logs that the PFW XML files were configured.
namespace PfwXmlWrapper
{
    /// <summary>
    /// PFW XML configurator.
    /// </summary>
    public class PfwXmlWrapper
    {
        /// <summary>
        /// Logger of the configurator.
        /// </summary>
        public interface ILogger
        {
            /// <summary>
            /// Logs an entry.
            /// </summary>
            /// <param name="bIsWarning">Warning or info entry.</param>
            /// <param name="strLog">Entry.</param>
            void Log(bool bIsWarning, string strLog);
        }

        /// <summary>
        /// Configures the PFW XML files.
        /// </summary>
        /// <param name="logger">Logger.</param>
        public static void ConfigurePfwXmls(ILogger logger)
        {
            logger.Log(false, "PFW XML files configured");
        }
    }
}
