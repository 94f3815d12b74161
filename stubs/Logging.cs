// Stand-in for Agilent.B1500.Logging: records appended to one text file in the log folder.
using System;
using System.IO;
using Agilent.B1500.Nls;

namespace Agilent.B1500.Logging
{
    public class LogManager
    {
        internal static string root;

        public static void SetRepositoryRoot(string path)
        {
            Directory.CreateDirectory(path);
            root = path;
        }
    }

    public class LoggingServiceProvider
    {
        public ServiceInterface.ILogWriter CreateLogWriter()
        {
            return new LogWriter(Path.Combine(LogManager.root, "StaService.log"));
        }

        private class LogWriter : ServiceInterface.ILogWriter
        {
            private StreamWriter writer;

            public LogWriter(string path)
            {
                writer = new StreamWriter(path, true);
            }

            public void Write(ServiceInterface.LogRecord record)
            {
                writer.WriteLine(record);
            }

            public void Close()
            {
                writer.Close();
            }
        }
    }
}

namespace Agilent.B1500.Logging.ServiceInterface
{
    public interface ILogWriter
    {
        void Write(LogRecord record);
        void Close();
    }

    [Serializable()]
    public class LogRecord
    {
        private DateTime time;
        private NlsMessage message;
        private string tag;

        public LogRecord(NlsMessage message, string tag)
        {
            this.time = DateTime.Now;
            this.message = message;
            this.tag = tag;
        }

        public override string ToString()
        {
            return time.ToString("s") + "\t" + message + "\t" + tag;
        }
    }
}
