/*
 * Lists the database links visible to the session and tests them one by one on a single
 * connection. Each link is closed after its test, so a list longer than the server's open-links
 * limit still tests.
 */
using Oracle.ManagedDataAccess.Client;
using OracleTools2026.Models;

namespace OracleTools2026.Data;

public sealed class DatabaseLinkRepository(IOracleSession session)
{
    public async Task<IReadOnlyList<DatabaseLink>> GetLinksAsync(CancellationToken cancellationToken = default)
    {
        await using var connection = await session.OpenConnectionAsync(cancellationToken);
        await using var command = connection.CreateTextCommand("""
            SELECT CREATED,
                   OWNER,
                   DB_LINK,
                   USERNAME,
                   HOST
            FROM ALL_DB_LINKS
            ORDER BY OWNER, DB_LINK
            """);
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);

        var links = new List<DatabaseLink>();
        while (await reader.ReadAsync(cancellationToken))
        {
            links.Add(new DatabaseLink(
                reader.GetDateTimeOrNull(0),
                reader.GetStringOrEmpty(1),
                reader.GetStringOrEmpty(2),
                reader.GetStringOrEmpty(3),
                reader.GetStringOrEmpty(4)));
        }

        return links;
    }

    /// <summary>
    /// Returns one result per link, in input order; each is also reported through
    /// <paramref name="tested"/> as it comes.
    /// </summary>
    public async Task<IReadOnlyList<DatabaseLinkTestResult>> TestAsync(
        IReadOnlyList<DatabaseLink> links,
        IProgress<ProgressInfo> progress,
        IProgress<DatabaseLinkTestResult> tested,
        CancellationToken cancellationToken = default)
    {
        await using var connection = await session.OpenConnectionAsync(cancellationToken);
        var results = new List<DatabaseLinkTestResult>(links.Count);
        for (var i = 0; i < links.Count; i++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var link = links[i];
            progress.Report(new ProgressInfo(i + 1, links.Count, $"Testando DBLINK {link.Name}"));

            DatabaseLinkTestResult result;
            try
            {
                await using var command = connection.CreateTextCommand($"SELECT 1 FROM DUAL@{link.Name}");
                await command.ExecuteScalarAsync(cancellationToken);
                result = new DatabaseLinkTestResult(link);
            }
            catch (OracleException ex)
            {
                result = new DatabaseLinkTestResult(link, ex.Message);
            }

            results.Add(result);
            tested.Report(result);
            await CloseLinkAsync(connection, link.Name, cancellationToken);
        }

        return results;
    }

    private static async Task CloseLinkAsync(OracleConnection connection, string name, CancellationToken cancellationToken)
    {
        try
        {
            await using var commit = connection.CreateTextCommand("COMMIT");
            await commit.ExecuteNonQueryAsync(cancellationToken);
            await using var close = connection.CreateTextCommand($"ALTER SESSION CLOSE DATABASE LINK {name}");
            await close.ExecuteNonQueryAsync(cancellationToken);
        }
        catch (OracleException)
        {
            // A link that never opened cannot be closed; the next test goes on regardless.
        }
    }
}
