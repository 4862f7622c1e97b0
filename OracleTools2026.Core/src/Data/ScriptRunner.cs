/*
 * Runs one user-entered SQL statement on a fresh connection and buffers the whole result as column
 * names plus rows of boxed values. NormalizeStatement first strips trailing slash lines and, for
 * plain statements, trailing semicolons. ReadValue turns NULL into null and falls back to
 * provider-specific values when a column cannot convert to a .NET type.
 */
using System.Text.RegularExpressions;
using OracleTools2026.Models;
using Oracle.ManagedDataAccess.Client;

namespace OracleTools2026.Data;

public sealed class ScriptRunner(IOracleSession session)
{
    private readonly IOracleSession _session = session;

    public async Task<QueryResult> ExecuteQueryAsync(string sql, CancellationToken cancellationToken = default)
    {
        await using OracleConnection connection = await _session.OpenConnectionAsync(cancellationToken);
        await using OracleCommand command = connection.CreateTextCommand(NormalizeStatement(sql));
        // Cancellation also calls command.Cancel, which interrupts the running server call
        // and not just the awaits. The registration is disposed before the command.
        await using CancellationTokenRegistration cancelRegistration = cancellationToken.Register(command.Cancel);
        await using OracleDataReader reader = await command.ExecuteReaderAsync(cancellationToken);
        List<string> columns = Enumerable.Range(0, reader.FieldCount)
            .Select(reader.GetName).ToList();
        List<object?[]> rows = new List<object?[]>();
        while (await reader.ReadAsync(cancellationToken))
        {
            // Each row array has FieldCount entries in column order, matching the
            // columns list.
            object?[] values = new object?[reader.FieldCount];
            for (int i = 0; i < values.Length; ++i)
                values[i] = ReadValue(reader, i);
            rows.Add(values);
        }
        return new QueryResult(columns, rows);
    }

    internal static string NormalizeStatement(string sql)
    {
        // For example, "SELECT 1 FROM DUAL;\r\n/\r\n" loses its blank and lone-slash tail lines
        // and then its semicolon, giving "SELECT 1 FROM DUAL".
        List<string> lines = sql.Trim().ReplaceLineEndings("\n").Split('\n')
            .ToList();
        while (lines.Count > 0)
        {
            string trimmed = lines[lines.Count - 1].Trim();
            if (!(trimmed == "" || trimmed == "/"))
                break;
            lines.RemoveAt(lines.Count - 1);
        }

        string statement = string.Join("\n", lines).Trim();
        // Blocks starting with BEGIN or DECLARE, and the CREATE of a procedure, function, trigger,
        // package or type body, keep their final semicolon, since END; is part of the PL/SQL.
        // Other statements lose every trailing semicolon.
        if (!(statement.StartsWith("BEGIN", StringComparison.OrdinalIgnoreCase) ||
              statement.StartsWith("DECLARE", StringComparison.OrdinalIgnoreCase) ||
              Regex.IsMatch(statement, @"^CREATE\s+(OR\s+REPLACE\s+)?((NON)?EDITIONABLE\s+)?(PROCEDURE|FUNCTION|TRIGGER|PACKAGE|TYPE\s+BODY)\b",
                  RegexOptions.IgnoreCase)))
            return statement.TrimEnd(';').TrimEnd();
        return statement;
    }

    private static object? ReadValue(OracleDataReader reader, int ordinal)
    {
        if (reader.IsDBNull(ordinal))
            return null;
        try
        {
            return reader.GetValue(ordinal);
        }
        catch (Exception ex) when (ex is InvalidCastException || ex is OverflowException)
        {
            // Cast and overflow failures fall back to the text of the provider-specific value, so
            // a cell can be a string even when its column is numeric. Other exceptions propagate.
            return reader.GetProviderSpecificValue(ordinal)?.ToString();
        }
    }
}
