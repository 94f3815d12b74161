/*
 * Runs StaUpdate.exe twice on a library whose module catalogue lists a module that bin/ does not
 * have. The first run rewrites fml.lst and reports it; the second finds nothing to do and prints
 * nothing.
 */
using System;
using System.IO;
using Xunit;

namespace Agilent.B1500.StaService.Tests
{
    public class StaUpdateTests
    {
        [Fact]
        public void UpdatesALibraryMadeWithOtherModulesOnce()
        {
            string db = Programs.NewDirectory();
            string fml = Path.Combine(db, "lib", "fml.lst");
            Directory.CreateDirectory(Path.Combine(db, "lib"));
            File.WriteAllText(fml, "Old.Module\t1.0.0.0\n");
            File.SetLastWriteTime(fml, DateTime.Now.AddHours(-1));

            string output;
            Assert.Equal(0, Programs.Run("StaUpdate.exe", db, out output, "/DIRPATH:" + db));
            Assert.Equal("Updated.\n", output);
            Assert.StartsWith("Agilent.B1500\t", File.ReadAllText(fml));
            Assert.Contains("ProductVersion:   4.11.2010.1209", File.ReadAllText(Path.Combine(db, "lib", ".A.4.11")));

            // The catalogue now matches the installed modules, so this second run is expected to
            // print nothing.
            Assert.Equal(0, Programs.Run("StaUpdate.exe", db, out output, "/DIRPATH:" + db));
            Assert.Equal("", output);
        }
    }
}
