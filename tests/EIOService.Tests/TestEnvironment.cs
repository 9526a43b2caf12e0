using System;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

// The log path is cached by logging and Mono reads MONO_REGISTRY_PATH once, so the tests share one
// setting and run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EIOWindowsService.Tests
{
    /// <summary>
    /// Points the service's registry, log and event log at a folder of the test run's own, before
    /// the first log call.
    /// </summary>
    public static class TestEnvironment
    {
        public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "eio-tests-" + Guid.NewGuid());
        public static readonly string LogPath = Path.Combine(DataPath, "logs", "service.log");
        public static readonly string EventLogPath = Path.Combine(DataPath, "events");
        public static readonly RegistryKey EIOKey;

        static TestEnvironment()
        {
            Directory.CreateDirectory(Path.Combine(DataPath, "logs"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(DataPath, "registry"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + EventLogPath);
            EIOKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\VELMEREN\EnhanceIO");
            EIOKey.SetValue("DataPath", DataPath);
            EIOKey.SetValue("InstallPath", Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs")) + "/");
        }

        public static string ReadLog()
        {
            return File.Exists(LogPath) ? File.ReadAllText(LogPath) : string.Empty;
        }

        /// <summary>
        /// Polls for up to ten seconds, since the helper and its log lines arrive on other threads.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            return condition();
        }
    }
}
