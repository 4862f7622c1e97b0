/*
 * Builds tab-separated text, header first, that keeps its grid when pasted into a spreadsheet.
 */
namespace OracleTools2026.Formatting;

public static class TabularText
{
    /// <summary>
    /// Fields are joined by tabs and lines by CRLF; a tab or line break inside a field becomes a space.
    /// </summary>
    public static string Build(IEnumerable<string> header, IEnumerable<IEnumerable<string>> rows) =>
        string.Join("\r\n", rows.Prepend(header).Select(fields => string.Join("\t", fields.Select(Clean))));

    private static string Clean(string field) => field.ReplaceLineEndings(" ").Replace('\t', ' ');
}
