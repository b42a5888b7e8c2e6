using System;
using CommandProcessing;
using IntelStateMonitor;
using Log;

namespace ParameterServer
{
    [Serializable]
    public class ServerException : Exception
    {
        public ServerException(string message)
            : base(message)
        {
        }

        public ServerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Backend creation, state updates and teardown all run on the command processor's thread.
    /// OnStateChanged may be called from other threads.
    /// </summary>
    public class Server : IDisposable, IStateMonitorSetObserver
    {
        /// <summary>
        /// Configuration constructor.
        /// </summary>
        /// <param name="config">Configuration.</param>
        public Server(Config config)
        {
            mConfig = config;
            mLogger = config.Logger;

            log(Level.Info, "Created.");

            // Runs on the caller's thread, before the backend and its parameter manager are
            // created.
            PfwXmlHelper.setupConfigurator(mConfig.RegistryRootKey, mConfig.IsPfwConfiguratorNeededRegistryKeyPath, mConfig.Logger);

            // ensure that there is no pending command (such as Dispose) when
            // the callback (e.g. for initializing the backend) is taken by
            // the processing thread.
            mProcessor = new CommandProcessor();

            try
            {
                // Waits for the backend to start; a start failure disposes the processor and is
                // rethrown.
                mProcessor.ProcessSync(startBackEnd);
            }
            catch (Exception)
            {
                // Destructors aren't invoked if an exception has been raised by a constructor
                mProcessor.Dispose();
                throw;
            }
        }

        #region IStateMonitorSetObserver

        /// <summary>
        /// IStateMonitorSetObserver.OnStateChanged() implementation. Forwards state values.
        /// </summary>
        /// <param name="stateMonitorSet">State monitor set owing state.</param>
        /// <param name="state">State.</param>
        public void OnStateChanged(StateMonitorSet stateMonitorSet, IState state)
        {
            if (mDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }

            // log with current thread
            log(Level.Info, "Set " + stateMonitorSet.Name + "." + state.Name + " to " + state.CurrentStateValueLiteral + "(" + state.CurrentStateValue + ")");

            // set value with processing thread
            mProcessor.ProcessAsync(new SetStateCommand(this, stateMonitorSet, state).Execute);
        }

        #endregion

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
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "mBackEnd")]
        protected virtual void Dispose(bool disposing)
        {
            if (mDisposed)
            {
                return;
            }

            if (disposing)
            {
                // The backend is stopped on the processor thread, like its start, and this call
                // waits until it has stopped.
                mProcessor.ProcessSync(stopBackEnd);

                // Free other state (managed objects).
                mProcessor.Dispose();
                mProcessor = null;
            }

            // When disposing is false the backend is not stopped, only marked disposed.
            mDisposed = true;

            log(Level.Info, "Disposed.");
        }

        private void startBackEnd()
        {
            // The backend is started once, from the constructor.
            System.Diagnostics.Trace.Assert(mBackEnd == null);

            mBackEnd = new BackEnd(mConfig, this);
        }

        private void stopBackEnd()
        {
            if (mBackEnd != null)
            {
                mBackEnd.Dispose();
                mBackEnd = null;
            }
        }

        private void setBackendStateValue(StateMonitorSet set, IState state)
        {
            // Commands still queued after stopBackEnd land here and are dropped with a warning.
            if (mBackEnd == null)
            {
                log(Level.Warning, "Can not set state value: the backend is stopped.");
                return;
            }

            mBackEnd.SetStateValue(set, state);
        }

        private void log(Level level, string entry)
        {
            if (mLogger != null)
            {
                mLogger.Log(mServerSource, level, entry);
            }
        }

        // Nested class

        /// <summary>
        /// State setter command class.
        /// </summary>
        class SetStateCommand
        {
            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="server">Server.</param>
            /// <param name="set">State monitor set owning state.</param>
            /// <param name="state">State.</param>
            public SetStateCommand(Server server, StateMonitorSet set, IState state)
            {
                mServer = server;
                mSet = set;
                mState = state;
            }

            public void Execute()
            {
                mServer.setBackendStateValue(mSet, mState);
            }

            private Server mServer;
            private StateMonitorSet mSet;
            private IState mState;
        }

        // constants

        private const string mServerSource = "ParameterServer";

        private Config mConfig;
        private ILogger mLogger;
        private CommandProcessor mProcessor;
        private BackEnd mBackEnd;

        /// <summary>
        /// Disposed flag.
        /// </summary>
        private bool mDisposed;
    }
}
