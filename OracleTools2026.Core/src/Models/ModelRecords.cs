/*
 * Immutable records carry account grants, quotas, account details, menu tool entries, script
 * results and search criteria between layers. UserScriptResult works out its success and export
 * file name from its own fields.
 */
namespace OracleTools2026.Models;

public sealed record SystemPrivilegeGrant(
    string Privilege,
    bool AdminOption);

public sealed record TablespaceQuota(
    string Tablespace,
    long? MaxBytes,
    long UsedBytes)
{
    /// <summary>
    /// A null cap counts as unlimited, whatever UsedBytes holds.
    /// </summary>
    public bool IsUnlimited => MaxBytes is null;
}

public sealed record ToolDefinition(
    string Command,
    string Title,
    string Description,
    string Group,
    string Glyph,
    System.Type PageType);

public sealed record UserDetails(
    string Name,
    string Status,
    string DefaultTablespace,
    string TemporaryTablespace,
    string Profile,
    System.DateTime? CreatedAt,
    System.DateTime? LockDate,
    System.DateTime? ExpiryDate,
    System.DateTime? LastLogin);

public sealed record UserScriptResult(
    string UserName,
    string Script,
    string? Error = null)
{
    /// <summary>
    /// A blank script counts as failure even when Error is null.
    /// </summary>
    public bool Succeeded => Error is null && !string.IsNullOrWhiteSpace(Script);
    /// <summary>
    /// For example, " scott " becomes "SCOTT.sql".
    /// </summary>
    public string FileName => $"{UserName.Trim().ToUpperInvariant()}.sql";

    public static UserScriptResult Failure(
        string userName,
        string error)
    {
        // The empty script keeps Succeeded false even if the error text is blank.
        return new UserScriptResult(
            userName,
            "",
            error);
    }
}

public sealed record UserSearchCriteria(
    UserOwnerFilter OwnerFilter,
    string Profile,
    string Name,
    string CustomFilter);

public sealed record SessionKillResult(
    DatabaseSession Session,
    string? Error = null)
{
    public bool Succeeded => Error is null;
}
