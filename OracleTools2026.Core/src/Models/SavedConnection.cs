/*
 * Immutable saved login whose password presence is derived from its fields.
 */
namespace OracleTools2026.Models;

public sealed record SavedConnection(string Alias, string User, string Password, string DataSource)
{
    /// <summary>
    /// A null, empty or whitespace-only password counts as absent.
    /// </summary>
    public bool HasPassword => !string.IsNullOrWhiteSpace(Password);
}
