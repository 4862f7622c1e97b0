/*
 * Turns dates, durations, byte counts and query cells into the texts the grids and reports show.
 */
using System.Globalization;

namespace OracleTools2026.Formatting;

public static class DisplayFormat
{
    private static readonly CultureInfo Brazil = CultureInfo.GetCultureInfo("pt-BR");
    private static readonly string[] ByteUnits = ["B", "KB", "MB", "GB", "TB"];

    /// <summary>"dd/MM/yyyy HH:mm:ss", empty for null.</summary>
    public static string Date(DateTime? value) =>
        value?.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) ?? "";

    /// <summary>"hh:mm:ss", with a leading "d." from one day on; empty for null.</summary>
    public static string Duration(TimeSpan? value) => value switch
    {
        null => "",
        { Days: > 0 } span => span.ToString(@"d\.hh\:mm\:ss", CultureInfo.InvariantCulture),
        { } span => span.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture),
    };

    /// <summary>1024-based units: 512 gives "512 B", 1536 gives "1,50 KB".</summary>
    public static string Bytes(long value)
    {
        if (Math.Abs(value) < 1024)
        {
            return value.ToString(Brazil) + " B";
        }

        double size = value;
        var unit = 0;
        while (Math.Abs(size) >= 1024 && unit < ByteUnits.Length - 1)
        {
            size /= 1024;
            unit++;
        }

        return size.ToString("N2", Brazil) + " " + ByteUnits[unit];
    }

    /// <summary>Text of one query cell: null and DBNull empty, dates as <see cref="Date"/>.</summary>
    public static string Value(object? value) => value switch
    {
        null or DBNull => "",
        DateTime date => Date(date),
        _ => Convert.ToString(value, CultureInfo.CurrentCulture) ?? "",
    };
}
