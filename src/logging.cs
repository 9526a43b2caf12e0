/*
 * Writes ServiceException entries to the Windows Application event log or, for the file type,
 * appends one text line per entry to a file whose registry-derived path is cached in
 * strLogFilePath. WriteLog dispatches on EIOLogType; the file branch runs WriteToLogFile, which
 * creates the file if absent, then WriteErrorLog, which formats and appends the line. Failures
 * come back only as a false return.
 */
using System;
using System.Data;
using System.Diagnostics;
using Microsoft.Win32;
using System.Net;
using System.Xml.XPath;
using System.IO;
using System.Xml.Schema;
using System.Resources;
using System.Runtime.CompilerServices;

namespace EIOWindowsService
{
    public static class logging
    {
        /// <summary>
        /// The lock is taken on the logging type, so concurrent WriteLog calls in this process run
        /// one at a time and their lines never interleave; DeleteLogFile takes no such lock.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static bool WriteLog(ServiceException objException, EIOLogType eioLogType)
        {
            try
            {
                if (eioLogType == EIOLogType.EventViewer)
                {
                    string EventSourceName = "EIOService"; 
                    // Registering a new source can throw when the process lacks the needed rights;
                    // the catch below turns that into a false return.
                    if (!EventLog.SourceExists(EventSourceName))
                    {
                        EventLog.CreateEventSource(EventSourceName, "Application");
                    }

                    using (EventLog MyLog = new EventLog())
                    {
                        MyLog.Source = EventSourceName;
                        // An entry without an exception writes its custom message.
                        string message = objException.OriginalException != null ? objException.OriginalException.Message : objException.CustomMessage;
                        // Error maps to Error and Warning to Warning; Verbose, Info and Notice all
                        // become Information entries.
                        EventLogEntryType entryType = objException.ExceptionType == ExceptionType.Error ? EventLogEntryType.Error
                            : objException.ExceptionType == ExceptionType.Warning ? EventLogEntryType.Warning : EventLogEntryType.Information;
                        MyLog.WriteEntry(message, entryType);
                    }
                }
                else if (eioLogType == EIOLogType.LogFile)
                {
                    if (!WriteToLogFile(objException))
                        return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool WriteToLogFile(ServiceException objException)
        {
            // An empty path means not yet resolved; if the registry lookup also yields empty, the
            // lookup repeats on every call and the FileStream below throws, which WriteLog reports
            // as false.
            if (strLogFilePath.Equals(string.Empty))
            {
                strLogFilePath = GetLogFilePath ();
            }

            // Opening with OpenOrCreate makes an empty file that is closed at once; a missing logs
            // folder makes this throw instead.
            if (!File.Exists(strLogFilePath))
            {
                FileStream fs = new FileStream(strLogFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                fs.Close();
            }
            return WriteErrorLog(strLogFilePath, objException);
        }

        public static Boolean DeleteLogFile()
        {
            if (strLogFilePath.Equals(string.Empty))
            {
                strLogFilePath = GetLogFilePath();
            }

            try
            {
                // With an unresolved, empty path File.Exists is false, so the method returns true
                // without deleting anything.
                if (File.Exists(strLogFilePath))
                {
                    File.Delete(strLogFilePath);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        private static bool WriteErrorLog(string strPathName, ServiceException objException)
        {
            bool retVal;
            string errFile;
            string errSrc;
            string errResource;
            string errDesc;
            string errTrace;
            string strTimeStamp;
            string stackData;
            string errCustMsg;

            retVal = false;
            strTimeStamp = "";
            errFile = "";
            errSrc = "";
            errResource = "";
            errDesc = "";
            errTrace = "";
            stackData = "";
            errCustMsg = "";

            try
            {
                strTimeStamp = System.DateTime.Now.ToString();
                errCustMsg = objException.CustomMessage.Trim();
                if (objException.OriginalException != null)
                {
                    // OriginalException is expected to have been thrown: one never thrown has a
                    // null TargetSite and StackTrace, the dereference throws, and the catch
                    // returns false with no line written.
                    errSrc = objException.OriginalException.Source.Trim();
                    errResource = objException.OriginalException.TargetSite.Name;
                    errFile = Dns.GetHostName();    // retrieve server name
                    errDesc = objException.OriginalException.Message.Trim();
                    errTrace = objException.OriginalException.StackTrace.Trim();
                    // Error and Warning lines read timestamp;host;method;source;message;trace, and
                    // without an exception every field is empty, so the line is just "ERROR: ;;".
                    stackData = strTimeStamp + ";" + errFile + ";" + errResource + ";" + errSrc ;
                }
                sw = new StreamWriter(strPathName, true);
                if (objException.ExceptionType == ExceptionType.Error || objException.ExceptionType == ExceptionType.Warning)
                {
                    sw.WriteLine("ERROR: " + stackData + ";" + errDesc + ";" + errTrace);
                }
                else if (objException.ExceptionType == ExceptionType.Info || (objException.ExceptionType == ExceptionType.Verbose))
                {
                    sw.WriteLine("INFO: " + strTimeStamp + ";" + errCustMsg);
                }
				sw.Flush();
                sw.Close();
                retVal = true;
            }
            catch (Exception)
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Reads HKLM\SOFTWARE\VELMEREN\EnhanceIO\DataPath and appends "\logs\" plus logFileName.
        /// If a key or the value is missing the null access throws and an empty string is returned.
        /// </summary>
        private static string GetLogFilePath()
        {
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey("SOFTWARE"))
                using (RegistryKey velmerenKey = regKey.OpenSubKey("VELMEREN"))
                using (RegistryKey eioKey = velmerenKey.OpenSubKey("EnhanceIO"))
                {
                    String path = eioKey.GetValue("DataPath").ToString();
                    // For a DataPath of D:\Data the result is D:\Data\logs\service.log with the
                    // default file name.
                    path = path + "\\logs\\" + logFileName;
                    return path;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Read only when the path is first resolved, so changing it after strLogFilePath is set
        /// has no effect.
        /// </summary>
        public static string logFileName = "service.log";
        /// <summary>
        /// Public, so a caller can set a full path directly and skip the registry lookup.
        /// </summary>
        public static string strLogFilePath = string.Empty;

        /// <summary>
        /// Shared across all callers; WriteLog is synchronized, so one writer uses it at a time.
        /// </summary>
        private static System.IO.StreamWriter sw = null;
    } // logging
}
