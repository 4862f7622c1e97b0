/*
 * Recompiles invalid schema objects and synonyms over one connection in up to ten passes, writing
 * a running log into a report string. Each pass counts objects whose status is not VALID, builds a
 * fresh list of ALTER or CREATE statements, runs them one at a time while reporting progress, and
 * then counts again. The loop stops when the count reaches zero, when a pass leaves it unchanged,
 * or after MaxAttempts passes. The result says whether any pass lowered the count. An
 * OracleException from a single statement is logged and skipped, while cancellation and any other
 * error end the run after the connection is disposed.
 */
using System.Text;
using OracleTools2026.Models;
using Oracle.ManagedDataAccess.Client;

namespace OracleTools2026.Data;

/// <summary>
/// Keeps no state between runs besides the session, which it uses only to open a connection for
/// each RecompileAsync call.
/// </summary>
public sealed class InvalidObjectRecompiler(IOracleSession session)
{
    private readonly IOracleSession _session = session;

    /// <summary>
    /// Upper bound on passes: a run that keeps lowering the count issues at most ten rounds of
    /// compile statements.
    /// </summary>
    private const int MaxAttempts = 10;

    /// <summary>
    /// Requires a connected session, because OpenConnectionAsync throws otherwise. The connection
    /// stays private to this call and is disposed when it returns or throws.
    /// </summary>
    public async Task<RecompileResult> RecompileAsync(
        IProgress<ProgressInfo>? progress = null, CancellationToken cancellationToken = default)
    {
        // Collects every log line plus the raw error messages, and is returned even when the loop
        // breaks early.
        StringBuilder report = new StringBuilder();
        bool anyRecompiled = false;
        await using OracleConnection connection = await _session.OpenConnectionAsync(cancellationToken);
        for (int attempt = 1; attempt <= MaxAttempts; attempt++)
        {
            AppendLog("Buscando quantidade de objetos inválidos antes", report, attempt);
            // A zero count here ends the run before any statement list is built.
            int before = await CountInvalidAsync(connection, cancellationToken);
            if (before == 0)
            {
                AppendLog("Nenhum objeto inválido encontrado, encerrando execução", report, attempt);
                break;
            }

            // The list is rebuilt on every pass, so objects that became valid drop out and
            // objects invalidated by an earlier compile are picked up.
            IReadOnlyList<CompileStatement> statements =
                await GetCompileStatementsAsync(connection, cancellationToken);
            for (int i = 0; i < statements.Count; i++)
            {
                // Checked between statements, so a cancel stops the run before the next
                // statement is sent. The statement already running still receives the token
                // through ExecuteNonQueryAsync.
                cancellationToken.ThrowIfCancellationRequested();
                CompileStatement statement = statements[i];
                // Progress counts within one pass: the current value runs from 1 to
                // statements.Count and restarts at 1 on the next attempt, with the attempt
                // number carried only in the message.
                progress?.Report(
                    new ProgressInfo(
                        i + 1,
                        statements.Count,
                        $"Tentativa {attempt} - Recompilando {statement.Description}"));
                AppendLog("Recompilando " + statement.Description, report, attempt);
                // Only OracleException is absorbed here: the failure is recorded and the loop
                // moves on, so a later pass can retry that object.
                try
                {
                    await using OracleCommand command = connection.CreateTextCommand(statement.Sql);
                    await command.ExecuteNonQueryAsync(cancellationToken);
                }
                catch (OracleException ex)
                {
                    // Error lines carry no attempt prefix, unlike AppendLog lines, and follow
                    // the line naming the statement that failed.
                    report.Append($"ERRO: {ex.Message}\r\n");
                }
            }

            AppendLog("Buscando quantidade de objetos inválidos depois", report, attempt);
            int after = await CountInvalidAsync(connection, cancellationToken);
            AppendLog($"Objetos inválidos antes = {before} objetos inválidos depois = {after}", report, attempt);
            // The |= keeps the flag true once any pass has lowered the count. For example,
            // passes going 12→5 and then 5→5 give anyRecompiled true and stop on the second
            // pass.
            anyRecompiled |= after < before;
            if (after == 0)
            {
                AppendLog("Nenhum objeto inválido encontrado, encerrando execução", report, attempt);
                break;
            }

            // A pass that made no progress would only rerun the same statements, so the loop
            // stops here.
            if (after == before)
            {
                AppendLog("Objetos inválidos antes igual a quantidade de objetos inválidos depois, encerrando execução", report, attempt);
                break;
            }

            // Only logs. The for condition itself ends the loop after attempt 10, which is why
            // the message changes when attempt equals MaxAttempts.
            AppendLog(
                attempt < MaxAttempts
                    ? "Objetos inválidos antes diferente da quantidade de objetos inválidos depois, executando mais uma vez"
                    : "Limite de tentativas atingido, encerrando execução",
                report,
                attempt);
        }

        // Reached through every break and when the attempts run out. Exceptions skip this line
        // but still dispose the connection.
        return new RecompileResult(anyRecompiled, report.ToString());
    }

    /// <summary>
    /// Uses the caller's open connection and converts the scalar COUNT(*) result to int.
    /// </summary>
    private static async Task<int> CountInvalidAsync(
        OracleConnection connection, CancellationToken cancellationToken)
    {
        await using OracleCommand command = connection.CreateTextCommand(
            "SELECT COUNT(*)\r\nFROM ALL_OBJECTS\r\nWHERE STATUS <> 'VALID'");
        return Convert.ToInt32(await command.ExecuteScalarAsync(cancellationToken));
    }

    /// <summary>
    /// Builds the statements with two queries: code objects first, then invalid synonyms appended
    /// after them, so synonyms always compile last in a pass.
    /// </summary>
    private static async Task<IReadOnlyList<CompileStatement>> GetCompileStatementsAsync(
        OracleConnection connection, CancellationToken cancellationToken)
    {
        List<CompileStatement> statements = new List<CompileStatement>();
        // Sorts types and packages (group 0) before procedures, functions, triggers and views
        // (group 1), then by name, then by COMPILE_ORDER so a spec precedes the body of the same
        // name. SYS-owned objects are excluded.
        await using (OracleCommand command = connection.CreateTextCommand(
            "SELECT OWNER, OBJECT_NAME, OBJECT_TYPE,\r\n       CASE OBJECT_TYPE\r\n           WHEN 'TYPE' THEN 1 WHEN 'TYPE BODY' THEN 2\r\n           WHEN 'PACKAGE' THEN 3 WHEN 'PACKAGE BODY' THEN 4\r\n           ELSE 5\r\n       END AS COMPILE_ORDER\r\nFROM ALL_OBJECTS\r\nWHERE OBJECT_TYPE IN ('TYPE', 'TYPE BODY', 'PACKAGE', 'PACKAGE BODY', 'PROCEDURE', 'FUNCTION', 'TRIGGER', 'VIEW')\r\n  AND STATUS <> 'VALID'\r\n  AND OWNER <> 'SYS'\r\nORDER BY CASE WHEN OBJECT_TYPE IN ('PROCEDURE', 'FUNCTION', 'TRIGGER', 'VIEW') THEN 1 ELSE 0 END,\r\n         OBJECT_NAME, COMPILE_ORDER"))
        await using (OracleDataReader reader = await command.ExecuteReaderAsync(cancellationToken))
        {
            while (await reader.ReadAsync(cancellationToken))
            {
                string owner = reader.GetString(0);
                string name = reader.GetString(1);
                string type = reader.GetString(2);
                // Owner and name are double-quoted so mixed-case or special names survive,
                // while the description keeps them unquoted for display.
                string fullName = OracleExtensions.Quote(owner, name);
                // Bodies need the COMPILE BODY form on the parent: PACKAGE BODY HR.PKG becomes
                // ALTER PACKAGE "HR"."PKG" COMPILE BODY, while a PROCEDURE HR.P becomes ALTER
                // PROCEDURE "HR"."P" COMPILE.
                string compileCmd = type switch
                {
                    "PACKAGE BODY" => "ALTER PACKAGE " + fullName + " COMPILE BODY",
                    "TYPE BODY" => "ALTER TYPE " + fullName + " COMPILE BODY",
                    _ => $"ALTER {type} {fullName} COMPILE",
                };
                statements.Add(new CompileStatement($"{type}: {owner}.{name}", compileCmd));
            }
        }

        // DISTINCT collapses duplicate join rows for the same synonym, because the join matches
        // only on owner and name.
        await using (OracleCommand command = connection.CreateTextCommand(
            "SELECT DISTINCT O.OWNER, O.OBJECT_NAME, S.TABLE_OWNER, S.TABLE_NAME, S.DB_LINK\r\nFROM ALL_OBJECTS O\r\n    INNER JOIN ALL_SYNONYMS S\r\n    ON O.OWNER = S.OWNER\r\n    AND O.OBJECT_NAME = S.SYNONYM_NAME\r\nWHERE O.OBJECT_TYPE = 'SYNONYM'\r\n  AND O.STATUS <> 'VALID'\r\nORDER BY O.OBJECT_NAME"))
        await using (OracleDataReader reader = await command.ExecuteReaderAsync(cancellationToken))
        {
            while (await reader.ReadAsync(cancellationToken))
            {
                string owner = reader.GetString(0);
                string name = reader.GetString(1);
                // The target owner and table name are read through GetStringOrEmpty because
                // those columns can be NULL. A NULL owner, as for a remote object named
                // without one, is left out, and a database link follows the name after "@".
                string targetOwner = reader.GetStringOrEmpty(2);
                string fullName = (targetOwner.Length > 0 ? OracleExtensions.Quote(targetOwner) + "." : "")
                    + OracleExtensions.Quote(reader.GetStringOrEmpty(3))
                    + (reader.IsDBNull(4) ? "" : "@" + reader.GetString(4));
                // Public synonyms are recreated with CREATE OR REPLACE pointing at their
                // recorded target, while private ones are recompiled with ALTER SYNONYM.
                statements.Add(
                    owner == "PUBLIC"
                        ? new CompileStatement(
                            "Sinônimo Público: " + name,
                            "CREATE OR REPLACE PUBLIC SYNONYM " + OracleExtensions.Quote(name) + " FOR " + fullName)
                        : new CompileStatement(
                            "Sinônimo: " + owner + "." + name,
                            "ALTER SYNONYM " + OracleExtensions.Quote(owner, name) + " COMPILE"));
            }
        }

        return statements;
    }

    /// <summary>
    /// Prefixes each message with the current attempt number and ends it with CRLF.
    /// </summary>
    private static void AppendLog(string message, StringBuilder report, int attempt)
    {
        report.Append($"Tentativa: {attempt} - {message}\r\n");
    }

    /// <summary>
    /// Pairs the readable label used in logs and progress with the SQL text that is executed.
    /// </summary>
    private sealed record CompileStatement(string Description, string Sql);
}
