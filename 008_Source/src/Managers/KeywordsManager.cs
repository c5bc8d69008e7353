using System.Collections.Generic;
using System.Text;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The keywords (tags) of entries: separated by spaces, a keyword with spaces in double quotes.
    /// </summary>
    public static class KeywordsManager
    {
        public static IEnumerable<Keyword> GetKeywords(string keywords, Connection[] connections)
        {
            var result = new List<Keyword>();

            if (string.IsNullOrEmpty(keywords))
            {
                return result;
            }

            var current = new StringBuilder();
            bool quoted = false;

            foreach (char c in keywords + " ")
            {
                if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (current.Length > 0 && !result.Exists(k => k.Value == current.ToString()))
                    {
                        result.Add(new Keyword(current.ToString()));
                    }

                    current.Clear();
                }
                else
                {
                    current.Append(c);
                }
            }

            return result;
        }
    }
}
