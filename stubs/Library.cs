// Stand-in for Agilent.B1500.Library: the library folder holds each imported definition as a file,
// the list of them (definitions.lst: file name, then its arguments, tab-separated) and the list of
// installed function modules (fml.lst).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Agilent.B1500.Nls;

namespace Agilent.B1500.Library
{
    public interface ITransaction
    {
        void Commit();
    }

    public class LibraryManager
    {
        internal const string DefinitionList = "definitions.lst";
        private static string libPath;
        private static Transaction transaction;

        public static void Start(string libPath, string altPath, bool setup)
        {
            Directory.CreateDirectory(libPath);
            LibraryManager.libPath = libPath;
            if (!File.Exists(FunctionModuleCatalog.PathOf(libPath)))
            {
                ScanCodeModules();
            }
        }

        public static void ScanCodeModules()
        {
            FunctionModuleList installed = new FunctionModuleList();
            installed.Update(AppDomain.CurrentDomain.BaseDirectory);

            string path = FunctionModuleCatalog.PathOf(libPath);
            string[] lines = installed.Entries.ToArray();
            if (!File.Exists(path) || string.Join("\n", File.ReadAllLines(path)) != string.Join("\n", lines))
            {
                File.WriteAllLines(path, lines);
            }
        }

        public static ITransaction BeginTransaction()
        {
            transaction = new Transaction(libPath);
            return transaction;
        }

        internal static void Import(string name, byte[] content, string[] args)
        {
            transaction.Definitions.Add(new KeyValuePair<string, byte[]>(args.Length > 0 ? name + "\t" + string.Join("\t", args) : name, content));
        }

        public static void Terminate()
        {
            libPath = null;
            transaction = null;
        }

        public static void PerformShakedown(string libPath)
        {
            string list = Path.Combine(libPath, DefinitionList);
            List<string> broken = new List<string>();

            if (File.Exists(list))
            {
                foreach (string line in File.ReadAllLines(list))
                {
                    string name = NameOf(line);
                    try
                    {
                        File.OpenRead(Path.Combine(libPath, name)).Close();
                    }
                    catch (SystemException)
                    {
                        broken.Add(name);
                    }
                }
            }

            if (broken.Count > 0)
            {
                throw new NlsException("Missing or unreadable definitions: " + string.Join(", ", broken.ToArray()));
            }
        }

        /// <summary>A definition's file name: the first field of its line in definitions.lst.</summary>
        private static string NameOf(string line)
        {
            return line.Split('\t')[0];
        }

        private class Transaction : ITransaction
        {
            private string libPath;
            // Each imported definition: its line in definitions.lst and its content.
            internal List<KeyValuePair<string, byte[]>> Definitions = new List<KeyValuePair<string, byte[]>>();

            public Transaction(string libPath)
            {
                this.libPath = libPath;
            }

            public void Commit()
            {
                string list = Path.Combine(libPath, DefinitionList);
                List<string> lines = new List<string>();

                if (File.Exists(list))
                {
                    lines.AddRange(File.ReadAllLines(list));
                }
                foreach (KeyValuePair<string, byte[]> definition in Definitions)
                {
                    File.WriteAllBytes(Path.Combine(libPath, NameOf(definition.Key)), definition.Value);
                    lines.RemoveAll(line => NameOf(line) == NameOf(definition.Key));
                    lines.Add(definition.Key);
                }
                File.WriteAllLines(list, lines.ToArray());
                Definitions.Clear();
            }
        }
    }

    public class FunctionModuleList
    {
        internal List<string> Entries = new List<string>();

        public void Update(string directory)
        {
            string[] files = Directory.GetFiles(directory, "*.dll");

            Array.Sort(files);
            foreach (string file in files)
            {
                try
                {
                    AssemblyName name = AssemblyName.GetAssemblyName(file);
                    Entries.Add(name.Name + "\t" + name.Version);
                }
                catch (BadImageFormatException)
                {
                }
            }
        }

        public void VerifyInclusionOf(FunctionModuleList other)
        {
            List<string> missing = other.Entries.FindAll(entry => !Entries.Contains(entry));

            if (missing.Count > 0)
            {
                throw new NlsException("Modules not installed: " + string.Join(", ", missing.ToArray()));
            }
        }
    }

    public class FunctionModuleCatalog
    {
        private string libPath;

        public FunctionModuleCatalog(string libPath)
        {
            this.libPath = libPath;
        }

        internal static string PathOf(string libPath)
        {
            return Path.Combine(libPath, "fml.lst");
        }

        public FunctionModuleList GetModuleList()
        {
            FunctionModuleList list = new FunctionModuleList();
            string path = PathOf(libPath);

            if (File.Exists(path))
            {
                list.Entries.AddRange(File.ReadAllLines(path));
            }
            return list;
        }
    }
}
