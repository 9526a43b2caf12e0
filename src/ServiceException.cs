/*
 * Holds one log entry's message, severity and exception, and hands itself to the static logging
 * class, which reads these three properties while writing. Each Log overload overwrites all three
 * before writing to the log file, and nothing resets them afterwards, so an instance keeps its
 * last entry's values. ClearLog deletes that same file.
 */
using System;

namespace EIOWindowsService
{

    #region Enum - Log type
    public enum EIOLogType
    {
        EventViewer,
        LogFile
    }
    #endregion

    #region Enum - Exception type

    public enum ExceptionType
    {
        Verbose,
        Info,
        Warning,
        Notice,
        /// <summary>
        /// Verbose through Notice take 0 to 3; Error is set to 5, so the value 4 names no member.
        /// </summary>
        Error = 5,
    }

    #endregion

    public class ServiceException
    {
        public ServiceException ()
        {
            CustomMessage = string.Empty;
            ExceptionType = ExceptionType.Info;
            OriginalException = null;
        }

        #region Custom Properties

        private string customMessage;
        private ExceptionType excepType;
        private System.Exception exception;

        public string CustomMessage
        {
            get { return customMessage; }
            set { customMessage = value; }
        }

        public ExceptionType ExceptionType
        {
            get { return excepType; }
            set { excepType = value; }
        }

        public System.Exception OriginalException
        {
            get { return exception; }
            set { exception = value; }
        }
        #endregion

        /// <summary>
        /// Sets CustomMessage to empty, so Info or Verbose entries written through this overload
        /// carry only a timestamp in the file.
        /// </summary>
        public void Log (Exception originalException, ExceptionType exceptionType)
        {
            // Setup default values
            CustomMessage = string.Empty;
            ExceptionType = exceptionType;
            OriginalException = originalException;
            logging.WriteLog(this, EIOLogType.LogFile);
        }

        public void Log (Exception originalException, ExceptionType exceptionType, string message)
        {
            // Setup error message
            CustomMessage = message;
            ExceptionType = exceptionType;
            OriginalException = originalException;
            logging.WriteLog(this, EIOLogType.LogFile);
        }

        public void ClearLog ()
        {
            logging.DeleteLogFile();
        }

    } // ServiceException
} // Namespace
