using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;

namespace EIOWindowsService
{
    /// <summary>
    /// Kills a process together with all of its child processes.
    /// </summary>
    public class ProcessExtensions
    {
        /// <summary>
        /// One instance is reused for every log call; each Log overwrites its properties first.
        /// </summary>
        ServiceException serviceException = new ServiceException();

        /// <summary>
        /// Kill the given process and all of its child processes.
        /// </summary>
        /// <param name="pid">The ID of the process</param>
        public void KillChildProcess(int pid)
        {
            try
            {
                // Every Verbose entry goes to the log file as an "INFO:" line.
                serviceException.Log (null, ExceptionType.Verbose, "KillChildProcess.Enter with procesId: " + pid);

                // get the process
                Process process = Process.GetProcessById(pid);
                // GetProcessById throws for an unknown pid, so that case reaches the outer catch
                // rather than this check.
                if (process != null)
                {
                    List<Process> children = new List<Process>();
                    // The snapshot is taken once; processes started after this point are not found
                    // or killed.
                    GetProcessAndChildren(Process.GetProcesses(), process, children, 1);

                    // The list is built depth-first with children added before their parent, so
                    // descendants are killed before the process that spawned them.
                    foreach (Process p in children)
                    {
                        try
                        {
                            serviceException.Log (null, ExceptionType.Verbose, "KillChildProcess: Trying to kill process - Id:" + p.Id + " Name:" + p.ProcessName);
                            // A process that already exited throws here; the warning is logged and
                            // the loop goes on to the rest.
                            p.Kill();
                            serviceException.Log (null, ExceptionType.Verbose, "KillChildProcess: Killed process - Id:" + p.Id + " Name:" + p.ProcessName);
                        }
                        catch (Exception ex)
                        {
                            serviceException.Log(ex, ExceptionType.Warning);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                serviceException.Log(ex, ExceptionType.Error);
            }
            finally
            {
                serviceException.Log (null, ExceptionType.Verbose, "KillChildProcess.Exit");
            }
        }

        /// <summary>
        /// gets the parent of the given process.
        /// </summary>
        /// <param name="processId">The id of process for which parent is to be found.</param>
        /// <returns>The parnet process id of the process</returns>
        private int GetParentProcessId(int processId)
        {
            // 0 is returned both on failure and for processes with no parent, and no real parent
            // has id 0.
            int pId = 0;

            try
            {
                using (ManagementObject mo = new ManagementObject("win32_process.handle='" + processId + "'"))
                {
                    mo.Get();
                    pId = Convert.ToInt32(mo["ParentProcessId"]);
                }
            }
            catch (Exception ex)
            {
                pId = 0;
                serviceException.Log(ex, ExceptionType.Warning);
            }
            return pId;
        }

        /// <summary>
        /// gets the children proceses of the given process, including the given process
        /// </summary>
        /// <param name="plist">A complete list of processes systemwide</param>
        /// <param name="parent">The process for which the children are to be found.</param>
        /// <param name="output">The output is the list of process' child processes</param>
        /// <param name="indent">The current nesting depth</param>
        private void GetProcessAndChildren(Process[] plist, Process parent, List<Process> output, int indent)
        {
            foreach (Process p in plist)
            {
                // Makes one WMI query per process in the snapshot at every level of the tree, so
                // the cost grows with process count times tree size.
                if (GetParentProcessId(p.Id) == parent.Id)
                {
                    // indent only counts depth; it does not limit recursion.
                    GetProcessAndChildren(plist, p, output, indent + 1);
                }
            }
            // The given process is always added last, even when it has no children.
            output.Add(parent);
        }

    } // ProcessExtensions
} // End Namespace
