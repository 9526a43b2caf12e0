using System;
using System.IO;
using Xunit;

namespace EIOWindowsService.Tests
{
    public class LogTests
    {
        [Fact]
        public void LogWritesErrorAndInfoLinesSkipsNoticeAndClearLogDeletesIt()
        {
            string logPath = TestEnvironment.LogPath;
            ServiceException serviceException = new ServiceException();
            serviceException.ClearLog();
            try
            {
                throw new InvalidOperationException("helper missing");
            }
            catch (Exception ex)
            {
                serviceException.Log(ex, ExceptionType.Error);
            }
            serviceException.Log(null, ExceptionType.Verbose, "verbose entry");
            serviceException.Log(null, ExceptionType.Notice, "notice entry");

            string[] lines = File.ReadAllLines(logPath);
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("ERROR: ", lines[0]);
            Assert.Contains(";LogWritesErrorAndInfoLinesSkipsNoticeAndClearLogDeletesIt;EIOService.Tests;helper missing;", lines[0]);
            Assert.Matches("^INFO: .*;verbose entry$", lines[1]);

            serviceException.ClearLog();
            Assert.False(File.Exists(logPath));
        }

        [Fact]
        public void WriteLogWritesToEventLog()
        {
            string eventLogPath = TestEnvironment.EventLogPath;
            ServiceException serviceException = new ServiceException();
            serviceException.OriginalException = new Exception("event log entry");

            Assert.True(logging.WriteLog(serviceException, EIOLogType.EventViewer));
            Assert.Contains(Directory.GetFiles(eventLogPath, "*", SearchOption.AllDirectories),
                file => File.ReadAllText(file).Contains("event log entry"));
        }
    }
}
