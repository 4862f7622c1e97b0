/*
 * Pairs an alias with a DirectoryConnection and reads its password through it.
 */
namespace OracleTools2026.Models;

public sealed record SavedDirectoryConnection(string Alias, DirectoryConnection Connection)
{
    /// <summary>
    /// Blank passwords count as absent here too.
    /// </summary>
    public bool HasPassword => !string.IsNullOrWhiteSpace(Connection.Password);
}
