/*
 * Defines the equivalent named store for directory connections, looked up by a whole
 * DirectoryConnection instead of by user and data source.
 */
using OracleTools2026.Models;

namespace OracleTools2026.Settings;

public interface ISavedDirectoryConnectionStore
{
    IReadOnlyList<SavedDirectoryConnection> GetAll();

    SavedDirectoryConnection? Find(DirectoryConnection connection);

    /// <summary>Adds the connection, or replaces the one with the same name when overwriting is set.</summary>
    void Save(SavedDirectoryConnection connection);

    void Remove(string alias);
}
