/*
 * Keeps saved directory connections as one encoded setting of five-field records (alias, user,
 * password, domain, port). Every call reads the whole list, and Save and Remove rewrite all of it.
 */
using OracleTools2026.Models;

namespace OracleTools2026.Settings;

public sealed class SavedDirectoryConnectionStore(IAppSettings settings) : ISavedDirectoryConnectionStore
{
    public IReadOnlyList<SavedDirectoryConnection> GetAll()
    {
        var encrypted = settings.GetValue(SettingNames.SavedDirectoryConnections);
        return [.. ObfuscatedRecordList.Decode(encrypted, 5).Select(r =>
            new SavedDirectoryConnection(r[0], new DirectoryConnection(r[3], r[4], r[1], r[2])))];
    }

    /// <summary>
    /// Matches on domain, port and user ignoring case; the password plays no part, and the first
    /// match is the most recently saved.
    /// </summary>
    public SavedDirectoryConnection? Find(DirectoryConnection connection) =>
        GetAll().FirstOrDefault(c =>
            string.Equals(c.Connection.Domain, connection.Domain, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(c.Connection.Port, connection.Port, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(c.Connection.User, connection.User, StringComparison.OrdinalIgnoreCase));

    public void Save(SavedDirectoryConnection connection)
    {
        var connections = GetAll().Where(c => c.Alias != connection.Alias).ToList();
        connections.Insert(0, connection);
        Persist(connections);
    }

    public void Remove(string alias)
    {
        Persist(GetAll().Where(c => c.Alias != alias).ToList());
    }

    private void Persist(IReadOnlyList<SavedDirectoryConnection> connections)
    {
        settings.SetValue(SettingNames.SavedDirectoryConnections, ObfuscatedRecordList.Encode(connections.Select(c =>
            (IReadOnlyList<string>)[
                c.Alias,
                c.Connection.User,
                c.HasPassword ? c.Connection.Password : "",
                c.Connection.Domain,
                c.Connection.Port
            ])));
    }
}
