/*
 * Lists sessions from every instance of the cluster and ends chosen ones, each public method
 * opening its own connection from the shared session and disposing it when done. Listing maps each
 * GV$SESSION row by column position into a DatabaseSession. Ending sessions first reads which
 * instance the connection landed on, then builds one statement per target and records success or
 * the Oracle error message per target. The list call must come first, since it supplies the
 * instance, SID and serial number that the kill statements use.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using Oracle.ManagedDataAccess.Client;
using OracleTools2026.Models;

namespace OracleTools2026.Data;

public sealed class SessionRepository(IOracleSession session)
{
    public async Task<IReadOnlyList<DatabaseSession>> GetSessionsAsync(CancellationToken cancellationToken = default)
    {
        await using var connection = await session.OpenConnectionAsync(cancellationToken);
        await using var command = connection.CreateTextCommand("""
            SELECT INST_ID,
                   SID,
                   SERIAL#,
                   USERNAME,
                   OSUSER,
                   MACHINE,
                   STATUS,
                   PROGRAM,
                   TYPE,
                   MODULE,
                   LOGON_TIME,
                   STATE
            FROM GV$SESSION
            ORDER BY INST_ID, SID
            """);
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);

        var sessions = new List<DatabaseSession>();
        while (await reader.ReadAsync(cancellationToken))
        {
            // The reader ordinals 0 to 11 follow the SELECT column order, so adding or moving a
            // column in the query means shifting these positions too.
            sessions.Add(new DatabaseSession(
                (int)reader.GetInt64OrZero(0),
                reader.GetInt64OrZero(1),
                reader.GetInt64OrZero(2),
                reader.GetStringOrEmpty(3),
                reader.GetStringOrEmpty(4),
                reader.GetStringOrEmpty(5),
                reader.GetStringOrEmpty(6),
                reader.GetStringOrEmpty(7),
                reader.GetStringOrEmpty(8),
                reader.GetStringOrEmpty(9),
                reader.GetDateTimeOrNull(10),
                reader.GetStringOrEmpty(11)));
        }

        return sessions;
    }

    /// <summary>
    /// Every target is attempted even after a failure, because an OracleException is turned into a
    /// failed result. Cancellation is checked before each target and throws, so the results
    /// gathered so far are lost. Other exception types also end the loop.
    /// </summary>
    public async Task<IReadOnlyList<SessionKillResult>> KillAsync(
        IReadOnlyList<DatabaseSession> sessions,
        IProgress<ProgressInfo>? progress = null,
        CancellationToken cancellationToken = default)
    {
        await using var connection = await session.OpenConnectionAsync(cancellationToken);
        // The current instance is read once, before the loop, and decides for each target whether
        // the statement must name an instance.
        var currentInstance = await GetCurrentInstanceAsync(connection, cancellationToken);

        var results = new List<SessionKillResult>(sessions.Count);
        for (var i = 0; i < sessions.Count; i++)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var target = sessions[i];
            // Progress is 1-based and reported before each attempt, so three targets report 1/3,
            // 2/3 and 3/3.
            progress?.Report(new ProgressInfo(i + 1, sessions.Count, $"Sessão {target.Sid},{target.SerialNumber}"));

            try
            {
                await using var command = connection.CreateTextCommand(BuildKillCommand(target, currentInstance));
                await command.ExecuteNonQueryAsync(cancellationToken);
                results.Add(new SessionKillResult(target));
            }
            catch (OracleException ex)
            {
                results.Add(new SessionKillResult(target, ex.Message));
            }
        }

        return results;
    }

    private static string BuildKillCommand(DatabaseSession target, int currentInstance)
    {
        if (target.InstanceId != currentInstance && currentInstance != 0)
        {
            return string.Create(
                CultureInfo.InvariantCulture,
                $"ALTER SYSTEM KILL SESSION '{target.Sid},{target.SerialNumber},@{target.InstanceId}' IMMEDIATE");
        }

        return string.Create(
            CultureInfo.InvariantCulture,
            $"ALTER SYSTEM DISCONNECT SESSION '{target.Sid},{target.SerialNumber}' IMMEDIATE");
    }

    /// <summary>
    /// A null or non-numeric value yields 0, which BuildKillCommand treats as unknown and answers
    /// with the instance-less form.
    /// </summary>
    private static async Task<int> GetCurrentInstanceAsync(OracleConnection connection, CancellationToken cancellationToken)
    {
        await using var command = connection.CreateTextCommand("SELECT SYS_CONTEXT('USERENV', 'INSTANCE') FROM DUAL");
        var raw = await command.ExecuteScalarAsync(cancellationToken);
        return int.TryParse(Convert.ToString(raw, CultureInfo.InvariantCulture), out var id) ? id : 0;
    }
}
