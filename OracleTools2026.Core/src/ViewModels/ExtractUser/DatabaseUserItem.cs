/*
 * Wraps a database user for a checkable list. It exposes each field both as a raw value and as
 * text formatted by DisplayFormat.Date, which also receives null dates.
 */
using OracleTools2026.Formatting;
using OracleTools2026.Models;

namespace OracleTools2026.ViewModels.ExtractUser;

public sealed class DatabaseUserItem : CheckableItem
{
    public DatabaseUserItem(DatabaseUser user) => User = user;

    public DatabaseUser User { get; }

    public string Name => User.Name;

    public DateTime? CreatedAt => User.CreatedAt;

    public string CreatedAtText => DisplayFormat.Date(User.CreatedAt);

    public string Profile => User.Profile;

    public string Status => User.Status;

    public DateTime? LockDate => User.LockDate;

    public string LockDateText => DisplayFormat.Date(User.LockDate);

    public DateTime? ExpiryDate => User.ExpiryDate;

    public string ExpiryDateText => DisplayFormat.Date(User.ExpiryDate);

    public DateTime? LastLogin => User.LastLogin;

    public string LastLoginText => DisplayFormat.Date(User.LastLogin);

    /// <summary>
    /// This is a case-sensitive substring test, so any status that contains LOCKED counts as
    /// locked, including one that combines it with another state.
    /// </summary>
    public bool IsLocked => User.Status.Contains("LOCKED", StringComparison.Ordinal);
}
