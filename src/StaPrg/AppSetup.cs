/*
 * Imports test definition packages into the library as a one-off setup run. Main takes its files
 * from one of three sources: a single package (/F), a tab-separated list file (/L), or every
 * index.txt under a directory tree (/D). Each entry is a package path plus extra arguments. When
 * the list is non-empty, Main starts the service in-process in setup mode, logs on a session,
 * creates a workspace, gets the application-test fixture and passes every package to it inside one
 * library transaction. Teardown runs in reverse order (commit, log off, stop the service), each
 * step in a finally so later steps still run after a failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Principal;

using Agilent.B1500.Library;
using Agilent.B1500.Nls;
using Agilent.B1500.Security;
using Agilent.B1500.Session;
using Agilent.B1500.Test.Bench.ServiceInterface;
using Agilent.B1500.Transport.ServiceInterface;
using Agilent.B1500.Workspace.ServiceInterface;

namespace Agilent.B1500.StaService
{
    public class AppSetup
    {
        // Member variables
        private const string indexFilePattern = "index.txt";
        /// <summary>
        /// Session, service entry and logon cookie are set together by connect and cleared together
        /// by disconnect; svcentry is usable only while session is non-null.
        /// </summary>
        SessionServer session;
        IServiceEntry svcentry;
        int cookie;
        /// <summary>
        /// Fixture used for every import; it is null until createApplicationTestOperation runs, so
        /// that call must come before importApplicationTestDefinition.
        /// </summary>
        IApplicationTestSetupFixture appope;

        // Private member functions
        private AppSetup()
        {
            session = null;
            svcentry = null;
            cookie = 0;
            appope = null;
        }

        private void connect()
        {
            // Connect to Service Entry
            SessionServer newSession = new SessionServer();
            // Logs on as the current Windows user; the fields are assigned only after both calls
            // succeed, so a failed logon leaves the object disconnected.
            int newCookie = newSession.Logon(new StaIdentity(WindowsIdentity.GetCurrent()));
            IServiceEntry newSvcentry = newSession.GetServiceEntry(newCookie);

            session = newSession;
            svcentry = newSvcentry;
            cookie = newCookie;
        }

        private void disconnect()
        {
            // The guard makes disconnect a no-op when there is no session, so calling it twice or
            // before connect does nothing.
            if (session != null)
            {
                session.Logoff(cookie);

                session = null;
                svcentry = null;
                cookie = 0;
            }
        }

        private void createWorkspace()
        {
            // Get WorkspaceService
            IWorkspaceManagement wsmgmt = svcentry.WorkspaceServiceProvider.CreateWorkspaceManagement();

            // Create new Workspace
            wsmgmt.CreateWorkspace();
        }

        private void createApplicationTestOperation()
        {
            // Get TestBench service
            ITestBench testbench = svcentry.TestBenchServiceProvider.CreateTestBench();

            // Get Application Test Operation
            appope = testbench.Fixtures.ApplicationTest;
        }

        /// <summary>
        /// The entry key is the package file path and the value holds the extra arguments from the
        /// list line; the transporter is disposed even if the update throws.
        /// </summary>
        private void importApplicationTestDefinition(KeyValuePair<string, string[]> entry)
        {
            using (PackageTransporter pt = new PackageTransporter(entry.Key))
            {
                appope.UpdateDefinitions(pt, entry.Value); // Logged and committed in library
            }
        }

        private void startService(string[] args)
        {
            // Prepends "Setup" so StaProcedure finds the SETUP switch, which turns on setup mode
            // and through it the offline mock-up; e.g. {"/D:C:\defs"} becomes {"Setup",
            // "/D:C:\defs"}, and the original switches such as /DIRPATH still reach the service.
            string[] extargs = new string[args.Length + 1];
            extargs[0] = "Setup";
            args.CopyTo(extargs, 1);

            StaProcedure.StartService(extargs);
        }

        private void stopService()
        {
            StaProcedure.StopService();
        }

        private List<KeyValuePair<string, string[]>> createFileListOfSingleFile(string path)
        {
            FileInfo inputFile = new FileInfo(path);
            // A missing file yields an empty list, which makes Main skip starting the service.
            if (!inputFile.Exists)
            {
                return new List<KeyValuePair<string, string[]>>();
            }

            // The path goes through CreateEntry, so text after a tab becomes arguments just as in
            // a list file.
            return new List<KeyValuePair<string, string[]>>(new KeyValuePair<string, string[]>[] { CreateEntry(inputFile.FullName) });
        }

        private List<KeyValuePair<string, string[]>> createFileListFromList(string path)
        {
            List<KeyValuePair<string, string[]>> fileList = new List<KeyValuePair<string, string[]>>();
            FileInfo inputFile = new FileInfo(path);
            if (inputFile.Exists)
            {
                // Relative paths in the list are resolved against the list file's own folder, not
                // the current directory; Path.Combine leaves an absolute entry unchanged.
                string dir = inputFile.DirectoryName;

                using (StreamReader sr = new StreamReader(inputFile.FullName))
                {
                    // Each line is path, then tab-separated arguments; lines whose file does not
                    // exist, including blank lines (which combine to the folder itself), are
                    // dropped silently.
                    for (string line = sr.ReadLine(); line != null; line = sr.ReadLine())
                    {
                        KeyValuePair<string, string[]> entry = CreateEntry(line);
                        FileInfo file = new FileInfo(Path.Combine(dir, entry.Key));

                        if (file.Exists)
                        {
                            fileList.Add(new KeyValuePair<string, string[]>(file.FullName, entry.Value));
                        }
                    }
                }
            }

            return fileList;
        }

        private List<KeyValuePair<string, string[]>> createFileListFromDirectory(string directory)
        {
            List<KeyValuePair<string, string[]>> fileList = new List<KeyValuePair<string, string[]>>();
            if (!Directory.Exists(directory))
            {
                return fileList; // Zero Length List
            }

            // Every file named index.txt at any depth is read as a list file and the results are
            // appended in the order Directory.GetFiles returns them.
            foreach (string filePath in Directory.GetFiles(directory, indexFilePattern, SearchOption.AllDirectories))
            {
                fileList.AddRange(createFileListFromList(filePath));
            }

            return fileList;
        }

        // Static member functions
        private static KeyValuePair<string, string[]> CreateEntry(string entry)
        {
            // First field is the path, the rest are arguments: "pkg.zip\tA\tB" gives ("pkg.zip",
            // {"A","B"}), and a line with no tab gives an empty argument array.
            string[] data = entry.Split('\t');
            string[] args = new string[data.Length > 1 ? data.Length - 1 : 0];
            if (args.Length > 0)
            {
                Array.Copy(data, 1, args, 0, args.Length);
            }

            return new KeyValuePair<string, string[]>(data[0], args);
        }

        private static KeyValuePair<string, string[]> CreateEmptyEntry()
        {
            return new KeyValuePair<string, string[]>(string.Empty, new string[] { });
        }

        private static void Main(string[] args)
        {
            try
            {
                // Create setup
                AppSetup setup = new AppSetup();

                // Analyze Arguments
                ArgumentList argList = new ArgumentList(args);

                // Create File list
                List<KeyValuePair<string, string[]>> fileList = new List<KeyValuePair<string, string[]>>();

                // Only one source is used: /F wins over /L and /L over /D; with none of them the
                // list stays empty and nothing is started.
                if (argList.Contains("F"))
                {
                    fileList = setup.createFileListOfSingleFile(argList.GetArgValue("F"));
                }
                else if (argList.Contains("L"))
                {
                    fileList = setup.createFileListFromList(argList.GetArgValue("L"));
                }
                else if (argList.Contains("D"))
                {
                    fileList = setup.createFileListFromDirectory(argList.GetArgValue("D"));
                }

                if (fileList.Count > 0)
                {
                    // The original args are passed on, so service switches such as the database
                    // path can be given on the same command line.
                    setup.startService(args);
                    try
                    {
                        setup.connect();
                    }
                    catch
                    {
                        // If logon fails the service is stopped here, because the finally blocks
                        // below only cover the steps after a successful connect.
                        setup.stopService();
                        throw;
                    }
                    try
                    {
                        setup.createWorkspace();
                        setup.createApplicationTestOperation();
                        // Setup DB
                        ITransaction transaction = LibraryManager.BeginTransaction();
                        try
                        {
                            foreach (KeyValuePair<string, string[]> entry in fileList)
                            {
                                Console.Write("Importing '{0}'...", entry.Key);
                                try
                                {
                                    setup.importApplicationTestDefinition(entry);
                                    Console.WriteLine(" done.");
                                }
                                catch
                                {
                                    Console.WriteLine(" failed.");
                                    throw;
                                }
                            }
                        }
                        finally
                        {
                            // Commit runs in finally, so packages imported before a failing one
                            // are committed before the exception reaches the handlers below.
                            transaction.Commit();
                        }
                    }
                    finally
                    {
                        // The nested finally makes stopService run even if logoff throws.
                        try
                        {
                            setup.disconnect();
                        }
                        finally
                        {
                            setup.stopService();
                        }
                    }
                }
            }
            catch (Agilent.B1500.Nls.NlsException e)
            {
                Console.WriteLine();
                Console.WriteLine(e);
                // Library and application exceptions are printed and rethrown as converted
                // application exceptions; any other exception is printed and rethrown unchanged.
                throw ExceptionMarshalling.CreateApplicationException(e);
            }
            catch (ApplicationException e)
            {
                Console.WriteLine();
                Console.WriteLine(e);
                throw ExceptionMarshalling.CreateApplicationException(e);
            }
            catch (Exception e)
            {
                Console.WriteLine();
                Console.WriteLine(e);
                throw;
            }
        }
    }
}
