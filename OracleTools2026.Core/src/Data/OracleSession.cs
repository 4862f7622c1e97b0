/*
 * Holds the current connection details and opens a fresh OracleConnection from them on each
 * request. ConnectAsync first proves the details work by opening and closing a test connection. It
 * then stores them, saves the user and data source to settings, and raises ConnectionChanged.
 * OpenConnectionAsync depends on that stored state and returns an open connection that the caller
 * must dispose.
 */
using OracleTools2026.Models;
using OracleTools2026.Settings;
using Oracle.ManagedDataAccess.Client;

namespace OracleTools2026.Data;

public sealed class OracleSession(IAppSettings settings) : IOracleSession
{
    private readonly IAppSettings _settings = settings;

    public ConnectionInfo? Current { get; private set; }

    /// <summary>
    /// False both when nothing is stored and when the stored info is not complete.
    /// </summary>
    public bool IsConnected => Current?.IsComplete ?? false;

    public event EventHandler? ConnectionChanged;

    public async Task TestAsync(ConnectionInfo connection, CancellationToken cancellationToken = default)
    {
        await using OracleConnection oracleConnection = CreateConnection(connection);
        await oracleConnection.OpenAsync(cancellationToken);
    }

    public async Task ConnectAsync(ConnectionInfo connection, CancellationToken cancellationToken = default)
    {
        // If the test throws, Current, the settings and the event are all left untouched.
        await TestAsync(connection, cancellationToken);
        Current = connection;
        _settings.LastLoginUser = connection.StoredUser;
        _settings.LastLoginDataSource = connection.DataSource;
        ConnectionChanged?.Invoke(this, EventArgs.Empty);
    }

    public async Task<OracleConnection> OpenConnectionAsync(CancellationToken cancellationToken = default)
    {
        ConnectionInfo? connection = Current;
        if (connection == null || !connection.IsComplete)
            throw new InvalidOperationException("Não há conexão com o banco de dados.");
        OracleConnection oracleConnection = CreateConnection(connection);
        try
        {
            await oracleConnection.OpenAsync(cancellationToken);
            return oracleConnection;
        }
        catch
        {
            // The connection is disposed here only on failure; on success, ownership passes to the
            // caller.
            await oracleConnection.DisposeAsync();
            throw;
        }
    }

    private OracleConnection CreateConnection(ConnectionInfo connection)
    {
        OracleConnection oracleConnection = new OracleConnection(connection.BuildConnectionString());
        // TnsAdmin is set only when the settings path yields a folder, so TNS aliases in the data
        // source can be resolved from it.
        string? tnsAdminFolder = TnsNamesParser.GetTnsAdminFolder(_settings.TnsNamesPath);
        if (tnsAdminFolder != null)
            oracleConnection.TnsAdmin = tnsAdminFolder;
        return oracleConnection;
    }
}
