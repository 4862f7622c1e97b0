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
        return !reader.IsDBNull(ordinal) ? reader.GetDateTime(ordinal) : null;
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
        // emp, MY-TABLE or a reserved word like DATE, is quoted.
        return !SimpleIdentifierPattern().IsMatch(identifier) || ReservedWords.Contains(identifier)
            ? Quote(identifier) : identifier;
    }

    /// <summary>
    /// Oracle's SQL reserved words, which can name an object or column only when quoted.
    /// </summary>
    private static readonly HashSet<string> ReservedWords =
    [
        "ACCESS", "ADD", "ALL", "ALTER", "AND", "ANY", "AS", "ASC", "AUDIT", "BETWEEN", "BY", "CHAR", "CHECK",
        "CLUSTER", "COLUMN", "COMMENT", "COMPRESS", "CONNECT", "CREATE", "CURRENT", "DATE", "DECIMAL", "DEFAULT",
        "DELETE", "DESC", "DISTINCT", "DROP", "ELSE", "EXCLUSIVE", "EXISTS", "FILE", "FLOAT", "FOR", "FROM", "GRANT",
        "GROUP", "HAVING", "IDENTIFIED", "IMMEDIATE", "IN", "INCREMENT", "INDEX", "INITIAL", "INSERT", "INTEGER",
        "INTERSECT", "INTO", "IS", "LEVEL", "LIKE", "LOCK", "LONG", "MAXEXTENTS", "MINUS", "MLSLABEL", "MODE",
        "MODIFY", "NOAUDIT", "NOCOMPRESS", "NOT", "NOWAIT", "NULL", "NUMBER", "OF", "OFFLINE", "ON", "ONLINE",
        "OPTION", "OR", "ORDER", "PCTFREE", "PRIOR", "PRIVILEGES", "PUBLIC", "RAW", "RENAME", "RESOURCE", "REVOKE",
        "ROW", "ROWID", "ROWNUM", "ROWS", "SELECT", "SESSION", "SET", "SHARE", "SIZE", "SMALLINT", "START",
        "SUCCESSFUL", "SYNONYM", "SYSDATE", "TABLE", "THEN", "TO", "TRIGGER", "UID", "UNION", "UNIQUE", "UPDATE",
        "USER", "VALIDATE", "VALUES", "VARCHAR", "VARCHAR2", "VIEW", "WHENEVER", "WHERE", "WITH",
    ];

    public static string QuoteIfNeeded(this string owner, string name) => QuoteIfNeeded(owner) + "." + QuoteIfNeeded(name);

    [GeneratedRegex("^[A-Z][A-Z0-9_$#]*$")]
    private static partial Regex SimpleIdentifierPattern();
}
