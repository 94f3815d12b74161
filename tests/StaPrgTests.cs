/*
 * Runs StaPrg.exe directly under Mono in two cases. In the first it runs offline until its only
 * client logs off, and the test checks the log it leaves. In the second a file stands in place of
 * the library folder, and the test checks that the failed start ends non-zero and is recorded.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Agilent.B1500.StaService.Tests
{
    public class StaPrgTests
    {
        [Fact]
        public void RunsUntilTheLastClientLogsOff()
        {
            string db = Programs.NewDirectory();

            using (Process process = Programs.Start("mono", "StaPrg.exe", db, "/DIRPATH:" + db, "/Offline", "/MODEL:B1500A"))
            {
                Assert.Equal("Ready.", process.StandardOutput.ReadLine());
                Assert.True(Directory.Exists(Path.Combine(db, "lib")));
                // Logging off the only session is what lets the program end, so the wait that
                // follows depends on this call.
                Programs.LogOnAndOff("StaPrg.exe");
                Assert.True(process.WaitForExit(30000));
                Assert.Equal(0, process.ExitCode);
            }
            string log = Programs.Log(db);
            // The log line holds the time, the message and the tag, tab-separated, so this text
            // spans the end of the message and the start of the tag.
            Assert.Contains("ServiceStarted.NlsMessage\tStartup Parameters : /DIRPATH:" + db + ", /Offline, /MODEL:B1500A", log);
            Assert.Contains("ServiceStopped", log);
        }

        [Fact]
        public void FailedStartIsRecordedAndEndsNonZero()
        {
            string temp = Programs.NewDirectory();
            string file = Path.Combine(temp, "db");
            // A file named db takes the place of the library folder, so the program cannot create
            // folders under it and its start fails.
            File.WriteAllText(file, "");

            string output;
            Assert.NotEqual(0, Programs.Run("StaPrg.exe", temp, out output, "/DIRPATH:" + file, "/Offline"));
            // temp is the program's TMPDIR, set by Programs.Start, and that is where the test
            // expects the error record.
            Assert.Contains("ServiceStartProcessException", File.ReadAllText(Path.Combine(temp, "StaPrg.AppDomain.err")));
        }
    }
}
