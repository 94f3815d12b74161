// Stand-in for Agilent.B1500.Session: the session server that clients log on to, published by .NET remoting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Threading;
using Agilent.B1500.Security;

namespace Agilent.B1500.Session
{
    public interface IServiceEntry
    {
        Workspace.WorkspaceServiceProvider WorkspaceServiceProvider { get; }
        Test.Bench.TestBenchProvider TestBenchServiceProvider { get; }
    }

    public class ServiceEntry : MarshalByRefObject, IServiceEntry
    {
        private static Logging.LoggingServiceProvider logging;
        private static Workspace.WorkspaceServiceProvider workspace;
        private static Instrumentation.Configuration.ConfigurationServiceProvider configuration;
        private static Test.Bench.TestBenchProvider testBench;
        private static DialogboxInterface.DialogboxServiceProvider dialogbox;

        public static void InitLoggingServiceProvider(Logging.LoggingServiceProvider provider)
        {
            logging = provider;
        }

        public static void InitWorkspaceServiceProvider(Workspace.WorkspaceServiceProvider provider)
        {
            workspace = provider;
        }

        public static void InitConfigurationServiceProvider(Instrumentation.Configuration.ConfigurationServiceProvider provider)
        {
            configuration = provider;
        }

        public static void InitTestBenchServiceProvider(Test.Bench.TestBenchProvider provider)
        {
            testBench = provider;
        }

        public static void InitDialogboxServiceProvider(DialogboxInterface.DialogboxServiceProvider provider)
        {
            dialogbox = provider;
        }

        public static void ClearServiceEntry()
        {
            logging = null;
            workspace = null;
            configuration = null;
            testBench = null;
            dialogbox = null;
        }

        public Workspace.WorkspaceServiceProvider WorkspaceServiceProvider
        {
            get { return workspace; }
        }

        public Test.Bench.TestBenchProvider TestBenchServiceProvider
        {
            get { return testBench; }
        }
    }

    public class SessionServer : MarshalByRefObject
    {
        private static readonly Dictionary<int, StaIdentity> sessions = new Dictionary<int, StaIdentity>();
        private static int lastCookie;
        private static readonly ManualResetEvent loggedOff = new ManualResetEvent(false);

        public static WaitHandle LoggedOff
        {
            get { return loggedOff; }
        }

        public static void ConfigureSession()
        {
            string config = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

            if (File.Exists(config))
            {
                RemotingConfiguration.Configure(config, false);
            }
        }

        public int Logon(StaIdentity identity)
        {
            lock (sessions)
            {
                sessions.Add(++lastCookie, identity);
                return lastCookie;
            }
        }

        public IServiceEntry GetServiceEntry(int cookie)
        {
            lock (sessions)
            {
                return sessions.ContainsKey(cookie) ? new ServiceEntry() : null;
            }
        }

        public void Logoff(int cookie)
        {
            lock (sessions)
            {
                if (sessions.Remove(cookie) && sessions.Count == 0)
                {
                    loggedOff.Set();
                }
            }
        }
    }
}
