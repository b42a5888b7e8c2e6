/*
 * Bridges state monitor sets to the parameter framework's ParameterManager. At construction it
 * starts every monitor set with the given observer. It then turns each monitored state into a
 * criterion named "set.state", carrying the state's current value and possible literals, and
 * creates the parameter manager from the config file and those criteria. Afterwards SetStateValue
 * pushes a state's new value to the matching criterion, and disposal tears down the parameter
 * manager first and then stops the monitor sets. Parameter framework messages reach the server's
 * Log.ILogger through a filtering adapter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Log;
using ParameterFrameworkFacade;
using IntelStateMonitor;

namespace ParameterServer
{
    /// <summary>
    /// Owns the parameter manager and controls the lifetime of the monitor sets it receives; if
    /// construction fails, the sets are stopped again before the exception is rethrown.
    /// </summary>
    internal class BackEnd : IDisposable
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="config">Configuration.</param>
        /// <param name="observer">observer.</param>
        public BackEnd(Config config, IStateMonitorSetObserver observer)
        {
            // Assigned before initialization so that deinitInternal, called from the catch below,
            // can still stop the sets when initInternal fails part way.
            mStateMonitorSets = config.StateMonitorSets;
            Trace.Assert(mStateMonitorSets != null);

            try
            {
                initInternal(config, observer);
            }
            catch (Exception)
            {
                // Destructors aren't invoked if an exception has been raised by a constructor
                deinitInternal();
                // A bare throw passes the original exception and its stack trace on to the caller.
                throw;
            }
        }

        /// <summary>
        /// Sets a state value.
        /// </summary>
        /// <param name="set">State monitor set owning state.</param>
        /// <param name="state">State.</param>
        public void SetStateValue(StateMonitorSet set, IState state)
        {
            if (mDisposed)
            {
                throw new InvalidOperationException("BackEnd is disposed");
            }

            // Built the same way as in collectCriteria, so it matches the criterion registered at
            // construction; e.g. set "Audio" and state "Jack" give "Audio.Jack".
            string criterionName = getCriterionName(set, state);
            mParameterManager.SetCriterionValue(criterionName, state.CurrentStateValue);
        }

        #region IDisposable

        /// <summary>
        /// Destructor.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// IDisposable pattern implementation.
        /// </summary>
        /// <param name="disposing">Dispose managed resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls no-ops; the flag is set only at the end, after
            // teardown.
            if (mDisposed)
            {
                return;
            }

            log(Level.Info, "Disposing backend...");
            // With disposing false, only the log entries and the flag change; neither the
            // parameter manager nor the monitor sets are touched.
            if (disposing)
            {
                // Free other state (managed objects).
                if (mParameterManager != null)
                {
                    mParameterManager.Dispose();
                    mParameterManager = null;
                }

                // Free your own state (unmanaged objects).
                deinitInternal();
            }

            log(Level.Info, "Backend disposed.");
            mDisposed = true;
        }
        #endregion

        /// <summary>
        /// Entries are dropped while mLogger is null, which is the case before initLogging has run
        /// or when no logger was supplied with LogType.None.
        /// </summary>
        private void log(Level level, string entry)
        {
            if (mLogger != null)
            {
                mLogger.Log(mBackEndSource, level, entry);
            }
        }

        /// <summary>
        /// Initializes internal field/object.
        /// </summary>
        /// <param name="config">Configuration.</param>
        /// <param name="observer">Observer.</param>
        private void initInternal(Config config, IStateMonitorSetObserver observer)
        {
            PfwLogger pfwLogger = initLogging(config);

            log(Level.Info, "Starting backend...");
            // Start state monitors before creating parameter manager (to ensure that current criterion values are up-to-date).
            startStateMonitorSets(observer);
            List<CriterionDescription> criteria = collectCriteria();
            try
            {
                mParameterManager = new ParameterManager(config.PFWConfigFile, criteria, pfwLogger);
            }
            catch (PfwException e)
            {
                // Only PfwException is wrapped into a ServerException; any other exception
                // propagates unchanged, and in both cases the constructor's catch stops the
                // monitor sets.
                throw new ServerException("Cannot start parameter server", e);
            }

            log(Level.Info, "Backend started.");
        }

        /// <summary>
        /// Un-initializes internal field/object.
        /// </summary>
        private void deinitInternal()
        {
            // Stop state monitors after destroying parameter manager.
            stopStateMonitorSets();
        }

        private PfwLogger initLogging(Config config)
        {
            // Checked before anything else is set up: every log type except None needs a logger.
            if (config.RequiredLogType != Config.LogType.None && config.Logger == null)
            {
                throw new ServerException("Logging is activated and supplied logger is null");
            }

            mLogger = config.Logger;

            // None and ServerOnly yield no PfwLogger, so the parameter manager receives null; the
            // two Pfw types yield an adapter, which for ServerAndPfwWarnings forwards warnings
            // only.
            switch (config.RequiredLogType)
            {
            case Config.LogType.None:
            case Config.LogType.ServerOnly:
                return null;
            case Config.LogType.ServerAndPfwWarnings:
            case Config.LogType.ServerAndPfw:

                // filter PFW warnings
                bool warningsOnly = config.RequiredLogType == Config.LogType.ServerAndPfwWarnings;

                return new PfwLogger(mLogger, warningsOnly);

            default:
                // Reached only for a LogType value outside the declared members, e.g. an integer 7
                // cast to LogType.
                throw new ServerException("Unknown LogType: " + config.RequiredLogType);
            }
        }

        private List<CriterionDescription> collectCriteria()
        {
            List<CriterionDescription> criteria = new List<CriterionDescription>();

            foreach (StateMonitorSet stateSet in mStateMonitorSets)
            {
                collectCriteria(criteria, stateSet);
            }

            return criteria;
        }

        /// <summary>
        /// Appends one criterion per state of the set, in the set's enumeration order, seeded with
        /// the state's current value and given every possible literal of that state.
        /// </summary>
        private void collectCriteria(List<CriterionDescription> criteria, StateMonitorSet stateSet)
        {
            foreach (IState state in stateSet.GetStates())
            {
                string criterionName = getCriterionName(stateSet, state);
                uint criterionValue = state.CurrentStateValue;

                CriterionDescription criterion = new CriterionDescription(criterionName, criterionValue);

                foreach (string literalValue in state.GetPossibleValueLiterals())
                {
                    criterion.AddValue(literalValue);
                }

                criteria.Add(criterion);
            }
        }

        private string getCriterionName(StateMonitorSet stateSet, IState state)
        {
            return stateSet.Name + "." + state.Name;
        }

        private void startStateMonitorSets(IStateMonitorSetObserver observer)
        {
            foreach (StateMonitorSet set in mStateMonitorSets)
            {
                set.Start(observer);
            }
        }

        private void stopStateMonitorSets()
        {
            foreach (StateMonitorSet set in mStateMonitorSets)
            {
                set.Stop();
            }
        }

        /// <summary>
        /// Adapter between Log.ILogger and ParameterFrameworkFacade.ILogger.
        /// </summary>
        private class PfwLogger : ParameterFrameworkFacade.ILogger
        {
            public PfwLogger(Log.ILogger logger, bool warningsOnly)
            {
                mLogger = logger;
                mWarningsOnly = warningsOnly;
            }

            /// <summary>
            /// Filter trace: with warningsOnly true, an info entry (isWarning false) gives hasToLog
            /// false and is dropped, while a warning is logged at Level.Warning; with warningsOnly
            /// false every entry is logged.
            /// </summary>
            public void Log(bool isWarning, string entry)
            {
                if (mLogger != null)
                {
                    bool hasToLog = !mWarningsOnly || isWarning;
                    if (hasToLog)
                    {
                        Level level = isWarning ? Level.Warning : Level.Info;

                        mLogger.Log(mParameterManagerSource, level, entry);
                    }
                }
            }

            private Log.ILogger mLogger;
            private bool mWarningsOnly;
        }

        // constants

        private const string mBackEndSource = "ParameterServerBackEnd";
        /// <summary>
        /// Source name under which parameter manager messages appear in the server log.
        /// </summary>
        private const string mParameterManagerSource = "AudioParameterManager";

        // attributes

        private Log.ILogger mLogger;
        /// <summary>
        /// Null until initInternal succeeds and again after Dispose; SetStateValue checks only
        /// mDisposed before using it.
        /// </summary>
        private ParameterManager mParameterManager;
        private IEnumerable<StateMonitorSet> mStateMonitorSets;

        /// <summary>
        /// Disposed flag.
        /// </summary>
        private bool mDisposed;
    }
}
