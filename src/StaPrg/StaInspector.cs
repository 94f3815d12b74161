/*
 * Command-line tool that checks a database directory. /DIRPATH names the directory, whose lib
 * subfolder must exist, and /HEALTH or /COMPATIBLE chooses the check. /HEALTH runs the library
 * shakedown on lib. /COMPATIBLE checks that the modules installed beside the running executable
 * include every module listed in the database catalog. /HELP prints usage and overrides everything
 * else.
 */
using System;
using System.IO;

using Agilent.B1500.Library;
using Agilent.B1500.Nls;
using Agilent.B1500.Session;

namespace Agilent.B1500.StaService
{
	public class StaInspector
	{
        const string DirPathSwitch = "DIRPATH";
        const string HealthCheckSwitch = "HEALTH";
        const string CompatibilityCheckSwitch = "COMPATIBLE";
        const string HelpSwitch = "HELP";

        string rootPath;
        string libPath;

        private static void Main(string[] args)
        {
            ArgumentList argList = new ArgumentList(args);

            // Help is tested first, so it wins over all other switches; a missing or empty
            // /DIRPATH also prints usage and exits without an error.
            if (argList.Contains(HelpSwitch))
            {
                PrintUsage();
                return;
            }

            String dirPath = argList.GetArgValue(DirPathSwitch);

            if (dirPath.Length == 0)
            {
                PrintUsage();
                return;
            }

            try
            {
                StaInspector inspector = new StaInspector(dirPath);

                // If both checks are requested only the health check runs; if neither is, usage is
                // printed.
                if (argList.Contains(HealthCheckSwitch))
                {
                    inspector.InspectLibraryCorruption();
                }
                else if (argList.Contains(CompatibilityCheckSwitch))
                {
                    inspector.InspectModuleCatalogCompatibility();
                }
                else
                {
                    PrintUsage();
                }
            }
            catch (NlsException e)
            {
                PrintException(e);
                // Library and application exceptions are printed and rethrown converted; others
                // are printed and rethrown as they are, so the process still ends with an error.
                throw ExceptionMarshalling.CreateApplicationException(e);
            }
            catch (ApplicationException e)
            {
                PrintException(e);
                throw ExceptionMarshalling.CreateApplicationException(e);
            }
            catch (Exception e)
            {
                PrintException(e);
                throw;
            }
        }

        public StaInspector(string path)
        {
            // Rejects null or empty paths, resolves a relative one against the current directory,
            // and requires both the root and its lib folder to exist, so the checks can rely on
            // them.
            VerifyStringNotNull(path);

            rootPath = Path.GetFullPath(path);
            VerifyDirectoryExists(rootPath);

            libPath = Path.Combine(rootPath, "lib");
            VerifyDirectoryExists(libPath);
        }

        public void InspectLibraryCorruption()
        {
            LibraryManager.PerformShakedown(libPath);
        }

        public void InspectModuleCatalogCompatibility()
        {
            FunctionModuleList runtimeModuleList = new FunctionModuleList();
            // The installed list comes from the executable's base directory and the data list from
            // the catalog under lib; VerifyInclusionOf compares them in that direction.
            runtimeModuleList.Update(GetBinaryDirectory());

            FunctionModuleList dataModuleList = (new FunctionModuleCatalog(libPath)).GetModuleList();

            runtimeModuleList.VerifyInclusionOf(dataModuleList);
        }

        private static void PrintUsage()
        {
            Console.WriteLine("Usage: StaIns.exe /DIRPATH:<path> (/HEALTH | /COMPATIBLE) [/HELP]");
            Console.WriteLine("\t/DIRPATH:<path>\t The path to a target EasyEXPERT database directory.");
            Console.WriteLine("\t/HEALTH\tInspect whether the specified database is healthy.");
            Console.WriteLine("\t/COMPATIBLE\tInspect whether the specified database is compatible with the installed EasyEXPERT software.");
            Console.WriteLine("\t/HELP\tPrint this help. Other swithes are ignored.");
        }

        private static void PrintException(Exception e)
        {
            Console.WriteLine();
            Console.WriteLine(e);
        }

        private static void VerifyStringNotNull(string s)
        {
            if (s == null)
            {
                throw new ArgumentNullException();
            }

            if (s.Length == 0)
            {
                throw new ArgumentException();
            }
        }

        private static void VerifyDirectoryExists(String path)
        {
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException(path);
            }
        }

        private static String GetBinaryDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
	}
}
