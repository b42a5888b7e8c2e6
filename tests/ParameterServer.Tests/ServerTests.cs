/*
 * Tests a Server built from a Config over the one Power set, judging its behavior by the
 * source|level|entry strings RecordingLogger collects and by what the set does after start,
 * failure or dispose. xUnit creates a new instance for each test. The constructor writes a minimal
 * PFW file to a fresh temp path, and Dispose deletes that file and the test registry key, so no
 * test sees another's leftovers. The config helper fills in the temp file, the Power set and the
 * recording logger, so each test overrides only the file, key path or log type it checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IntelStateMonitor;
using Log;
using Microsoft.Win32;
using Xunit;

namespace ParameterServer.Tests
{
    public class ServerTests : IDisposable
    {
        public ServerTests()
        {
            // ParameterManager loads this file as XML and throws PfwException if it can't, so the
            // content must be well-formed.
            File.WriteAllText(mPfwFile, "<ParameterFrameworkConfiguration/>");
        }

        public void Dispose()
        {
            File.Delete(mPfwFile);
            // false: no exception when the test never created the key.
            Registry.CurrentUser.DeleteSubKeyTree(mKeyPath, false);
        }

        [Fact]
        public void StartCreatesCriteriaAndStartsSets()
        {
            // Set before start, so the criterion entry logged at start shows DC, the set's value,
            // rather than the default 0 (AC).
            mPower.SetStateValue("Source", 1);
            using (new Server(config()))
            {
                mPower.SetStateValue("Source", 0);
            }

            Assert.Contains("AudioParameterManager|Info|Criterion Power.Source = DC", mLogger.Entries);
            Assert.Contains("ParameterServer|Info|Set Power.Source to AC(0)", mLogger.Entries);
        }

        [Fact]
        public void StartFailureStopsSetsAndBadConfigIsRefused()
        {
            // A missing file makes ParameterManager throw PfwException; the test expects it
            // wrapped in ServerException and the set left stopped, so the later change logs no Set
            // entry.
            ServerException e = Assert.Throws<ServerException>(() => new Server(config(pfwFile: "missing.xml")));
            Assert.Equal("Cannot start parameter server", e.Message);
            Assert.IsType<ParameterFrameworkFacade.PfwException>(e.InnerException);
            mPower.SetStateValue("Source", 1);
            Assert.DoesNotContain(mLogger.Entries, entry => entry.Contains("Set Power.Source"));

            // A null file goes through as null, because the helper swaps in the temp file only for
            // "".
            Assert.Throws<ArgumentNullException>(() => config(pfwFile: null));
            Assert.Throws<ArgumentNullException>(() => new Config(mPfwFile, null));
            Assert.Throws<ArgumentNullException>(() => new Config(mPfwFile, new StateMonitorSet[] { null }));
        }

        [Fact]
        public void StateChangeIsSetInPfw()
        {
            Server server = new Server(config());
            mPower.SetStateValue("Source", 1);
            server.Dispose();

            Assert.Contains("ParameterServer|Info|Set Power.Source to DC(1)", mLogger.Entries);
            Assert.Contains("AudioParameterManager|Info|Power.Source = DC", mLogger.Entries);
            // A disposed server is expected to refuse further state changes instead of ignoring
            // them.
            Assert.Throws<ObjectDisposedException>(() => server.OnStateChanged(mPower, mPower.GetStates().First()));
        }

        /// <summary>
        /// null leaves the value unset, giving the missing-value warning; only "true" is expected
        /// to run the configurator and then store false.
        /// </summary>
        [Theory]
        [InlineData("true", "PfwXmlWrapper|Info|PFW XML files configured")]
        [InlineData("false", "PfwXmlHelper|Info|PFW Configurator has not been invoked according to 'NeedConfigure' value (false)")]
        [InlineData("maybe", "PfwXmlHelper|Warning|Invalid value for NeedConfigure' in registry key 'Software\\ParameterServerTests': 'maybe' instead of 'true' or 'false'")]
        [InlineData(null, "PfwXmlHelper|Warning|Missing value 'NeedConfigure' in registry key 'Software\\ParameterServerTests'")]
        public void RegistryFlagRunsConfigurator(string needConfigure, string expected)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(mKeyPath))
            {
                if (needConfigure != null)
                {
                    key.SetValue("NeedConfigure", needConfigure);
                }
            }

            new Server(config(keyPath: mKeyPath)).Dispose();

            Assert.Contains(expected, mLogger.Entries);
            Assert.Equal(needConfigure == "true", mLogger.Entries.Contains("PfwXmlWrapper|Info|PFW XML files configured"));
            Assert.Contains("ParameterServerBackEnd|Info|Backend started.", mLogger.Entries);
            if (needConfigure == "true")
            {
                Assert.False(Convert.ToBoolean(Registry.CurrentUser.OpenSubKey(mKeyPath).GetValue("NeedConfigure")));
            }
        }

        /// <summary>
        /// An empty path and a path to a key that was never created each give a warning, yet the
        /// backend is still expected to start.
        /// </summary>
        [Theory]
        [InlineData("", "PfwXmlHelper|Warning|No registry key path for PFW Configurator")]
        [InlineData(mKeyPath, "PfwXmlHelper|Warning|Registry key 'Software\\ParameterServerTests' does not exist")]
        public void MissingRegistryKeyIsWarned(string keyPath, string expected)
        {
            new Server(config(keyPath: keyPath)).Dispose();

            Assert.Contains(expected, mLogger.Entries);
            Assert.Contains("ParameterServerBackEnd|Info|Backend started.", mLogger.Entries);
        }

        [Theory]
        [InlineData(Config.LogType.ServerOnly, false, false)]
        [InlineData(Config.LogType.ServerAndPfwWarnings, false, true)]
        [InlineData(Config.LogType.ServerAndPfw, true, true)]
        public void LogTypeFiltersPfwEntries(Config.LogType logType, bool pfwInfo, bool pfwWarning)
        {
            Server server = new Server(config(logType: logType));
            // 5 is past Source's two literals, so SetCriterionValue logs a warning and keeps the
            // value; the info entry checked is the one logged at start for value 0 (AC).
            mPower.SetStateValue("Source", 5);
            server.Dispose();

            Assert.Contains("ParameterServer|Info|Disposed.", mLogger.Entries);
            Assert.Equal(pfwInfo, mLogger.Entries.Contains("AudioParameterManager|Info|Criterion Power.Source = AC"));
            Assert.Equal(pfwWarning, mLogger.Entries.Contains("AudioParameterManager|Warning|Criterion Power.Source has no value 5"));
        }

        [Fact]
        public void NullLoggerIsRefusedWhenLogging()
        {
            Config withoutLogger = config();
            withoutLogger.Logger = null;

            // The expected failure comes when the server first logs, not when the Config is built.
            Assert.Throws<ServerException>(() => new Server(withoutLogger));
        }

        [Fact]
        public void DisposeStopsPfwAndSets()
        {
            new Server(config()).Dispose();
            mPower.SetStateValue("Source", 1);

            Assert.Contains("AudioParameterManager|Info|Parameter framework stopped", mLogger.Entries);
            Assert.DoesNotContain(mLogger.Entries, entry => entry.Contains("Set Power.Source"));
        }

        /// <summary>
        /// "" marks the default file so that an explicit null can still reach Config for the null
        /// check.
        /// </summary>
        private Config config(string pfwFile = "", string keyPath = null, Config.LogType logType = Config.LogType.ServerAndPfw)
        {
            return new Config(pfwFile == "" ? mPfwFile : pfwFile, new[] { mPower }, Registry.CurrentUser, keyPath, mLogger, logType);
        }

        private class RecordingLogger : ILogger
        {
            public void Log(string source, Level level, string entry)
            {
                // The lock keeps concurrent Log calls from adding to the list at the same time.
                lock (Entries)
                {
                    Entries.Add(source + "|" + level + "|" + entry);
                }
            }

            public List<string> Entries = new List<string>();
        }

        // constants

        private const string mKeyPath = "Software\\ParameterServerTests";

        // attributes

        private string mPfwFile = Path.GetTempFileName();
        /// <summary>
        /// Each test instance gets a fresh set, and Source starts at 0 (AC).
        /// </summary>
        private StateMonitorSet mPower = new StateMonitorSet("Power", new State("Source", "AC", "DC"));
        private RecordingLogger mLogger = new RecordingLogger();
    }
}
