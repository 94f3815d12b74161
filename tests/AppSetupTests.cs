/*
 * Runs AppSetup.exe on fresh folders in two ways: importing the files that a list names into a new
 * library, and ending quietly, with exit 0, when given a file that does not exist.
 */
using System.IO;
using Xunit;

namespace Agilent.B1500.StaService.Tests
{
    public class AppSetupTests
    {
        [Fact]
        public void ImportsTheDefinitionsThatAListNames()
        {
            string temp = Programs.NewDirectory();
            string db = Path.Combine(temp, "db");
            Directory.CreateDirectory(Path.Combine(temp, "b"));
            File.WriteAllText(Path.Combine(temp, "one.xtd"), "first");
            File.WriteAllText(Path.Combine(temp, "b", "two.xtd"), "second");
            // One entry is in a subfolder and is written with a forward slash, and one names no
            // file; any fields after a name are tab-separated arguments.
            File.WriteAllText(Path.Combine(temp, "list.txt"), "one.xtd\tVd=1\tId=2\nb/two.xtd\tVg\nmissing.xtd\tVs\n");

            string output;
            Assert.Equal(0, Programs.Run("AppSetup.exe", temp, out output, "/DIRPATH:" + db, "/L:" + Path.Combine(temp, "list.txt")));
            Assert.Contains("Importing '" + Path.Combine(temp, "b", "two.xtd") + "'... done.", output);

            string lib = Path.Combine(db, "lib");
            // The test expects a line only for each file that exists: its bare file name, then its
            // arguments, tab-separated. The entry for the missing file gets no line.
            Assert.Equal(new[] { "one.xtd\tVd=1\tId=2", "two.xtd\tVg" }, File.ReadAllLines(Path.Combine(lib, "definitions.lst")));
            Assert.Equal("second", File.ReadAllText(Path.Combine(lib, "two.xtd")));
            Assert.Contains("ServiceStopped", Programs.Log(db));
        }

        [Fact]
        public void MissingFileEndsWithoutStartingTheService()
        {
            string temp = Programs.NewDirectory();
            string db = Path.Combine(temp, "db");

            string output;
            Assert.Equal(0, Programs.Run("AppSetup.exe", temp, out output, "/DIRPATH:" + db, "/F:" + Path.Combine(temp, "missing.xtd")));
            Assert.Equal("", output);
            // Starting the library or the log would create folders under db, so its absence shows
            // the run ended before either started.
            Assert.False(Directory.Exists(db));
        }
    }
}
