using System.Collections.Generic;

namespace A
{
    /// <summary>
    /// String table looked up by id.
    /// </summary>
    public static class c77fc2b23e7c2c0d4830319f4ea4069ff
    {
        static readonly Dictionary<int, string> strings = new Dictionary<int, string>
        {
            { 1460, "/" },
            { 597328, "REST: " },
            { 597378, "4.3" },
        };

        public static string c3e7cfa6049f1b1d3239ae603bc5f055c(int id)
        {
            string value;
            return strings.TryGetValue(id, out value) ? value : string.Empty;
        }
    }
}
