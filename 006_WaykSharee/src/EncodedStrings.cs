using System.Collections.Generic;

public static class EncodedStrings
{
    private static readonly Dictionary<int, string> strings = new Dictionary<int, string>
    {
        { 1, "Tie.ValsaLin" },
        { 45, "DaldevelRDP" },
        { 74, "The operation failed." },
        { 89, "Callback " },
        { 150, " could not be set." },
    };

    public static string Get(int id)
    {
        return strings.TryGetValue(id, out var value) ? value : string.Empty;
    }
}
