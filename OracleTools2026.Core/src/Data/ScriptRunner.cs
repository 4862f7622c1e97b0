/*
 * Runs one user-entered SQL statement on a fresh connection and buffers the whole result as column
 * names plus rows of boxed values. NormalizeStatement first strips trailing slash lines and, for
 * plain statements, trailing semicolons. ReadValue turns NULL into null and falls back to
 * provider-specific values when a column cannot convert to a .NET type.
 */
using System.Text.RegularExpressions;
using OracleTools2026.Models;
using OracleTools2026.Settings;
using Oracle.ManagedDataAccess.Client;

namespace OracleTools2026.Data;

public sealed class ScriptRunner(IOracleSession session)
{
    private readonly IOracleSession _session = session;

    public async Task<QueryResult> ExecuteQueryAsync(string sql, CancellationToken cancellationToken = default)
    {
        OracleConnection connection = await _session.OpenConnectionAsync(cancellationToken);
        try
        {
            OracleCommand command = connection.CreateTextCommand(ScriptRunner.NormalizeStatement(sql));
            try
            {
                // Cancellation also calls command.Cancel, which interrupts the running server call
                // and not just the awaits. The registration is disposed before the command.
                CancellationTokenRegistration cancelRegistration = cancellationToken.Register(command.Cancel);
                try
                {
                    OracleDataReader reader = await command.ExecuteReaderAsync(cancellationToken);
                    try
                    {
                        List<string> columns = Enumerable.Range(0, reader.FieldCount)
                            .Select(reader.GetName).ToList();
                        List<object?[]> rows = new List<object?[]>();
                        while (await reader.ReadAsync(cancellationToken))
                        {
                            // Each row array has FieldCount entries in column order, matching the
                            // columns list.
                            object?[] values = new object?[reader.FieldCount];
                            for (int i = 0; i < values.Length; ++i)
                                values[i] = ScriptRunner.ReadValue(reader, i);
                            rows.Add(values);
                        }
                        return new QueryResult(columns, rows);
                    }
                    finally
                    {
                        if (reader != null)
                            await reader.DisposeAsync();
                    }
                }
                finally
                {
                    await cancelRegistration.DisposeAsync();
                }
            }
            finally
            {
                if (command != null)
                    await command.DisposeAsync();
            }
        }
        finally
        {
            if (connection != null)
                await connection.DisposeAsync();
        }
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

        string str = string.Join("\n", lines).Trim();
        // Blocks starting with BEGIN or DECLARE, and the CREATE of a procedure, function, trigger,
        // package or type body, keep their final semicolon, since END; is part of the PL/SQL.
        // Other statements lose every trailing semicolon.
        if (!(str.StartsWith("BEGIN", StringComparison.OrdinalIgnoreCase) ||
              str.StartsWith("DECLARE", StringComparison.OrdinalIgnoreCase) ||
              Regex.IsMatch(str, @"^CREATE\s+(OR\s+REPLACE\s+)?((NON)?EDITIONABLE\s+)?(PROCEDURE|FUNCTION|TRIGGER|PACKAGE|TYPE\s+BODY)\b",
                  RegexOptions.IgnoreCase)))
            return str.TrimEnd(';').TrimEnd();
        return str;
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
