using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Compares names so that the digit runs sort by value ("Server 2" before "Server 10").
    /// </summary>
    public static class AlphaNumericComparator
    {
        public static int Compare(string x, string y)
        {
            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int si = i, sj = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    var a = x.Substring(si, i - si).TrimStart('0');
                    var b = y.Substring(sj, j - sj).TrimStart('0');
                    if (a.Length != b.Length)
                    {
                        return a.Length.CompareTo(b.Length);
                    }

                    var digits = string.CompareOrdinal(a, b);
                    if (digits != 0)
                    {
                        return digits;
                    }
                }
                else
                {
                    var c = string.Compare(x[i].ToString(), y[j].ToString(), StringComparison.CurrentCultureIgnoreCase);
                    if (c != 0)
                    {
                        return c;
                    }

                    i++;
                    j++;
                }
            }

            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
