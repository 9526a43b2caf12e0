/*
 * Runs installutil under mono on the built service assembly and checks that it exits with 0 and
 * prints "OnCommitted". Then it finds the installer class in that assembly by reflection, creates
 * it, and checks the account and start mode it sets for the service.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using Xunit;

namespace EIOWindowsService.Tests
{
    public class InstallTests
    {
        [Fact]
        public void InstallUtilRunsProjectInstallerAsLocalSystemWithAutomaticStart()
        {
            // Only the exe's folder is taken from this path; the installutil argument names the
            // file alone.
            string exe = typeof(EIOService).Assembly.Location;
            // installutil reads an argument that starts with '/' as an option, so the exe is named
            // from its own folder.
            Process installUtil = Process.Start(new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe EIOService.exe")
            {
                WorkingDirectory = Path.GetDirectoryName(exe),
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Reading the whole output before waiting lets the child finish even if its output
            // would fill the pipe.
            string output = installUtil.StandardOutput.ReadToEnd();
            installUtil.WaitForExit();
            Assert.Equal(0, installUtil.ExitCode);
            Assert.Contains("OnCommitted", output);

            // Types marked RunInstaller(false) are filtered out. Single() fails the test unless
            // exactly one type remains. That type needs a public parameterless constructor for
            // CreateInstance.
            Installer installer = (Installer)typeof(EIOService).Assembly.GetTypes()
                .Where(t => t.GetCustomAttributes(typeof(RunInstallerAttribute), false).Cast<RunInstallerAttribute>().Any(a => a.RunInstaller))
                .Select(Activator.CreateInstance).Single();
            Assert.Equal(ServiceAccount.LocalSystem, installer.Installers.OfType<ServiceProcessInstaller>().Single().Account);
            Assert.Equal(ServiceStartMode.Automatic, installer.Installers.OfType<ServiceInstaller>().Single().StartType);
        }
    }
}
