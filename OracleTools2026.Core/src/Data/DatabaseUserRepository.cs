/*
 * Reads Oracle user accounts, profiles, tablespace quotas and granted privileges from the DBA_*
 * dictionary views and maps each row to a model record. Each public method opens its own
 * connection through the injected session, runs one parameterised query and disposes the
 * connection, command and reader when it returns. The quota, system privilege, role and object
 * privilege queries also have internal static overloads that take an already open connection, so
 * callers can run several of them on one connection. SearchAsync and GetDetailsAsync first ask
 * GetLastLoginExpressionAsync which last-login expression to put in their select list.
 */
using System.Data.Common;
using Oracle.ManagedDataAccess.Client;
using OracleTools2026.Models;

namespace OracleTools2026.Data;

public sealed class DatabaseUserRepository
{
    /// <summary>
    /// Correlated subquery that refers to the alias G, so it only works inside a query whose FROM
    /// defines G with OWNER and TABLE_NAME. It leaves out bodies, indexes, triggers, LOBs and
    /// partitions, so the type comes from the main object with that name. If several types still
    /// remain, MIN picks the alphabetically first one. If none remain, it yields NULL.
    /// </summary>
    private const string ObjectTypeSql = """
        (SELECT MIN(O.OBJECT_TYPE)
         FROM DBA_OBJECTS O
         WHERE O.OWNER = G.OWNER
           AND O.OBJECT_NAME = G.TABLE_NAME
           AND O.SUBOBJECT_NAME IS NULL
           AND O.OBJECT_TYPE NOT IN ('PACKAGE BODY', 'TYPE BODY', 'INDEX', 'TRIGGER', 'LOB', 'TABLE PARTITION',
                                     'TABLE SUBPARTITION', 'INDEX PARTITION', 'INDEX SUBPARTITION', 'LOB PARTITION'))
        """;

    /// <summary>
    /// Used only to open a fresh connection at the start of each public method; the class keeps no
    /// other state.
    /// </summary>
    private readonly IOracleSession _session;

    public DatabaseUserRepository(IOracleSession session)
    {
        _session = session;
    }

    public async Task<IReadOnlyList<string>> GetProfilesAsync(CancellationToken cancellationToken = default)
    {
        await using var connection = await _session.OpenConnectionAsync(cancellationToken);
        // DBA_PROFILES has one row per resource limit, so DISTINCT is needed to list each profile
        // name once.
        await using var command = connection.CreateTextCommand(
            "SELECT DISTINCT PROFILE FROM DBA_PROFILES ORDER BY PROFILE");

        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        var profiles = new List<string>();
        while (await reader.ReadAsync(cancellationToken))
        {
            profiles.Add(reader.GetString(0));
        }

        return profiles;
    }

    public async Task<IReadOnlyList<DatabaseUser>> SearchAsync(
        UserSearchCriteria criteria,
        CancellationToken cancellationToken = default)
    {
        await using var connection = await _session.OpenConnectionAsync(cancellationToken);
        // This costs an extra round trip on the same connection before the main query, and it runs
        // on every search.
        var lastLoginExpression = await GetLastLoginExpressionAsync(connection, cancellationToken);
        // WHERE 1 = 1 lets each optional filter below be added as a plain "AND ..." line,
        // whichever filters are present.
        var sql = new System.Text.StringBuilder($"""
            SELECT ALL_USERS.USERNAME,
                   ALL_USERS.CREATED,
                   ALL_USERS.PROFILE,
                   ALL_USERS.ACCOUNT_STATUS,
                   ALL_USERS.LOCK_DATE,
                   ALL_USERS.EXPIRY_DATE,
                   {lastLoginExpression} AS ULTIMO_LOGIN
            FROM DBA_USERS ALL_USERS
            WHERE 1 = 1
            """);
        // A parameter is added only when its placeholder is appended, so the placeholders in the
        // SQL and the bound values always match.
        var parameters = new List<(string Name, object? Value)>();

        // Owners keeps users who own at least one object and NonOwners keeps users who own none.
        // Any other value adds no condition.
        switch (criteria.OwnerFilter)
        {
            case UserOwnerFilter.Owners:
                sql.AppendLine()
                    .Append("  AND EXISTS (SELECT 1 FROM DBA_OBJECTS O WHERE O.OWNER = ALL_USERS.USERNAME)");
                break;
            case UserOwnerFilter.NonOwners:
                sql.AppendLine()
                    .Append("  AND NOT EXISTS (SELECT 1 FROM DBA_OBJECTS O WHERE O.OWNER = ALL_USERS.USERNAME)");
                break;
        }

        if (!string.IsNullOrWhiteSpace(criteria.Profile))
        {
            sql.AppendLine().Append("  AND ALL_USERS.PROFILE = :profile");
            // The value is trimmed and upper-cased before it is compared with an equality test.
            // For example, " default " becomes DEFAULT.
            parameters.Add(("profile", criteria.Profile.Trim().ToUpperInvariant()));
        }

        if (!string.IsNullOrWhiteSpace(criteria.Name))
        {
            // This is a substring match. A Name of " scott " is bound as SCOTT and matches any
            // username containing SCOTT.
            sql.AppendLine().Append("  AND ALL_USERS.USERNAME LIKE '%' || :name || '%'");
            parameters.Add(("name", criteria.Name.Trim().ToUpperInvariant()));
        }

        if (!string.IsNullOrWhiteSpace(criteria.CustomFilter))
        {
            sql.AppendLine().Append($"  AND ({criteria.CustomFilter.Trim()})");
        }

        sql.AppendLine().Append("ORDER BY ALL_USERS.USERNAME");

        // The collection expression turns the list into the argument array, which can be empty
        // when no filter was set.
        await using var command = connection.CreateTextCommand(sql.ToString(), [.. parameters]);
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        var users = new List<DatabaseUser>();

        while (await reader.ReadAsync(cancellationToken))
        {
            // The ordinals follow the select list. Index 6 is the ULTIMO_LOGIN alias, which is
            // NULL when the last-login column is not available.
            users.Add(new DatabaseUser(
                reader.GetString(0),
                reader.GetDateTimeOrNull(1),
                reader.GetStringOrEmpty(2),
                reader.GetStringOrEmpty(3),
                reader.GetDateTimeOrNull(4),
                reader.GetDateTimeOrNull(5),
                reader.GetDateTimeOrNull(6)));
        }

        return users;
    }

    public async Task<IReadOnlyList<DatabaseUser>> FindAsync(
        string pattern,
        CancellationToken cancellationToken = default)
    {
        await using var connection = await _session.OpenConnectionAsync(cancellationToken);
        // Both sides are upper-cased, so the match ignores case whatever the caller passes.
        await using var command = connection.CreateTextCommand(
            """
            SELECT USERNAME, CREATED, PROFILE, ACCOUNT_STATUS, LOCK_DATE, EXPIRY_DATE
            FROM DBA_USERS
            WHERE UPPER(USERNAME) LIKE UPPER(:pattern)
            ORDER BY USERNAME
            """,
            ("pattern", ToLikePattern(pattern)));
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        var users = new List<DatabaseUser>();

        while (await reader.ReadAsync(cancellationToken))
        {
            // This query does not select a last-login column, so that field is always null here.
            users.Add(new DatabaseUser(
                reader.GetString(0),
                reader.GetDateTimeOrNull(1),
                reader.GetStringOrEmpty(2),
                reader.GetStringOrEmpty(3),
                reader.GetDateTimeOrNull(4),
                reader.GetDateTimeOrNull(5),
                null));
        }

        return users;
    }

    public async Task<UserDetails?> GetDetailsAsync(
        string userName,
        CancellationToken cancellationToken = default)
    {
        await using var connection = await _session.OpenConnectionAsync(cancellationToken);
        var lastLoginExpression = await GetLastLoginExpressionAsync(connection, cancellationToken);
        // The username is compared exactly, with no trimming or case change, so the caller must
        // pass it as stored.
        var sql = $"""
            SELECT ALL_USERS.ACCOUNT_STATUS,
                   ALL_USERS.DEFAULT_TABLESPACE,
                   ALL_USERS.TEMPORARY_TABLESPACE,
                   ALL_USERS.PROFILE,
                   ALL_USERS.CREATED,
                   ALL_USERS.LOCK_DATE,
                   ALL_USERS.EXPIRY_DATE,
                   {lastLoginExpression} AS ULTIMO_LOGIN
            FROM DBA_USERS ALL_USERS
            WHERE ALL_USERS.USERNAME = :userName
            """;

        await using var command = connection.CreateTextCommand(sql, ("userName", userName));
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        // No matching row means the user does not exist, and the method returns null rather than
        // throwing.
        if (!await reader.ReadAsync(cancellationToken))
        {
            return null;
        }

        // The record takes the name the caller passed, not a value read back from the row.
        return new UserDetails(
            userName,
            reader.GetStringOrEmpty(0),
            reader.GetStringOrEmpty(1),
            reader.GetStringOrEmpty(2),
            reader.GetStringOrEmpty(3),
            reader.GetDateTimeOrNull(4),
            reader.GetDateTimeOrNull(5),
            reader.GetDateTimeOrNull(6),
            reader.GetDateTimeOrNull(7));
    }

    public async Task<IReadOnlyList<TablespaceQuota>> GetQuotasAsync(
        string userName,
        CancellationToken cancellationToken = default)
    {
        await using var connection = await _session.OpenConnectionAsync(cancellationToken);
        return await GetQuotasAsync(connection, userName, cancellationToken);
    }

    /// <summary>
    /// The caller owns the open connection. Only the command and reader are disposed here.
    /// </summary>
    internal static async Task<IReadOnlyList<TablespaceQuota>> GetQuotasAsync(
        OracleConnection connection,
        string userName,
        CancellationToken cancellationToken)
    {
        // DROPPED = 'NO' hides quotas on tablespaces that have been dropped.
        await using var command = connection.CreateTextCommand(
            """
            SELECT TABLESPACE_NAME, MAX_BYTES, BYTES
            FROM DBA_TS_QUOTAS
            WHERE USERNAME = :userName
              AND DROPPED = 'NO'
            ORDER BY TABLESPACE_NAME
            """,
            ("userName", userName));
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        var quotas = new List<TablespaceQuota>();

        while (await reader.ReadAsync(cancellationToken))
        {
            // A NULL MAX_BYTES becomes -1, and the next lines turn any negative value into a null
            // maximum. A negative value includes the -1 Oracle reports for an unlimited quota. For
            // example, -1 becomes null, while 10485760 stays 10485760.
            var maxBytes = reader.IsDBNull(1) ? -1L : (long)reader.GetDecimal(1);
            quotas.Add(new TablespaceQuota(
                reader.GetString(0),
                maxBytes >= 0 ? maxBytes : null,
                reader.GetInt64OrZero(2)));
        }

        return quotas;
    }

    public async Task<IReadOnlyList<SystemPrivilegeGrant>> GetSystemPrivilegesAsync(
        string grantee,
        CancellationToken cancellationToken = default)
    {
        await using var connection = await _session.OpenConnectionAsync(cancellationToken);
        return await GetSystemPrivilegesAsync(connection, grantee, cancellationToken);
    }

    internal static async Task<IReadOnlyList<SystemPrivilegeGrant>> GetSystemPrivilegesAsync(
        OracleConnection connection,
        string grantee,
        CancellationToken cancellationToken)
    {
        await using var command = connection.CreateTextCommand(
            """
            SELECT PRIVILEGE, ADMIN_OPTION
            FROM DBA_SYS_PRIVS
            WHERE GRANTEE = :grantee
            ORDER BY PRIVILEGE
            """,
            ("grantee", grantee));
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        var privileges = new List<SystemPrivilegeGrant>();

        while (await reader.ReadAsync(cancellationToken))
        {
            // ADMIN_OPTION holds YES or NO. Any other value, including NULL read as empty, counts
            // as false.
            privileges.Add(new SystemPrivilegeGrant(
                reader.GetString(0),
                reader.GetStringOrEmpty(1) == "YES"));
        }

        return privileges;
    }

    public async Task<IReadOnlyList<RoleGrant>> GetRolesAsync(
        string grantee,
        CancellationToken cancellationToken = default)
    {
        await using var connection = await _session.OpenConnectionAsync(cancellationToken);
        return await GetRolesAsync(connection, grantee, cancellationToken);
    }

    internal static async Task<IReadOnlyList<RoleGrant>> GetRolesAsync(
        OracleConnection connection,
        string grantee,
        CancellationToken cancellationToken)
    {
        await using var command = connection.CreateTextCommand(
            """
            SELECT GRANTED_ROLE, ADMIN_OPTION, DEFAULT_ROLE
            FROM DBA_ROLE_PRIVS
            WHERE GRANTEE = :grantee
            ORDER BY GRANTED_ROLE
            """,
            ("grantee", grantee));
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        var roles = new List<RoleGrant>();

        while (await reader.ReadAsync(cancellationToken))
        {
            // ADMIN_OPTION and DEFAULT_ROLE each become true only when they equal YES exactly.
            roles.Add(new RoleGrant(
                reader.GetString(0),
                reader.GetStringOrEmpty(1) == "YES",
                reader.GetStringOrEmpty(2) == "YES"));
        }

        return roles;
    }

    public async Task<IReadOnlyList<ObjectPrivilegeGrant>> GetObjectPrivilegesAsync(
        string grantee,
        CancellationToken cancellationToken = default)
    {
        await using var connection = await _session.OpenConnectionAsync(cancellationToken);
        return await GetObjectPrivilegesAsync(connection, grantee, cancellationToken);
    }

    internal static async Task<IReadOnlyList<ObjectPrivilegeGrant>> GetObjectPrivilegesAsync(
        OracleConnection connection,
        string grantee,
        CancellationToken cancellationToken)
    {
        // Table-level grants (with a NULL column) and column-level grants are merged with UNION
        // ALL. MAX(GRANTABLE) collapses the same privilege granted by several grantors into one
        // row, and since 'YES' sorts after 'NO', YES wins. NULLS FIRST lists the table-level grant
        // before that object's column grants.
        await using var command = connection.CreateTextCommand(
            $"""
            SELECT G.OWNER,
                   G.TABLE_NAME,
                   G.PRIVILEGE,
                   G.GRANTABLE,
                   G.COLUMN_NAME,
                   {ObjectTypeSql} AS OBJECT_TYPE
            FROM (
                SELECT P.OWNER, P.TABLE_NAME, P.PRIVILEGE, MAX(P.GRANTABLE) AS GRANTABLE, CAST(NULL AS VARCHAR2(128)) AS COLUMN_NAME
                FROM DBA_TAB_PRIVS P
                WHERE P.GRANTEE = :grantee
                GROUP BY P.OWNER, P.TABLE_NAME, P.PRIVILEGE
                UNION ALL
                SELECT C.OWNER, C.TABLE_NAME, C.PRIVILEGE, MAX(C.GRANTABLE), C.COLUMN_NAME
                FROM DBA_COL_PRIVS C
                WHERE C.GRANTEE = :grantee
                GROUP BY C.OWNER, C.TABLE_NAME, C.PRIVILEGE, C.COLUMN_NAME
            ) G
            ORDER BY OBJECT_TYPE, G.OWNER, G.TABLE_NAME, G.COLUMN_NAME NULLS FIRST, G.PRIVILEGE
            """,
            ("grantee", grantee));
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        var grants = new List<ObjectPrivilegeGrant>();

        while (await reader.ReadAsync(cancellationToken))
        {
            // Arguments are not in select order. Object type (index 5) comes before privilege
            // (index 2). An object type that the subquery could not resolve arrives as an empty
            // string.
            grants.Add(new ObjectPrivilegeGrant(
                reader.GetString(0),
                reader.GetString(1),
                reader.GetStringOrEmpty(5),
                reader.GetString(2),
                reader.GetStringOrEmpty(3) == "YES",
                reader.IsDBNull(4) ? null : reader.GetString(4)));
        }

        return grants;
    }

    public async Task<IReadOnlyList<ProfileLimit>> GetProfileLimitsAsync(
        string profile,
        CancellationToken cancellationToken = default)
    {
        await using var connection = await _session.OpenConnectionAsync(cancellationToken);
        // A limit of DEFAULT in a non-DEFAULT profile is replaced by the DEFAULT profile's value
        // for the same resource, and the fourth column flags that substitution. For example, if
        // APP has SESSIONS_PER_USER = DEFAULT and DEFAULT has UNLIMITED, the row becomes UNLIMITED
        // with the flag set. The DEFAULT profile's own rows are returned unchanged with the flag
        // cleared.
        await using var command = connection.CreateTextCommand(
            """
            SELECT P.RESOURCE_TYPE,
                   P.RESOURCE_NAME,
                   CASE WHEN P.LIMIT = 'DEFAULT' AND P.PROFILE <> 'DEFAULT' THEN D.LIMIT ELSE P.LIMIT END,
                   CASE WHEN P.LIMIT = 'DEFAULT' AND P.PROFILE <> 'DEFAULT' THEN 1 ELSE 0 END
            FROM DBA_PROFILES P
                LEFT JOIN DBA_PROFILES D
                    ON D.PROFILE = 'DEFAULT'
                   AND D.RESOURCE_NAME = P.RESOURCE_NAME
            WHERE P.PROFILE = :profile
            ORDER BY P.RESOURCE_TYPE, P.RESOURCE_NAME
            """,
            ("profile", profile));
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        var limits = new List<ProfileLimit>();

        while (await reader.ReadAsync(cancellationToken))
        {
            // The flag column is numeric, so it is compared to 1 rather than read as a string.
            limits.Add(new ProfileLimit(
                reader.GetStringOrEmpty(0),
                reader.GetStringOrEmpty(1),
                reader.GetStringOrEmpty(2),
                reader.GetInt64OrZero(3) == 1));
        }

        return limits;
    }

    /// <summary>
    /// Checks whether SYS.DBA_USERS has a LAST_LOGIN column. The method returns either a cast of
    /// that column or a typed NULL, so the caller's select list has the same column count and DATE
    /// type in both cases.
    /// </summary>
    private static async Task<string> GetLastLoginExpressionAsync(
        OracleConnection connection,
        CancellationToken cancellationToken)
    {
        await using var command = connection.CreateTextCommand(
            """
            SELECT COUNT(*)
            FROM ALL_TAB_COLUMNS
            WHERE OWNER = 'SYS'
              AND TABLE_NAME = 'DBA_USERS'
              AND COLUMN_NAME = 'LAST_LOGIN'
            """);
        // COUNT(*) is converted with Convert.ToDecimal rather than cast directly, so the test does
        // not depend on which numeric type the provider returns.
        var supportsLastLogin =
            Convert.ToDecimal(await command.ExecuteScalarAsync(cancellationToken)) > 0;

        return supportsLastLogin
            ? "CAST(ALL_USERS.LAST_LOGIN AS DATE)"
            : "CAST(NULL AS DATE)";
    }

    /// <summary>
    /// Turns a shell-style pattern into LIKE syntax. For example, " *adm* " becomes %adm%. Existing
    /// % and _ characters are left in place and still act as wildcards.
    /// </summary>
    private static string ToLikePattern(string pattern)
    {
        return pattern.Trim().Replace('*', '%');
    }
}
