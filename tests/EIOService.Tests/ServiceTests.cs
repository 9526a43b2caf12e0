/*
 * Drives the service's OnStart and OnStop through a subclass and checks the results only through
 * the shared log file and /proc. The first test checks that start clears the old log and relays
 * the helper's standard error. The second checks that a missing InstallPath registry value gives
 * an ERROR line. The third checks that stop kills two processes, the helper's child before the
 * helper.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace EIOWindowsService.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// Calls the service's own OnStart and OnStop, as mono-service does.
        /// </summary>
        private class TestService : EIOService
        {
            public void Start()
            {
                OnStart(null);
            }

            /// <summary>
            /// The new modifier hides the inherited Stop, so this calls OnStop directly.
            /// </summary>
            public new void Stop()
            {
                OnStop();
            }
        }

        /// <summary>
        /// Expected in the log once a line from the helper's standard error has been relayed; it is
        /// matched as a substring.
        /// </summary>
        private const string HelperLine = "process_ErrorDataReceivedEIOGui stand-in started in";

        [Fact]
        public void OnStartClearsLogAndRelaysHelperStandardError()
        {
            string logPath = TestEnvironment.LogPath;
            // This marker must be gone after start, which shows the old log was cleared.
            File.WriteAllText(logPath, "before start\n");
            TestService service = new TestService();
            try
            {
                service.Start();
                Assert.True(TestEnvironment.WaitFor(() => TestEnvironment.ReadLog().Contains(HelperLine)));
                Assert.DoesNotContain("before start", TestEnvironment.ReadLog());
            }
            finally
            {
                service.Stop();
            }
        }

        [Fact]
        public void OnStartWithoutInstallPathLogsError()
        {
            // The value is saved so the finally block can restore it for the tests that follow.
            object installPath = TestEnvironment.EIOKey.GetValue("InstallPath");
            TestEnvironment.EIOKey.DeleteValue("InstallPath");
            try
            {
                new TestService().Start();
                Assert.Contains("ERROR: ", TestEnvironment.ReadLog());
            }
            finally
            {
                TestEnvironment.EIOKey.SetValue("InstallPath", installPath);
            }
        }

        [Fact]
        public void OnStopKillsHelperChildFirst()
        {
            TestService service = new TestService();
            service.Start();
            Assert.True(TestEnvironment.WaitFor(() => TestEnvironment.ReadLog().Contains(HelperLine)));
            service.Stop();

            string log = TestEnvironment.ReadLog();
            // The id logged on entry to KillChildProcess is taken as the helper's id. Each "Killed
            // process" line adds one id, in the order the kills were logged.
            string helper = Regex.Match(log, "KillChildProcess.Enter with procesId: (\\d+)").Groups[1].Value;
            string[] killed = Regex.Matches(log, "Killed process - Id:(\\d+)").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(2, killed.Length);
            Assert.NotEqual(helper, killed[0]);
            Assert.Equal(helper, killed[1]);
            // Waits until neither process is running; a zombie counts as gone.
            Assert.True(TestEnvironment.WaitFor(() => !killed.Any(IsRunning)));
        }

        /// <summary>
        /// A killed process may stay a zombie until its parent reaps it.
        /// </summary>
        private static bool IsRunning(string pid)
        {
            // In the stat line the state letter follows the ")" that closes the command name, so
            // ") Z " marks a zombie.
            string stat = "/proc/" + pid + "/stat";
            return File.Exists(stat) && !File.ReadAllText(stat).Contains(") Z ");
        }
    }
}
