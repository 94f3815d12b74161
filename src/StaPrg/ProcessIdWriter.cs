/*
 * Writes the current process id as one line to a PID file in a Proc folder under the common
 * configuration directory, creating the folder and overwriting any earlier file.
 */
using System.IO;
using System.Diagnostics;

namespace Agilent.B1500.StaService
{
    public class ProcessIdWriter
    {
        static readonly string fileName = "PID";

        public void Write()
        {
            string path = Path.Combine(InterOpModels.ServiceConfigurationDirectory.GetCommonConfigDirectory(), "Proc");

            // Any failure while creating the folder or writing the file is swallowed, so callers
            // never see an error.
            try
            {
                Directory.CreateDirectory(path);
                using (StreamWriter stream = new StreamWriter(Path.Combine(path, fileName), false))
                {
                    using (Process proc = Process.GetCurrentProcess())
                    {
                        stream.WriteLine("{0}", proc.Id);
                    }
                }
            }
            catch { }
        }
    }
}
