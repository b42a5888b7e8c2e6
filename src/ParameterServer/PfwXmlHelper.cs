/*
 * Decides at server start whether to run the PFW XML configurator, based on a flag value named
 * NeedConfigure under a given registry key path. A missing path, missing key or missing value, or
 * a value that cannot be converted to bool, only produces a warning and leaves the registry
 * untouched. When the flag is true, the configurator runs with an adapter that forwards its
 * messages to the server logger. The flag is then written back as false, so the next start skips
 * the configurator.
 */
using System;
using Log;
using Microsoft.Win32;
using PfwXmlWrapper;

namespace ParameterServer
{
    class PfwXmlHelper
    {
        public static void setupConfigurator(RegistryKey registryKey, string isPfwConfiguratorNeededRegistryKeyPath, ILogger logger)
        {
            if ((isPfwConfiguratorNeededRegistryKeyPath == null) || (isPfwConfiguratorNeededRegistryKeyPath.Length == 0))
            {
                log(logger, Level.Warning, "No registry key path for PFW Configurator");
            }
            else
            {
                // Open registry root key
                using (RegistryKey rootKey = registryKey.OpenSubKey(isPfwConfiguratorNeededRegistryKeyPath, true))
                {
                    // OpenSubKey returns null when the path does not exist; the key is opened
                    // writable because the flag is reset further down.
                    if (rootKey == null)
                    {
                        log(logger, Level.Warning, "Registry key '" + isPfwConfiguratorNeededRegistryKeyPath + "' does not exist");
                    }
                    else
                    {
                        object isPfwConfiguratorNeededValue = rootKey.GetValue(mIsPfwConfiguratorNeededRegistryKeyValueName);
                        if (isPfwConfiguratorNeededValue == null)
                        {
                            log(logger,
                                Level.Warning,
                                "Missing value '" + mIsPfwConfiguratorNeededRegistryKeyValueName + "' in registry key '" + isPfwConfiguratorNeededRegistryKeyPath + "'");
                        }
                        else
                        {
                            bool isPfwConfiguratorNeeded;
                            // Convert.ToBoolean maps an integer such as a DWORD 1 to true and 0 to
                            // false, and maps the strings "True" and "False" case-insensitively; a
                            // string like "yes" throws FormatException, which is caught here.
                            try
                            {
                                // Helpers ToBoolean method accept sting, integer, boolean
                                isPfwConfiguratorNeeded = Convert.ToBoolean(isPfwConfiguratorNeededValue);
                            }
                            catch (Exception)
                            {
                                log(logger,
                                    Level.Warning,
                                    "Invalid value for " + mIsPfwConfiguratorNeededRegistryKeyValueName + "' in registry key '" + isPfwConfiguratorNeededRegistryKeyPath + "': '" + isPfwConfiguratorNeededValue + "' instead of 'true' or 'false'");
                                // Leaves without writing to the key, which the using block still
                                // closes.
                                return;
                            }

                            // The flag is reset only after ConfigurePfwXmls returns; if it throws,
                            // the exception leaves this method and the stored value stays as it
                            // was.
                            if (isPfwConfiguratorNeeded)
                            {
                                // Log PFX generation
                                log(logger, Level.Info, "PFW Configurator will be invoked according to '" + mIsPfwConfiguratorNeededRegistryKeyValueName + "' value (true)");

                                // PFW Configurator is launched
                                PfwXmlWrapper.PfwXmlWrapper.ConfigurePfwXmls(new PfwXmlWrapperLogger(logger));

                                // reset 'Need Configuration' variable
                                rootKey.SetValue(mIsPfwConfiguratorNeededRegistryKeyValueName, false);
                            }
                            else
                            {
                                log(logger, Level.Info, "PFW Configurator has not been invoked according to '" + mIsPfwConfiguratorNeededRegistryKeyValueName + "' value (false)");
                            }
                        }
                    }
                }
            }
        }

        // Adapter between Log.ILogger and PfwXmlWrapper.PfwXmlWrapper.ILogger

        class PfwXmlWrapperLogger : PfwXmlWrapper.PfwXmlWrapper.ILogger
        {
            public PfwXmlWrapperLogger(ILogger logger)
            {
                mLogger = logger;
            }

            /// <summary>
            /// Maps the wrapper's warning flag onto Level.Warning or Level.Info under the source
            /// name "PfwXmlWrapper"; entries are dropped when no logger was given.
            /// </summary>
            public virtual void Log(bool bIsWarning, string strLog)
            {
                if (mLogger != null)
                {
                    mLogger.Log("PfwXmlWrapper", bIsWarning ? Level.Warning : Level.Info, strLog);
                }
            }

            private ILogger mLogger;
        }

        /// <summary>
        /// Drops the entry when logger is null, which matches the optional logger in Config.
        /// </summary>
        private static void log(ILogger logger, Level level, string entry)
        {
            if (logger != null)
            {
                logger.Log("PfwXmlHelper", level, entry);
            }
        }

        // constants

        private const string mIsPfwConfiguratorNeededRegistryKeyValueName = "NeedConfigure";
    }
}
