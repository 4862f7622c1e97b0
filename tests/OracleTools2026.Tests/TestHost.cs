// The window side of a tool for the tests: answers the dialogs as each test sets it, and records the
// login requests and clipboard text.
using OracleTools2026.Data;
using OracleTools2026.Models;
using OracleTools2026.Presentation;
using OracleTools2026.ViewModels;

namespace OracleTools2026.Tests;

internal sealed class TestHost : IToolHost, IClipboardService, IToolNavigator
{
    public bool LoginAnswer { get; set; }
    /// <summary>When set, the login dialog stays open until this task ends, and answers its result.</summary>
    public Task<bool>? PendingLogin { get; set; }
    public int LoginRequests { get; private set; }
    public DirectoryConnection? DirectoryAnswer { get; set; }
    public string Clipboard { get; private set; } = "";

    public Task<bool> AskAsync(string title, string message) => Task.FromResult(false);
    public Task ShowMessageAsync(string title, string message) => Task.CompletedTask;

    public Task<bool> ShowLoginAsync()
    {
        LoginRequests++;
        return PendingLogin ?? Task.FromResult(LoginAnswer);
    }

    public Task<DirectoryConnection?> ShowDirectoryLoginAsync(DirectoryConnection? current) => Task.FromResult(DirectoryAnswer);
    public Task ShowDatabaseInfoAsync(IReadOnlyList<DatabaseProperty> details) => Task.CompletedTask;
    public Task<string?> PickFolderAsync(string title, string? initialFolder) => Task.FromResult<string?>(null);
    public void BringToFront() { }
    public void SetText(string text) => Clipboard = text;
    public void Open(string command, string? argument = null) { }

    /// <summary>The services a tool gets from the program, over a session that has no login.</summary>
    public ToolServices Services(out OracleSession session, out MemorySettings settings)
    {
        settings = new MemorySettings();
        session = new OracleSession(settings);
        return new ToolServices(session, new DatabaseObjectRepository(session), this, this);
    }
}
