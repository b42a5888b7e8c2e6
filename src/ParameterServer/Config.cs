using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Log;
using IntelStateMonitor;

namespace ParameterServer
{
    /// <summary>
    /// A struct: copies share the StateMonitorSets sequence and the logger. default(Config) leaves
    /// every field null or None, unchecked.
    /// </summary>
    public struct Config
    {
        public enum LogType
        {
            None = 0,
            ServerOnly = 1,
            ServerAndPfwWarnings = 2,
            ServerAndPfw = 3,
        }

        /// <summary>
        /// Configuration constructor.
        /// </summary>
        /// <param name="pfwConfigFile">Parameter framework file path.</param>
        /// <param name="stateMonitorSets">State monitor sets to register.</param>
        /// <param name="registryKey">Windows registry root key.</param>
        /// <param name="isPfwConfiguratorNeededRegistryKeyPath">Configuration registry key path for PFW Configurator.</param>
        /// <param name="logger">Logger (can be null if logType == LogType.None).</param>
        /// <param name="logType">Log type (None by default).</param>
        public Config(string pfwConfigFile,
                      IEnumerable<StateMonitorSet> stateMonitorSets,
                      RegistryKey registryKey = null,
                      string isPfwConfiguratorNeededRegistryKeyPath = null,
                      ILogger logger = null,
                      LogType logType = LogType.None)
        {
            // The registry key and its path are not checked here. A null or empty path only makes
            // PfwXmlHelper log a warning.
            if (pfwConfigFile == null)
            {
                throw new ArgumentNullException("pfwConfigFile");
            }

            PFWConfigFile = pfwConfigFile;

            IsPfwConfiguratorNeededRegistryKeyPath = isPfwConfiguratorNeededRegistryKeyPath;

            if (stateMonitorSets == null)
            {
                throw new ArgumentNullException("stateMonitorSets");
            }

            // Counts items seen, so a failure names the index of the first null set.
            uint i = 0; // used only for diagnostic message
            // The sequence is enumerated here and again later by BackEnd to start, collect and
            // stop. It must yield the same sets every time.
            foreach (StateMonitorSet stateMonitorSet in stateMonitorSets)
            {
                if (stateMonitorSet == null)
                {
                    throw new ArgumentNullException("stateMonitorSets[" + i + "]");
                }

                i++;
            }

            StateMonitorSets = stateMonitorSets;

            RegistryRootKey = registryKey;

            // The logger is not checked against logType here; BackEnd throws when logging is
            // requested and the logger is null.
            Logger = logger;

            RequiredLogType = logType;
        }

        public string PFWConfigFile;
        public RegistryKey RegistryRootKey;
        public string IsPfwConfiguratorNeededRegistryKeyPath;
        public IEnumerable<StateMonitorSet> StateMonitorSets;
        public LogType RequiredLogType;
        public ILogger Logger;
    }
}
