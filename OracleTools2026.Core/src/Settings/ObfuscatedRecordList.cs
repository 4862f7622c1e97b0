/*
 * Packs records of string fields into one LegacyCipher-encrypted string and back. Encode ends each
 * field with a newline and splices a machine-dependent filler in at random points. Decode strips
 * the filler and regroups the fields into records of fieldCount.
 */
using System.Security.Cryptography;
using System.Text;

namespace OracleTools2026.Settings;

internal static class ObfuscatedRecordList
{
    /// <summary>
    /// Built from processor count and machine name, so text encoded where either differs keeps its
    /// filler after Decode.
    /// </summary>
    private static readonly string Filler = $"[{Environment.ProcessorCount}{Environment.MachineName}{Environment.ProcessorCount}]";

    public static IReadOnlyList<string[]> Decode(string? encrypted, int fieldCount)
    {
        if (string.IsNullOrWhiteSpace(encrypted))
        {
            return [];
        }
        string content;
        try
        {
            content = RemoveFiller(LegacyCipher.Decrypt(encrypted));
        }
        catch (Exception ex) when (ex is FormatException or CryptographicException)
        {
            return [];
        }

        // Blank fields come back as "", and a trailing group shorter than fieldCount is dropped. A
        // field holding a newline would push later fields into the wrong records.
        return [.. content
            .Split('\n', StringSplitOptions.RemoveEmptyEntries)
            .Select(field => string.IsNullOrWhiteSpace(field) ? "" : field)
            .Chunk(fieldCount)
            .Where(record => record.Length == fieldCount)];
    }

    public static string Encode(IEnumerable<IReadOnlyList<string>> records)
    {
        var content = new StringBuilder();
        foreach (var record in records)
        {
            // An empty field is written as a space so that RemoveEmptyEntries in Decode still
            // counts it.
            var block = string.Concat(record.Select(field => (string.IsNullOrEmpty(field) ? " " : field) + "\n"));
            var points = Random.Shared.Next(5, 11);
            var markers = Enumerable.Range(0, points)
                .Select(_ => Random.Shared.Next(1, block.Length))
                .Order()
                .ToArray();
            var start = 0;
            foreach (var marker in markers)
            {
                content.Append(block, start, marker - start).Append(Filler);
                start = marker;
            }
            content.Append(block, start, block.Length - start);
        }
        return LegacyCipher.Encrypt(content.ToString());
    }

    private static string RemoveFiller(string text)
    {
        string previous;
        do
        {
            previous = text;
            // Loops because removing one filler can join the surrounding text into a new filler
            // occurrence.
            text = text.Replace(Filler, "");
        }
        while (text.Length != previous.Length);
        return text;
    }
}
