/*
 * Builds a recreation script for database accounts, with the CREATE USER statement, its quotas,
 * the lock and expiry state, system privileges, roles, default roles and direct object grants,
 * each statement ending with a "/" line. Both public methods normalise names to trimmed upper case
 * and open one connection. The batch method reuses that connection for every user. The private
 * GenerateAsync turns an unknown user or an Oracle error into a failed result, so one bad name
 * does not stop the batch. The account facts come from DBA_USERS, and the grants come from
 * DatabaseUserRepository queries on the same connection.
 */
using System.Text;
using Oracle.ManagedDataAccess.Client;
using OracleTools2026.Models;

namespace OracleTools2026.Data;

public sealed class UserScriptGenerator(IOracleSession session)
{
    /// <summary>
    /// The script never carries the real password; this marker must be replaced by hand before the
    /// script is run.
    /// </summary>
    private const string PasswordPlaceholder = "<SENHA_USUARIO>";

    private const string Separator =
        "--=======================================================================================================================";

    /// <summary>
    /// For example, " scott " becomes SCOTT before the query. Cancellation is checked before each
    /// user and throws, dropping the results gathered so far.
    /// </summary>
    public async Task<IReadOnlyList<UserScriptResult>> GenerateManyAsync(
        IReadOnlyList<string> userNames,
        IProgress<ProgressInfo>? progress = null,
        CancellationToken cancellationToken = default)
    {
        await using var connection = await session.OpenConnectionAsync(cancellationToken);
        var results = new List<UserScriptResult>(userNames.Count);
        for (var i = 0; i < userNames.Count; i++)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var userName = userNames[i].Trim().ToUpperInvariant();
            progress?.Report(new ProgressInfo(i + 1, userNames.Count, "Extraindo script do usuário " + userName));
            results.Add(await GenerateAsync(connection, userName, cancellationToken));
        }

        return results;
    }

    public async Task<UserScriptResult> GenerateAsync(string userName, CancellationToken cancellationToken = default)
    {
        await using var connection = await session.OpenConnectionAsync(cancellationToken);
        return await GenerateAsync(connection, userName.Trim().ToUpperInvariant(), cancellationToken);
    }

    /// <summary>
    /// A null script means DBA_USERS has no row for the name, which is reported as "not found".
    /// Exceptions other than OracleException propagate to the caller.
    /// </summary>
    private static async Task<UserScriptResult> GenerateAsync(
        OracleConnection connection,
        string userName,
        CancellationToken cancellationToken)
    {
        try
        {
            var script = await BuildScriptAsync(connection, userName, cancellationToken);
            return script is null
                ? UserScriptResult.Failure(userName, "Usuário " + userName + " não encontrado")
                : new UserScriptResult(userName, script);
        }
        catch (OracleException ex)
        {
            return UserScriptResult.Failure(userName, "Usuário " + userName + ": " + ex.Message);
        }
    }

    private static async Task<string?> BuildScriptAsync(
        OracleConnection connection,
        string userName,
        CancellationToken cancellationToken)
    {
        string status, defaultTablespace, temporaryTablespace, profile;

        // The using block closes the command and reader before the quota and grant queries reuse
        // the same connection. The name is passed as a bind variable rather than pasted into the
        // SQL.
        await using (var command = connection.CreateTextCommand(
                         """
                         SELECT ACCOUNT_STATUS, DEFAULT_TABLESPACE, TEMPORARY_TABLESPACE, PROFILE
                         FROM DBA_USERS
                         WHERE USERNAME = :userName
                         """,
                         [("userName", userName)]))
        await using (var reader = await command.ExecuteReaderAsync(cancellationToken))
        {
            if (!await reader.ReadAsync(cancellationToken))
            {
                return null;
            }

            status = reader.GetStringOrEmpty(0);
            defaultTablespace = reader.GetStringOrEmpty(1);
            temporaryTablespace = reader.GetStringOrEmpty(2);
            profile = reader.GetStringOrEmpty(3);
        }

        // The name is quoted once and reused in every statement of the script.
        var user = userName.QuoteIfNeeded();
        var script = new StringBuilder();
        script.Append("CREATE USER ").AppendLine(user);
        script.Append("IDENTIFIED BY ").AppendLine(PasswordPlaceholder);
        // Empty columns produce no clause, so for example a missing profile leaves the PROFILE
        // line out.
        AppendClause(script, "DEFAULT TABLESPACE", defaultTablespace);
        AppendClause(script, "TEMPORARY TABLESPACE", temporaryTablespace);
        AppendClause(script, "PROFILE", profile);

        var quotas = await DatabaseUserRepository.GetQuotasAsync(connection, userName, cancellationToken);
        foreach (var quota in quotas)
        {
            // A limit is either the keyword UNLIMITED or the byte count from the quota.
            var limit = quota.IsUnlimited ? "UNLIMITED" : quota.MaxBytes.ToString();
            script.AppendLine($"QUOTA {limit} ON {quota.Tablespace.QuoteIfNeeded()}");
        }

        // ACCOUNT_STATUS can join states with '&'. For example, "EXPIRED & LOCKED" splits into
        // EXPIRED and LOCKED and emits both ACCOUNT LOCK and PASSWORD EXPIRE.
        var statuses = status.Split('&', StringSplitOptions.TrimEntries);
        if (statuses.Contains("LOCKED"))
        {
            script.AppendLine("ACCOUNT LOCK");
        }

        if (statuses.Contains("EXPIRED"))
        {
            script.AppendLine("PASSWORD EXPIRE");
        }

        // This line closes the CREATE USER statement. Every later statement gets its own "/" from
        // AppendStatement.
        script.AppendLine("/");

        var systemPrivileges = await DatabaseUserRepository.GetSystemPrivilegesAsync(connection, userName, cancellationToken);
        foreach (var grant in systemPrivileges)
        {
            AppendStatement(
                script,
                $"GRANT {grant.Privilege} TO {user}{(grant.AdminOption ? " WITH ADMIN OPTION" : "")}");
        }

        var roles = await DatabaseUserRepository.GetRolesAsync(connection, userName, cancellationToken);
        foreach (var grant in roles)
        {
            AppendStatement(
                script,
                $"GRANT {grant.Role.QuoteIfNeeded()} TO {user}{(grant.AdminOption ? " WITH ADMIN OPTION" : "")}");
        }

        // The defaults are only reset when some role is non-default. With CONNECT as a default
        // role and DBA as a non-default one, the output is DEFAULT ROLE NONE followed by DEFAULT
        // ROLE CONNECT. If every role is non-default, only NONE is emitted. If every role is a
        // default, no ALTER USER is written.
        if (roles.Any(role => !role.IsDefault))
        {
            AppendStatement(script, "ALTER USER " + user + " DEFAULT ROLE NONE");
            var defaultRoles = roles.Where(role => role.IsDefault).Select(role => role.Role.QuoteIfNeeded()).ToList();
            if (defaultRoles.Count > 0)
            {
                AppendStatement(script, "ALTER USER " + user + " DEFAULT ROLE " + string.Join(", ", defaultRoles));
            }
        }

        var objectPrivileges = await DatabaseUserRepository.GetObjectPrivilegesAsync(connection, userName, cancellationToken);
        // The separator and notice are written only when the user holds object grants directly.
        if (objectPrivileges.Count > 0)
        {
            script.AppendLine();
            script.AppendLine(Separator);
            script.AppendLine();
            script.AppendLine(
                "-- DAQUI PARA BAIXO SÃO GRANTS DE TABELAS OU SIMILARES DEFINIDOS DIRETO AO USUÁRIO " +
                "AO INVÉS DE SEREM DEFINIDOS PARA ROLES");
            script.AppendLine();
            script.AppendLine(Separator);

            // Grants on whole objects get one statement each.
            foreach (var grant in objectPrivileges.Where(grant => grant.Column is null))
            {
                AppendStatement(
                    script,
                    $"GRANT {grant.Privilege} ON {FormatObject(grant)} TO {user}{GrantOption(grant.Grantable)}");
            }

            // Column grants sharing object, type, privilege and grant option merge into one
            // statement. For example, UPDATE on columns A and B of one table becomes GRANT UPDATE
            // (A, B) ON ..., while a different grant option keeps them in separate statements.
            foreach (var group in objectPrivileges.Where(grant => grant.Column is not null)
                         .GroupBy(grant => (grant.Owner, grant.ObjectName, grant.ObjectType, grant.Privilege,
                             grant.Grantable)))
            {
                var columns = string.Join(", ", group.Select(grant => grant.Column.QuoteIfNeeded()));
                AppendStatement(
                    script,
                    $"GRANT {group.Key.Privilege} ({columns}) ON {FormatObject(group.First())} TO {user}" +
                    GrantOption(group.Key.Grantable));
            }
        }

        return script.ToString();
    }

    /// <summary>
    /// Directories are written with the DIRECTORY keyword and no owner. Any other object is written
    /// as an owner-qualified name.
    /// </summary>
    private static string FormatObject(ObjectPrivilegeGrant grant) => grant.IsDirectory
        ? "DIRECTORY " + grant.ObjectName.QuoteIfNeeded()
        : grant.Owner.QuoteIfNeeded(grant.ObjectName);

    private static string GrantOption(bool grantable) => grantable ? " WITH GRANT OPTION" : "";

    private static void AppendClause(StringBuilder script, string clause, string value)
    {
        if (value.Length > 0)
        {
            script.AppendLine($"{clause} {value.QuoteIfNeeded()}");
        }
    }

    private static void AppendStatement(StringBuilder script, string statement)
    {
        script.AppendLine(statement).AppendLine("/");
    }
}
