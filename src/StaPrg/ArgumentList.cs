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
            StringCollection l = argList;

            if (args != null && args.Length > 0)
            {
                foreach (string arg in args)
                {
                    if (arg != null && arg.Length > 0 && !(l.Contains(arg)))
                    {
                        l.Add(arg);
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
            StringCollection l = argList;
            int index = indexOf(argKey, caseSensitive);
            string value = string.Empty;

            if (index != -1)
            {
                string line = l[index];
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
            StringCollection l = argList;
            int index = -1;

            if (argKey != null && argKey.Length > 0)
            {
                argKey = caseSensitive ? argKey : argKey.ToUpper();
                for (int n = 0; n < l.Count; n++)
                {
                    string line = l[n];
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

            StringCollection l = argList;
            StringBuilder s = new StringBuilder();

            if (l.Count > 0)
            {
                s.Append(l[0]);
                for (int n = 1; n < l.Count; n++)
                {
                    s.Append(delimiter);
                    s.Append(l[n]);
                }
            }
            else
            {
                s.Append("(none)");
            }

            return s.ToString();
        }
    }
}
