/*
 * Starts and stops the service core in-process for the console host, the Windows service and the
 * setup tool. StartService parses the switches into static state and derives the root, lib, log
 * and alternate paths. It then sets culture, remoting lease times and the log root, starts the
 * library, configures instruments (mock-up, GPIB or default), hooks workspace events, registers
 * the session service providers and configures the session. StopService undoes these steps in
 * roughly reverse order. StopService and the workspace handler read the switch state that
 * StartService stores, so StartService must run first.
 */
using System;
using System.IO;
using System.Threading;
using System.Globalization;
using System.Runtime.Remoting.Lifetime;
using InterOp = Agilent.B1500.InterOpModels;
using Instr = Agilent.B1500.Instrumentation;
using Logging = Agilent.B1500.Logging;
using Library = Agilent.B1500.Library;
using Nls = Agilent.B1500.Nls;
using Session = Agilent.B1500.Session;
using Security = Agilent.B1500.Security;
using Test = Agilent.B1500.Test;
using Transport = Agilent.B1500.Transport;
using Workspace = Agilent.B1500.Workspace;

namespace Agilent.B1500.StaService
{
	public class StaProcedure
	{
        private class Option
        {
            /// <summary>
            /// Switch keys: DIRPATH and ALTPATH give the root and alternate library paths, and GPIB
            /// and MODEL choose the instrument configuration.
            /// </summary>
            public const string DirPath = "DIRPATH";
            public const string AltPath = "ALTPATH";
            public const string Gpib = "GPIB";
            public const string Model = "MODEL";
        }

        /// <summary>
        /// Set by StartService and read later by StopService and the option properties; reading an
        /// option before StartService would dereference a null argList.
        /// </summary>
        static ArgumentList argList;
        static string rootPath;
        static string altPath;

        static StaProcedure()
        {
            argList = null;
            rootPath = null;
            altPath = null;
        }

        public static void StartService(string[] args)
        {
            try
            {
                // Setting the working directory to the executable's folder first makes relative
                // DIRPATH and ALTPATH values resolve against it in initPath.
                Directory.SetCurrentDirectory(binPath);
                initArgumentList(args);
                initRootPath(argList.GetArgValue(Option.DirPath));
                initAlternatePath(argList.GetArgValue(Option.AltPath));

                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

                LifetimeServices.LeaseTime = InterOp.LifetimeParameters.LeaseTime;
                LifetimeServices.RenewOnCallTime = InterOp.LifetimeParameters.RenewOnCallTime;
                LifetimeServices.SponsorshipTimeout = InterOp.LifetimeParameters.SponsorshipTimeout;

                Logging::LogManager.SetRepositoryRoot(logPath);
            }
            catch (Nls::NlsException e)
            {
                // Failures in this first phase are wrapped with their cause and rethrown without
                // logging, whereas second-phase failures are logged first.
                throw new ServiceStartProcessException(e);
            }
            catch (SystemException e)
            {
                throw new ServiceStartProcessException(e);
            }

            try
            {
                // Setup mode adds the Offline switch before anything reads it, so setup runs
                // always take the instrument mock-up branch below.
                if (setupOption)
                {
                    enterSetupMode();
                }

                // The library starts on the lib folder under the root, with altPath possibly null,
                // and is told whether setup mode is on; UPDATE then rescans code modules.
                Library::LibraryManager.Start(libPath, altPath, setupOption);
                if (updateOption)
                {
                    Library::LibraryManager.ScanCodeModules();
                }

                // OFFLINE gives a mock-up of the MODEL value; otherwise a GPIB switch configures
                // that address with the model; otherwise the default configuration runs. An absent
                // MODEL passes an empty string.
                if (offlineOption)
                {
                    Instr::Configuration.ConfigurationManager.MockUp(argList.GetArgValue(Option.Model));
                }
                else if (argList.Contains(Option.Gpib))
                {
                    Instr::Configuration.ConfigurationManager.ConfigureGpib(argList.GetArgValue(Option.Gpib), argList.GetArgValue(Option.Model));
                }
                else
                {
                    Instr::Configuration.ConfigurationManager.Configure();
                }

                addWorkspaceStateEventHandler();
                Session::ServiceEntry.InitLoggingServiceProvider(new Logging::LoggingServiceProvider());
                Session::ServiceEntry.InitWorkspaceServiceProvider(new Workspace::WorkspaceServiceProvider());
                Session::ServiceEntry.InitConfigurationServiceProvider(new Instr::Configuration.ConfigurationServiceProvider());
                Session::ServiceEntry.InitTestBenchServiceProvider(new Test::Bench.TestBenchProvider());
                Session::ServiceEntry.InitDialogboxServiceProvider(new DialogboxInterface.DialogboxServiceProvider());

                Session::SessionServer.ConfigureSession();
            }
            catch (Nls.NlsException e)
            {
                ServiceStartProcessException ee = new ServiceStartProcessException(e);
                logException(ee);
                // The logged exception carries the cause, while the one thrown to the caller is a
                // new instance with no inner exception.
                throw new ServiceStartProcessException();
            }
            catch (SystemException e)
            {
                ServiceStartProcessException ee = new ServiceStartProcessException(e);
                logException(ee);
                throw new ServiceStartProcessException();
            }

            // The log tag lists the switches as stored, including any Offline added in setup mode.
            logMessage(createMessage("ServiceStarted"), "Startup Parameters : " + argList.ToString());

            // Write process id
            (new ProcessIdWriter()).Write();
        }

        public static void StopService()
        {
            try
            {
                // Shutdown order: drop the service entry, close the current workspace, unhook the
                // handler, stop instrument configuration, leave setup mode, and last stop the
                // library.
                Session::ServiceEntry.ClearServiceEntry();
                terminateWorkspace();
                removeWorkspaceStateEventHandler();

                Instr::Configuration.ConfigurationManager.Terminate();

                if (setupOption)
                {
                    exitSetupMode();
                }

                Library::LibraryManager.Terminate();
            }
            catch (Nls.NlsException e)
            {
                ServiceStopProcessException ee = new ServiceStopProcessException(e);
                logException(ee);
                throw new ServiceStopProcessException();
            }
            catch (SystemException e)
            {
                ServiceStopProcessException ee = new ServiceStopProcessException(e);
                logException(ee);
                throw new ServiceStopProcessException();
            }

            logMessage(createMessage("ServiceStopped"));
        }

		private static void initArgumentList(string[] args)
		{
			argList = new ArgumentList(args);
		}

        private static void initRootPath(string path)
        {
            rootPath = initPath(path);

            if (rootPath == null)
            {
                // Without DIRPATH the root is the parent of the executable folder: an executable
                // in C:\app\bin gives root C:\app, lib C:\app\lib and log C:\app\log.
                rootPath = Path.GetDirectoryName(binPath);
            }
        }

        private static void initAlternatePath(string path)
        {
            altPath = initPath(path);
        }

        /// <summary>
        /// Blank or whitespace-only input becomes null, and GetArgValue returns an empty string for
        /// a missing switch, so an absent ALTPATH ends up null; any other value is made absolute
        /// and its directory is created if missing.
        /// </summary>
        private static string initPath(string path)
        {
            if (path != null)
            {
                path = path.Trim();

                if (path.Length > 0)
                {
                    path = Path.GetFullPath(path);
                    Directory.CreateDirectory(path);
                }
                else
                {
                    path = null;
                }
            }

            return path;
        }

        /// <summary>
        /// The option properties query argList on every read, so an argument added later, as
        /// enterSetupMode does, takes effect at once.
        /// </summary>
        private static bool setupOption
        {
            get
            {
                return argList.Contains("SETUP");
            }
        }

		private static bool updateOption
		{
			get
			{
				return argList.Contains("UPDATE");
			}
		}

        private static bool offlineOption
        {
            get
            {
                return argList.Contains("OFFLINE");
            }
        }

        private static string logPath
        {
            get
            {
                return Path.Combine(rootPath, "log");
            }
        }

        private static string libPath
        {
            get
            {
                return Path.Combine(rootPath, "lib");
            }
        }

		private static string binPath
		{
			get
			{
				// Appending a separator makes GetDirectoryName return the base directory itself,
				// without a trailing separator, instead of its parent.
				return Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory + System.IO.Path.DirectorySeparatorChar);
			}
		}

        private static Nls.NlsMessage createMessage(string subkey)
        {
            return new Nls.NlsMessage(createMessageKey(subkey));
        }

        private static string createMessageKey(string subkey)
        {
            string key = string.Empty;

            if (subkey != null)
            {
                // Joins namespace, subkey and the NlsMessage type name with '.', e.g.
                // "<namespace>.ServiceStarted.NlsMessage"; a null subkey gives an empty key.
                key = typeof(StaProcedure).Namespace + Type.Delimiter + subkey + Type.Delimiter + typeof(Nls.NlsMessage).Name;
            }

            return key;
        }

        private static void logMessage(Nls.NlsMessage message)
        {
            logMessage(message, null);
        }

        private static void logMessage(Nls.NlsMessage message, string tag)
        {
            if (message != null)
            {
                Logging::ServiceInterface.LogRecord record = new Logging::ServiceInterface.LogRecord(message, tag);
                // A new log writer is created and closed for each record.
                Logging::ServiceInterface.ILogWriter writer = (new Logging::LoggingServiceProvider()).CreateLogWriter();

                writer.Write(record);
                writer.Close();
            }
        }

        private static void logException(Nls.NlsException e)
        {
            if (e != null)
            {
                // Logs the exception's message with its full text, including any inner exception,
                // as the tag.
                Logging::ServiceInterface.LogRecord record = new Logging::ServiceInterface.LogRecord(e.NlsMessage, e.ToString());
                Logging::ServiceInterface.ILogWriter writer = (new Logging::LoggingServiceProvider()).CreateLogWriter();

                writer.Write(record);
                writer.Close();
            }
        }

        private static void enterSetupMode()
        {
            // "Offline" turns on offlineOption because lookups ignore case and leading switch
            // characters.
            argList.AddArgs(new string[] {"Offline"});
        }

        private static void exitSetupMode()
        {
        }

        #region Workspace event handling functions
        private static void clearWorkspace(Workspace::ServiceInterface.WorkspaceInfo info)
        {
            if (info != null)
            {
                Workspace::ServiceInterface.IWorkspaceManagement wsmgmt = (new Workspace::WorkspaceServiceProvider()).CreateWorkspaceManagement();

                // Called for each newly created workspace while in setup mode, removing it by its
                // module id.
                wsmgmt.RemoveWorkspace(info.ModuleId);
            }
        }

        private static void terminateWorkspace()
        {
            Workspace::ServiceInterface.IWorkspaceManagement wsmgmt = (new Workspace::WorkspaceServiceProvider()).CreateWorkspaceManagement();

            wsmgmt.CloseCurrentWorkspace();
        }

        private static void addWorkspaceStateEventHandler()
        {
            // Add and remove use separate delegate instances; removal still matches because
            // delegates to the same static method compare equal.
            Workspace::WorkspaceManager.WorkspaceStateEvent += new Workspace::WorkspaceStateEventHandler(OnWorkspaceStateChange);
        }

        private static void removeWorkspaceStateEventHandler()
        {
            Workspace::WorkspaceManager.WorkspaceStateEvent -= new Workspace::WorkspaceStateEventHandler(OnWorkspaceStateChange);
        }

        private static void OnWorkspaceStateChange(object sender, Workspace::WorkspaceStateEventArgs e)
        {
            if (e != null)
            {
                switch (e.WorkspaceState)
                {
                    case Workspace::WorkspaceState.Removed:
                        // Terminate all test benches
                        Test::Bench.TestBenchManager.Terminate();
                        break;

                    case Workspace::WorkspaceState.Created:
                        // A created workspace is removed only in setup mode; states other than
                        // Removed and Created are ignored.
                        if (setupOption)
                        {
                            clearWorkspace(e.WorkspaceInfo);
                        }
                        break;

                    default:
                        break;
                }
            }
        }
        #endregion
    }
}
