/*
 * Helpers the tests share to run the built programs as separate processes and talk to them. They
 * find bin/, make a fresh temporary folder for each test, start a program with its TMPDIR pointed
 * at that folder, and collect its output and exit code. They also read the service log and log on
 * to a running program's session server over a TCP remoting channel. The channel is registered in
 * the static constructor, so it is in place before any call to LogOnAndOff.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Security.Principal;
using System.Xml;
using Agilent.B1500.Security;
using Agilent.B1500.Session;
using Xunit;

// The programs share the session server's port and the product's folders: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agilent.B1500.StaService.Tests
{
    /// <summary>Starts the built programs in bin/ under Mono, as their users do.</summary>
    static class Programs
    {
        public static readonly string Bin = FindBin(AppDomain.CurrentDomain.BaseDirectory);

        static Programs()
        {
            ChannelServices.RegisterChannel(new TcpClientChannel(), false);
        }

        /// <summary>Logs on to the session server that a program publishes, as its config says, and off again.</summary>
        public static void LogOnAndOff(string exe)
        {
            XmlDocument config = new XmlDocument();
            config.Load(Path.Combine(Programs.Bin, exe + ".config"));
            XmlElement channel = (XmlElement)config.SelectSingleNode("//channels/channel");
            XmlElement service = (XmlElement)config.SelectSingleNode("//service/wellknown");
            string url = string.Format("tcp://{0}:{1}/{2}", channel.GetAttribute("bindTo"), channel.GetAttribute("port"), service.GetAttribute("objectUri"));

            SessionServer server = (SessionServer)Activator.GetObject(typeof(SessionServer), url);
            int cookie = server.Logon(new StaIdentity(WindowsIdentity.GetCurrent()));
            server.Logoff(cookie);
        }

        static string FindBin(string dir)
        {
            string bin = Path.Combine(dir, "bin");
            // Walks up from the test's base folder until it finds a bin folder that holds
            // StaPrg.exe. TrimEnd is needed because GetDirectoryName gives /a/b for /a/b/, the
            // same folder, but gives /a for /a/b.
            return File.Exists(Path.Combine(bin, "StaPrg.exe")) ? bin : FindBin(Path.GetDirectoryName(dir.TrimEnd('/')));
        }

        public static string NewDirectory()
        {
            string dir = Path.Combine(Path.GetTempPath(), "StaPrg.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static Process Start(string command, string exe, string tempDir, params string[] args)
        {
            // The arguments are joined with spaces and not quoted, so each one must contain no
            // space.
            ProcessStartInfo info = new ProcessStartInfo(command, "\"" + Path.Combine(Bin, exe) + "\" " + string.Join(" ", args));
            info.WorkingDirectory = Bin;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            // Under Mono the temporary folder comes from TMPDIR, so anything a program writes to
            // its temporary folder lands in the test's own folder.
            info.EnvironmentVariables["TMPDIR"] = tempDir;
            return Process.Start(info);
        }

        /// <summary>Runs a program to its end; returns its exit code and what it printed.</summary>
        public static int Run(string exe, string tempDir, out string output, params string[] args)
        {
            using (Process process = Start("mono", exe, tempDir, args))
            {
                // The output is read to its end before the wait, so a program that fills the pipe
                // is not left blocked; the wait then allows 60 seconds.
                output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000), exe + " did not end");
                return process.ExitCode;
            }
        }

        public static string Log(string db)
        {
            return File.ReadAllText(Path.Combine(db, "log", "StaService.log"));
        }
    }
}
