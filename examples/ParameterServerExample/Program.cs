using System;
using System.Linq;
using IntelStateMonitor;
using Log;
using Microsoft.Win32;
using ParameterServer;

namespace ParameterServerExample
{
    /// <summary>
    /// Starts the parameter server as a host does, changes the states given as arguments, then disposes it.
    /// Usage: ParameterServerExample.exe PFW_FILE [Set.State=Literal ...]
    /// </summary>
    class Program
    {
        /// <summary>
        /// args[0] is the PFW file; with no arguments this throws at once.
        /// </summary>
        static void Main(string[] args)
        {
            StateMonitorSet[] sets =
            {
                new StateMonitorSet("Power", new State("Source", "AC", "DC")),
                new StateMonitorSet("Jack", new State("Headset", "Unplugged", "Plugged")),
            };
            Config config = new Config(args[0], sets, Registry.CurrentUser, mKeyPath, new ConsoleLogger(), Config.LogType.ServerAndPfw);

            // All changes run before the server is disposed.
            using (new Server(config))
            {
                foreach (string change in args.Skip(1))
                {
                    // Set.State=Literal, changed through its set as the system would
                    string[] parts = change.Split('.', '=');
                    // Single throws unless exactly one set has the name; "Set.State=Literal"
                    // splits into three parts.
                    StateMonitorSet set = sets.Single(s => s.Name == parts[0]);
                    IState state = set.GetStates().Single(s => s.Name == parts[1]);
                    // Value i is literal i, so "Power.Source=DC" sets 1; an unknown literal gives
                    // -1, cast to 4294967295.
                    set.SetStateValue(state.Name, (uint)Array.IndexOf(state.GetPossibleValueLiterals().ToArray(), parts[2]));
                }
            }
        }

        /// <summary>
        /// Prints each entry with its source and level.
        /// </summary>
        private class ConsoleLogger : ILogger
        {
            public void Log(string source, Level level, string entry)
            {
                Console.WriteLine("[" + source + "] " + level + ": " + entry);
            }
        }

        // constants

        private const string mKeyPath = "Software\\ParameterServerExample";
    }
}
