/*
 * Holds command-line switches and answers lookups by key. Each stored string is read as an
 * optional run of '/' or '-', a key, and an optional ':' followed by a value. Lookups ignore case
 * unless asked otherwise, and the first matching switch wins.
 */
using System;
using System.Collections.Specialized;
using System.Text;

namespace Agilent.B1500.StaService
{
    public class ArgumentList
    {
        // Member variables
        private StringCollection argList;

        // Public member methods
        public ArgumentList() : this(null)
        {
        }

        public ArgumentList(string[] args)
        {
            argList = new StringCollection();
            AddArgs(args);
        }

        public void AddArgs(string[] args)
        {
            if (args != null && args.Length > 0)
            {
                foreach (string arg in args)
                {
                    // Null, empty and exactly repeated strings are skipped; "/A:1" and "/A:2" are
                    // both kept, but only the first is ever found.
                    if (arg != null && arg.Length > 0 && !(argList.Contains(arg)))
                    {
                        argList.Add(arg);
                    }
                }
            }
        }

        public bool Contains(string argKey)
        {
            return Contains(argKey, false);
        }

        public bool Contains(string argKey, bool caseSensitive)
        {
            return indexOf(argKey, caseSensitive) != -1;
        }

        public string GetArgValue(string argKey)
        {
            return GetArgValue(argKey, false);
        }

        public string GetArgValue(string argKey, bool caseSensitive)
        {
            int index = indexOf(argKey, caseSensitive);
            string value = string.Empty;

            if (index != -1)
            {
                string line = argList[index];
                // The value is everything after the first colon, so "/L:C:\x\list.txt" yields
                // "C:\x\list.txt"; a missing switch or one without a colon yields an empty string,
                // never null.
                int sep = line.IndexOf(':');
                if (sep != -1)
                {
                    value = line.Substring(sep + 1);
                }
            }

            return value;
        }

        // Private member methods
        private int indexOf(string argKey, bool caseSensitive)
        {
            int index = -1;

            if (argKey != null && argKey.Length > 0)
            {
                argKey = caseSensitive ? argKey : argKey.ToUpper();
                for (int n = 0; n < argList.Count; n++)
                {
                    string line = argList[n];
                    // Strips all leading '/' and '-' characters, then takes the text before the
                    // first colon as the key; "--dirpath:D:\db" gives "dirpath", upper-cased to
                    // "DIRPATH" for a case-insensitive match.
                    line = line.TrimStart("/-".ToCharArray());
                    string key = line.Split(':')[0];
                    key = caseSensitive ? key : key.ToUpper();
                    if (key == argKey)
                    {
                        index = n;
                        break;
                    }
                }
            }

            return index;
        }

        public override string ToString()
        {
            const string delimiter = ", ";

            StringBuilder s = new StringBuilder();

            if (argList.Count > 0)
            {
                s.Append(argList[0]);
                for (int n = 1; n < argList.Count; n++)
                {
                    s.Append(delimiter);
                    s.Append(argList[n]);
                }
            }
            else
            {
                // An empty list prints as "(none)", as seen in the startup log tag.
                s.Append("(none)");
            }

            return s.ToString();
        }
    }
}
