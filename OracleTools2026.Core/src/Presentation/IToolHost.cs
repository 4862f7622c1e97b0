using OracleTools2026.Models;

namespace OracleTools2026.Presentation;

/// <summary>
/// Services every tool needs from the window that hosts it: dialogs, the application-wide
/// login and folder pickers. It decouples the tools' view models from the host windows.
/// </summary>
public interface IToolHost
{
    /// <summary>Shows a yes/no question; true when the user answers yes.</summary>
    Task<bool> AskAsync(string title, string message);

    /// <summary>Shows an informational, warning or error message; returns on close.</summary>
    Task ShowMessageAsync(string title, string message);

    /// <summary>
    /// Shows the application-wide connection dialog and opens the single session. Returns
    /// false when the user cancels - or when there is no connection yet and the login is
    /// mandatory - so whoever triggered the login can stop its request.
    /// </summary>
    Task<bool> ShowLoginAsync();

    /// <summary>
    /// Shows the directory connection dialog. Returns the connection when the user confirms,
    /// or null when it is cancelled so the caller can stop its request.
    /// </summary>
    Task<DirectoryConnection?> ShowDirectoryLoginAsync(DirectoryConnection? current);

    /// <summary>
    /// Shows the database information (NLS parameters) of the connected database. The
    /// single shared connection is busy serving the requesting tool, so this dialog takes
    /// the values from the caller instead of querying.
    /// </summary>
    Task ShowDatabaseInfoAsync(IReadOnlyList<DatabaseProperty> details);

    /// <summary>Opens a folder picker; returns the chosen folder or null when cancelled.</summary>
    Task<string?> PickFolderAsync(string title, string? initialFolder);

    /// <summary>Brings the host window to the front.</summary>
    void BringToFront();
}
