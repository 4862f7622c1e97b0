/*
 * Contract for the one login shared by every tool. SessionRepository and UserScriptGenerator take
 * it in their constructors, call OpenConnectionAsync for each unit of work, and dispose the
 * returned connection with await using. TestAsync checks login data without establishing the
 * shared session, while ConnectAsync establishes it; ConnectionChanged lets holders react when
 * that session changes.
 */
using Oracle.ManagedDataAccess.Client;
using OracleTools2026.Models;

namespace OracleTools2026.Data;

/// <summary>
/// The single, long-lived connection opened at the application start. Every action of
/// every tool asks this session for connections instead of building its own, so there is
/// exactly one connection (and one login) for the whole application.
/// </summary>
public interface IOracleSession
{
    /// <summary>Connection of the logged session, or null when none has been established.</summary>
    ConnectionInfo? Current { get; }

    bool IsConnected { get; }

    event EventHandler? ConnectionChanged;

    /// <summary>Opens and closes a connection to validate the login data.</summary>
    Task TestAsync(ConnectionInfo connection, CancellationToken cancellationToken = default);

    /// <summary>Establishes the application-wide session.</summary>
    Task ConnectAsync(ConnectionInfo connection, CancellationToken cancellationToken = default);

    /// <summary>
    /// Opens a connection for a unit of work. Callers must dispose it; the session itself
    /// is never disposed before the application closes.
    /// </summary>
    Task<OracleConnection> OpenConnectionAsync(CancellationToken cancellationToken = default);
}
