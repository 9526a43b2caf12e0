/*
 * Covers the service's two log targets. The first test writes an error, a verbose and a notice
 * entry to the file log, checks the format of each line and checks that ClearLog removes the file.
 * The second test sends an error and an info entry through logging.WriteLog and reads them back
 * from the Application event log under the "EIOService" source.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
            // Clearing first means entries left by earlier tests don't count toward the two lines
            // expected below.
            serviceException.ClearLog();
            try
            {
                // Throwing gives the exception a stack and a target method, and the error line is
                // expected to name this test method and assembly.
                throw new InvalidOperationException("helper missing");
            }
            catch (Exception ex)
            {
                serviceException.Log(ex, ExceptionType.Error);
            }
            serviceException.Log(null, ExceptionType.Verbose, "verbose entry");
            serviceException.Log(null, ExceptionType.Notice, "notice entry");

            string[] lines = File.ReadAllLines(logPath);
            // Only the error and the verbose entry may appear; the notice entry must be skipped.
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("ERROR: ", lines[0]);
            Assert.Contains(";LogWritesErrorAndInfoLinesSkipsNoticeAndClearLogDeletesIt;EIOService.Tests;helper missing;", lines[0]);
            Assert.Matches("^INFO: .*;verbose entry$", lines[1]);

            serviceException.ClearLog();
            Assert.False(File.Exists(logPath));
        }

        [Fact]
        public void WriteLogWritesToEventLogUnderServiceSource()
        {
            ServiceException error = new ServiceException();
            error.ExceptionType = ExceptionType.Error;
            error.OriginalException = new Exception("event log entry");
            // Only a CustomMessage is set here, and ExceptionType keeps its default, yet an
            // Information entry is expected.
            ServiceException info = new ServiceException();
            info.CustomMessage = "info entry";

            Assert.True(logging.WriteLog(error, EIOLogType.EventViewer));
            Assert.True(logging.WriteLog(info, EIOLogType.EventViewer));
            // Checks that the source is registered under the Application log before its entries
            // are searched.
            Assert.Equal("Application", EventLog.LogNameFromSourceName("EIOService", "."));
            EventLogEntry[] entries = new EventLog("Application").Entries.Cast<EventLogEntry>().ToArray();
            Assert.Contains(entries, e => e.Source == "EIOService" && e.Message == "event log entry" && e.EntryType == EventLogEntryType.Error);
            Assert.Contains(entries, e => e.Source == "EIOService" && e.Message == "info entry" && e.EntryType == EventLogEntryType.Information);
        }
    }
}
