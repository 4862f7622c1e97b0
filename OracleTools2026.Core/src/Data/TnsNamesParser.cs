/*
 * Pulls the alias names out of a tnsnames.ora file by scanning it character by character and
 * tracking parenthesis depth. Only text outside any parenthesis is collected, so anything inside a
 * descriptor, including its own '=' signs, is ignored. Each '=' at depth zero closes the text
 * gathered so far and turns it into one or more aliases.
 */
using System.Text;

namespace OracleTools2026.Data;

/// <summary>
/// Reads the service aliases from a <c>tnsnames.ora</c> file. Nested descriptors are skipped,
/// so only top-level aliases are returned.
/// </summary>
public static class TnsNamesParser
{
    /// <summary>
    /// A missing file gives an empty list. For "PROD, prod_alt = (DESCRIPTION=(...))" the text
    /// before '=' splits on commas into PROD and PROD_ALT, both uppercased. Text between
    /// descriptors keeps accumulating until the next top-level '='.
    /// </summary>
    public static IReadOnlyList<string> ReadAliases(string tnsNamesPath)
    {
        if (!File.Exists(tnsNamesPath))
        {
            return [];
        }

        var aliases = new List<string>();
        var candidate = new StringBuilder();
        var depth = 0;

        foreach (var line in File.ReadLines(tnsNamesPath))
        {
            var content = line;
            // A '#' cuts the rest of the line wherever it appears.
            var comment = content.IndexOf('#');
            if (comment >= 0)
            {
                content = content[..comment];
            }

            for (var i = 0; i < content.Length; i++)
            {
                var ch = content[i];
                switch (ch)
                {
                    case '(':
                        depth++;
                        continue;
                    case ')':
                        // Clamped at zero so that a stray ')' cannot push the depth negative and
                        // hide later aliases.
                        depth = Math.Max(0, depth - 1);
                        continue;
                    case '=' when depth == 0:
                        aliases.AddRange(
                            candidate.ToString()
                                .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                                .Select(value => value.ToUpperInvariant()));
                        candidate.Clear();
                        continue;
                }

                if (depth == 0)
                {
                    candidate.Append(ch);
                }
            }

            // The space appended at a line end stops the last word of one line from being glued to
            // the first word of the next.
            if (depth == 0)
            {
                candidate.Append(' ');
            }
        }

        // Empty names are dropped, and duplicates defined more than once in the file collapse to
        // one before sorting.
        return aliases
            .Where(alias => alias.Length > 0)
            .Distinct()
            .Order()
            .ToList();
    }

    /// <summary>
    /// Folder of the Oracle client used to look for the <c>tnsnames.ora</c> file, or null
    /// when the file path is not set or its folder does not exist.
    /// </summary>
    public static string? GetTnsAdminFolder(string? tnsNamesPath)
    {
        var folder = string.IsNullOrWhiteSpace(tnsNamesPath) ? null : Path.GetDirectoryName(tnsNamesPath);
        return string.IsNullOrEmpty(folder) || !Directory.Exists(folder) ? null : folder;
    }
}
