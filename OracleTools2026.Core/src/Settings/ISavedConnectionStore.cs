/*
 * Defines the contract for persisting named database connections that the login dialog can list,
 * look up, save and delete.
 */
using OracleTools2026.Models;

namespace OracleTools2026.Settings;

/// <summary>
/// Stores the connections the user saved with a name. Saved connections never
/// store passwords - credentials are still requested whenever the connection is used.
/// </summary>
public interface ISavedConnectionStore
{
    IReadOnlyList<SavedConnection> GetAll();

    /// <summary>
    /// Matches on the user and data source pair rather than the alias, returning null when no saved
    /// connection has both.
    /// </summary>
    SavedConnection? FindByUserAndDataSource(string user, string dataSource);

    /// <summary>Adds the connection, or replaces the one with the same name when overwriting is set.</summary>
    void Save(SavedConnection connection);

    void Remove(string alias);
}
