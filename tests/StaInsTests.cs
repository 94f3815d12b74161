/*
 * Checks StaIns.exe's /HEALTH and /COMPATIBLE checks on a library made by AppSetup.exe, and checks
 * how it handles its arguments. Each check passes on a fresh library and ends non-zero with a
 * message naming the fault once the library is broken. /HELP, or a missing argument, prints the
 * usage text and ends with 0.
 */
using System.IO;
using Xunit;

namespace Agilent.B1500.StaService.Tests
{
    public class StaInsTests
    {
        /// <summary>Makes a library with one definition in it, as AppSetup.exe does.</summary>
        static string ImportedLibrary(string temp)
        {
            string db = Path.Combine(temp, "db");
            File.WriteAllText(Path.Combine(temp, "one.xtd"), "first");

            string output;
            Assert.Equal(0, Programs.Run("AppSetup.exe", temp, out output, "/DIRPATH:" + db, "/F:" + Path.Combine(temp, "one.xtd")));
            return db;
        }

        [Fact]
        public void HealthFailsNamingAMissingDefinition()
        {
            string temp = Programs.NewDirectory();
            string db = ImportedLibrary(temp);

            string output;
            Assert.Equal(0, Programs.Run("StaIns.exe", temp, out output, "/DIRPATH:" + db, "/HEALTH"));
            Assert.Equal("", output);

            // Removing the definition's file while definitions.lst still names it makes the health
            // check report that file by name.
            File.Delete(Path.Combine(db, "lib", "one.xtd"));
            Assert.NotEqual(0, Programs.Run("StaIns.exe", temp, out output, "/DIRPATH:" + db, "/HEALTH"));
            Assert.Contains("NlsException: Missing or unreadable definitions: one.xtd", output);
        }

        [Fact]
        public void CompatibleFailsNamingAModuleNotInstalled()
        {
            string temp = Programs.NewDirectory();
            string db = ImportedLibrary(temp);

            string output;
            Assert.Equal(0, Programs.Run("StaIns.exe", temp, out output, "/DIRPATH:" + db, "/COMPATIBLE"));

            // Adds a catalogue entry for a module that bin/ does not provide, so /COMPATIBLE is
            // expected to name it as not installed.
            File.AppendAllText(Path.Combine(db, "lib", "fml.lst"), "Agilent.B1500.Measurement\t4.11.0.0\n");
            Assert.NotEqual(0, Programs.Run("StaIns.exe", temp, out output, "/DIRPATH:" + db, "/COMPATIBLE"));
            Assert.Contains("Modules not installed: Agilent.B1500.Measurement\t4.11.0.0", output);
        }

        [Fact]
        public void PrintsUsageOrRefusesALibraryWithoutLib()
        {
            string temp = Programs.NewDirectory();
            const string usage = "Usage: StaIns.exe /DIRPATH:<path> (/HEALTH | /COMPATIBLE) [/HELP]";

            string output;
            Assert.Equal(0, Programs.Run("StaIns.exe", temp, out output, "/DIRPATH:" + temp, "/HEALTH", "/HELP"));
            Assert.StartsWith(usage, output);
            Assert.Equal(0, Programs.Run("StaIns.exe", temp, out output, "/HEALTH"));
            Assert.StartsWith(usage, output);

            // With a lib folder present, the folder would pass as a library, so only the missing
            // action is left to cause the usage text.
            Directory.CreateDirectory(Path.Combine(temp, "lib"));
            Assert.Equal(0, Programs.Run("StaIns.exe", temp, out output, "/DIRPATH:" + temp));
            Assert.StartsWith(usage, output);

            // temp/lib has no lib folder of its own, and the test expects that to end in a
            // DirectoryNotFoundException.
            Assert.NotEqual(0, Programs.Run("StaIns.exe", temp, out output, "/DIRPATH:" + Path.Combine(temp, "lib"), "/HEALTH"));
            Assert.Contains("DirectoryNotFoundException", output);
        }
    }
}
