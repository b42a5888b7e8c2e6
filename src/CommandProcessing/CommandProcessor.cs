using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace CommandProcessing
{
    /// <summary>
    /// Runs queued commands one at a time, in order, on its own processing thread.
    /// </summary>
    public class CommandProcessor : IDisposable
    {
        /// <summary>
        /// Constructor: starts the processing thread.
        /// </summary>
        public CommandProcessor()
        {
            // Background, so an undisposed processor does not keep the process alive.
            mThread = new Thread(run);
            mThread.IsBackground = true;
            mThread.Start();
        }

        /// <summary>
        /// Queues a command and waits until it has run; an exception it threw is rethrown.
        /// </summary>
        /// <param name="command">Command.</param>
        public void ProcessSync(Action command)
        {
            // The command runs on the processing thread; GetResult waits for it and rethrows its
            // exception unwrapped. Calling this from a command blocks forever.
            Task task = new Task(command);
            mCommands.Add(task.RunSynchronously);
            task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Queues a command and returns at once; an exception it throws is traced.
        /// </summary>
        /// <param name="command">Command.</param>
        public void ProcessAsync(Action command)
        {
            mCommands.Add(command);
        }

        /// <summary>
        /// Runs the commands already queued, then ends the processing thread.
        /// </summary>
        public void Dispose()
        {
            // Adding stops, the thread drains the queue and ends, and only then is the collection
            // disposed.
            mCommands.CompleteAdding();
            mThread.Join();
            mCommands.Dispose();
        }

        private void run()
        {
            foreach (Action command in mCommands.GetConsumingEnumerable())
            {
                try
                {
                    command();
                }
                catch (Exception e)
                {
                    // Keeps the thread alive so later commands still run.
                    Trace.TraceError("Command failed: " + e);
                }
            }
        }

        // attributes

        private BlockingCollection<Action> mCommands = new BlockingCollection<Action>();
        private Thread mThread;
    }
}
