/*
 * Runs StaService.exe as a service under mono-service and stops it with SIGTERM; a second test
 * installs and uninstalls it with the runtime's installutil.exe. The service test waits for the
 * lock file, which holds the process id, and for the log before it logs on and off and sends the
 * signal.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Agilent.B1500.StaService.Tests
{
    public class StaServiceTests
    {
        [Fact]
        public void RunsUnderMonoServiceUntilStopped()
        {
            string db = Programs.NewDirectory();
            string lockFile = Path.Combine(db, "StaService.lock");

            using (Process process = Programs.Start("mono-service", "StaService.exe", db, "--no-daemon", "-l:" + lockFile, "/DIRPATH:" + db, "/Offline"))
            {
                // Polls every 100 ms for at most 300 rounds, about 30 seconds, until both files
                // exist; if either never appears, one of the reads below fails the test.
                for (int n = 0; n < 300 && !(File.Exists(lockFile) && File.Exists(Path.Combine(db, "log", "StaService.log"))); n++)
                {
                    Thread.Sleep(100);
                }
                Assert.Contains("ServiceStarted", Programs.Log(db));
                Programs.LogOnAndOff("StaService.exe");

                // The lock file's text is the service's process id, which kill is given.
                Process.Start("kill", "-TERM " + File.ReadAllText(lockFile).Trim()).WaitForExit();
                Assert.True(process.WaitForExit(30000));
            }
            Assert.Contains("ServiceStopped", Programs.Log(db));
        }

        [Fact]
        public void InstallerRunsUnderInstallUtil()
        {
            string temp = Programs.NewDirectory();
            // installutil.exe is looked for in the folder that holds the runtime's core library.
            string installUtil = Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "installutil.exe");
            string service = "StaService.exe"; // in bin/, the working folder: installutil takes a path that starts with '/' for an option
            string output;

            Assert.Equal(0, Programs.Run(installUtil, temp, out output, service));
            Assert.Contains("OnAfterInstall", output);
            Assert.Equal(0, Programs.Run(installUtil, temp, out output, "/u", service));
            Assert.Contains("OnAfterUninstall", output);
        }
    }
}
