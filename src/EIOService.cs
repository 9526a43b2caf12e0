/*
 * Runs as a Windows service that launches EIOGui.exe from a folder read from the registry and logs
 * everything the program writes to standard error. OnStart calls CreatePythonProcess, which calls
 * GetEIOInstallLocation to get the folder. The Process object is kept in a field because OnStop
 * needs its Id to call KillChildProcess. Exceptions in start and stop are caught and logged rather
 * than rethrown.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Configuration.Install;
using System.Management;

namespace EIOWindowsService
{
    public class EIOService : ServiceBase
    {
        private ProcessStartInfo processStartInfo;
        /// <summary>
        /// Assigned only inside CreatePythonProcess, so it stays null if that method throws before
        /// the assignment.
        /// </summary>
        private Process process;
        private IContainer components;
        ServiceException serviceException = new ServiceException();

        public EIOService()
        {
            InitializeComponent();
        }
        protected override void OnStart(string[] args) {
            try {
                serviceException.ClearLog();
                CreatePythonProcess();
            }
            catch(Exception ex) {
                serviceException.Log(ex,ExceptionType.Error);
            }
        }

        /// <summary>
        /// On Service Stop, stop the python process.
        /// </summary>
        protected override void OnStop() {
            try {
                ProcessExtensions p = new ProcessExtensions();
                // If the process was never created, process.Id throws NullReferenceException; the
                // catch logs it and stop still completes.
                p.KillChildProcess(process.Id);
            }
            catch(Exception ex) {
                serviceException.Log(ex,ExceptionType.Error); 
            }
        }

        /// <summary>
        /// Create and run the python process passing the port info. 
        /// </summary>
        protected void CreatePythonProcess() {
            try {
                serviceException.Log(null , ExceptionType.Verbose , "CreatePythonProcess.Enter") ;

                // Any registry failure propagates out of GetEIOInstallLocation and is caught by
                // this method's catch, so no process is started.
                string strPath = GetEIOInstallLocation();  

                serviceException.Log (null , ExceptionType.Verbose , "CreatePythonProcess: Creating ProcessStartInfo object");
                processStartInfo = new ProcessStartInfo () ;
                processStartInfo.CreateNoWindow = true;
                // Must be false for RedirectStandardError to be allowed; it also makes Start run
                // the executable directly instead of through the shell.
                processStartInfo.UseShellExecute = false;
                
                processStartInfo.WorkingDirectory = strPath;
                 
                // Plain concatenation with no separator, so InstallPath must end with a backslash:
                // C:\EIO\ gives C:\EIO\EIOGui.exe.
                processStartInfo.FileName = strPath + "EIOGui.exe";

                serviceException.Log(null, ExceptionType.Verbose, "CreatePythonProcess: Created ProcessStartInfo object");
                
                serviceException.Log (null , ExceptionType.Verbose , "CreatePythonProcess: Creating Process object"); 
                
                processStartInfo.RedirectStandardError = true;
                
                process = new Process();
                process.StartInfo = processStartInfo;

			    serviceException.Log (null , ExceptionType.Verbose , "CreatePythonProcess: Created and started the Process"); 	
			
			    // The handler is attached before Start, and BeginErrorReadLine is called after it,
			    // the order asynchronous reading of standard error requires.
			    process.ErrorDataReceived += process_ErrorDataReceived ;
			    process.Start();			
				
                process.BeginErrorReadLine();
  	            // Waits at most 10 ms and ignores the result, so OnStart returns promptly while
  	            // the child keeps running.
  	            process.WaitForExit(10);
            }
            catch(Exception ex) {
                serviceException.Log(ex , ExceptionType.Error , ""); 		
            }
            finally {
                serviceException.Log(null , ExceptionType.Verbose , "CreatePythonProcess.Exit") ;
            }
        }

        /// <summary>
        /// On error output, write to the service log
        /// </summary>
        private void process_ErrorDataReceived(object sender, DataReceivedEventArgs e) {
            // Runs on a thread-pool thread once per line, beside the service thread's own logging,
            // so it logs through a ServiceException of its own; e.Data is null when the stream closes.
            new ServiceException().Log(null, ExceptionType.Info , "process_ErrorDataReceived" + e.Data);	
        }

        /// <summary>
        /// Find the EIOPath from the registry key to know the EIOGui location
        /// </summary>
        /// <returns>EIO Install path</returns>
        protected string GetEIOInstallLocation() {
            try {
                serviceException.Log(null, ExceptionType.Verbose, "GetEIOInstallLocation.Enter");
                // If any of the three keys is missing, OpenSubKey returns null and the next call
                // throws; there is no catch, so the exception reaches the caller after the finally
                // logs exit.
                using (RegistryKey rKeyLM = Registry.LocalMachine.OpenSubKey("SOFTWARE"))
                using (RegistryKey rKeyVELMEREN = rKeyLM.OpenSubKey("VELMEREN"))
                using (RegistryKey rKeyEIO = rKeyVELMEREN.OpenSubKey("EnhanceIO"))
                {
                    // Throws NullReferenceException if the InstallPath value is absent, since
                    // GetValue then returns null.
                    string EIOPath = rKeyEIO.GetValue("InstallPath").ToString();
                    serviceException.Log(null, ExceptionType.Info, "GetEIOInstallLocation: EIOPath - " + EIOPath);
                    return EIOPath;
                }
            }
            finally {
                serviceException.Log(null, ExceptionType.Verbose, "GetEIOInstallLocation.Exit:");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.ServiceName = "EIOService";
        }
    }
}
