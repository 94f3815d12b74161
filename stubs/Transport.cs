// Stand-in for Agilent.B1500.Transport: a package file, open for reading until disposed.
using System;
using System.IO;

namespace Agilent.B1500.Transport.ServiceInterface
{
    public class PackageTransporter : IDisposable
    {
        internal readonly string Path;
        private FileStream stream;

        public PackageTransporter(string path)
        {
            Path = path;
            stream = File.OpenRead(path);
        }

        internal byte[] ReadAll()
        {
            MemoryStream content = new MemoryStream();

            stream.CopyTo(content);
            return content.ToArray();
        }

        public void Dispose()
        {
            stream.Dispose();
        }
    }
}
