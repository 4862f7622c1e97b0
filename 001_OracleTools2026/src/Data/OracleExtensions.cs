/*
 * Helpers that build Oracle text commands, read nullable columns with fallback values, and quote
 * identifiers for use in SQL text.
 */
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;

namespace OracleTools2026.Data;

internal static partial class OracleExtensions
{
    public static OracleCommand CreateTextCommand(
        this OracleConnection connection, string sql, params (string name, object? value)[] parameters)
    {
        OracleCommand cmd = connection.CreateCommand();
        cmd.CommandText = sql;
        // Parameters bind by name, so tuple names must match the placeholders and their order does
        // not matter. Null values are sent as DBNull.
        cmd.BindByName = true;
        foreach ((string name, object? value) in parameters)
        {
            cmd.Parameters.Add(new OracleParameter(name, value ?? DBNull.Value));
        }

        return cmd;
    }

    public static string GetStringOrEmpty(this OracleDataReader reader, int ordinal)
    {
        return !reader.IsDBNull(ordinal) ? reader.GetString(ordinal) : "";
    }

    public static DateTime? GetDateTimeOrNull(this OracleDataReader reader, int ordinal)
    {
        return !reader.IsDBNull(ordinal) ? new DateTime?(reader.GetDateTime(ordinal)) : new DateTime?();
    }

    public static long GetInt64OrZero(this OracleDataReader reader, int ordinal)
    {
        // Reads NUMBER as decimal and casts it to long, dropping any fraction. NULL yields 0,
        // which callers cannot tell apart from a real zero.
        return !reader.IsDBNull(ordinal) ? (long) reader.GetDecimal(ordinal) : 0L;
    }

    public static string GetNumberText(this OracleDataReader reader, int ordinal)
    {
        // The OracleDecimal text keeps the full NUMBER precision, which a .NET decimal might not
        // hold.
        return !reader.IsDBNull(ordinal) ? reader.GetOracleDecimal(ordinal).ToString() : "";
    }

    /// <summary>
    /// Doubles embedded quotes, so a"b becomes "a""b".
    /// </summary>
    public static string Quote(string identifier) => "\"" + identifier.Replace("\"", "\"\"") + "\"";

    public static string Quote(string owner, string name) => Quote(owner) + "." + Quote(name);

    public static string QuoteIfNeeded(this string identifier)
    {
        // Names matching the uppercase unquoted pattern stay bare (EMP). Anything else, such as
        // emp or MY-TABLE, is quoted.
        return !OracleExtensions.SimpleIdentifierPattern().IsMatch(identifier) ? Quote(identifier) : identifier;
    }

    public static string QuoteIfNeeded(this string owner, string name) => QuoteIfNeeded(owner) + "." + QuoteIfNeeded(name);

    [GeneratedRegex("^[A-Z][A-Z0-9_$#]*$")]
    private static partial Regex SimpleIdentifierPattern();
}
