/*
 * Keeps saved database connections as one encoded setting of four-field records. Every operation
 * reads and decodes the whole list, and Save and Remove write the whole list back.
 */
using OracleTools2026.Models;

namespace OracleTools2026.Settings;

public sealed class SavedConnectionStore(IAppSettings settings) : ISavedConnectionStore
{
    public IReadOnlyList<SavedConnection> GetAll()
    {
        var encrypted = settings.GetValue(SettingNames.SavedOracleConnections);
        // A setting that fails to decode yields an empty list; the fields arrive in the order
        // Persist writes them: alias, user, password, data source.
        return [.. ObfuscatedRecordList.Decode(encrypted, 4).Select(r => new SavedConnection(r[0], r[1], r[2], r[3]))];
    }

    public SavedConnection? FindByUserAndDataSource(string user, string dataSource) =>
        GetAll().FirstOrDefault(c =>
            string.Equals(c.User, user, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(c.DataSource, dataSource, StringComparison.OrdinalIgnoreCase));

    public void Save(SavedConnection connection)
    {
        // Drops any entry with the same alias, compared case-sensitively, and puts the new one
        // first, so a lookup meets the most recent save first.
        var connections = GetAll().Where(c => c.Alias != connection.Alias).ToList();
        connections.Insert(0, connection);
        Persist(connections);
    }

    public void Remove(string alias)
    {
        Persist(GetAll().Where(c => c.Alias != alias).ToList());
    }

    private void Persist(IReadOnlyList<SavedConnection> connections)
    {
        settings.SetValue(SettingNames.SavedOracleConnections, ObfuscatedRecordList.Encode(connections.Select(c =>
            (IReadOnlyList<string>)[c.Alias, c.User, c.HasPassword ? c.Password : "", c.DataSource])));
    }
}
