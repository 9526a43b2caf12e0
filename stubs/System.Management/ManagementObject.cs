// Stand-in for WMI's System.Management, which Windows alone serves: under Mono ManagementObject.Get()
// is not implemented. It answers the one query that ProcessExtensions makes,
// "win32_process.handle='PID'" -> "ParentProcessId", from /proc/PID/stat.
using System;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    /// <summary>
    /// One Win32_Process instance, named by its handle (the process id).
    /// </summary>
    public class ManagementObject : IDisposable
    {
        private string path;
        private Dictionary<string, object> properties = new Dictionary<string, object>();

        public ManagementObject(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Reads the process's properties; a process that is gone throws.
        /// </summary>
        public void Get()
        {
            string handle = path.Split('\'')[1];
            string stat = File.ReadAllText("/proc/" + handle + "/stat");
            // The command name in parentheses may hold spaces, so the fields are counted after it:
            // state, then the parent's id.
            string[] fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
            properties["ParentProcessId"] = Convert.ToUInt32(fields[1]);
        }

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
        }

        /// <summary>
        /// Holds nothing to release: Get() reads a file and closes it.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
