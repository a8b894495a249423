/*
 * Parses newline rows of key, tab, value into a lookup. Rows without exactly one tab are skipped,
 * and get returns null for an absent key.
 */
using System;
using System.Collections.Specialized;

namespace zmpclientlib
{
    public class StatusInfo
    {
        private StringDictionary sdict;

        public StatusInfo()
        {
            sdict = new StringDictionary();
        }

        public StatusInfo(string str)
            : this()
        {
            string[] rows = str.Split('\n');
            foreach (string row in rows)
            {
                string[] cols = row.Split('\t');
                if (cols.Length == 2)
                {
                    // StringDictionary ignores key case and throws on a duplicate key.
                    sdict.Add(cols[0], cols[1]);
                }
            }
        }

        public string get(string key)
        {
            return sdict[key];
        }
    }
}
