/*
 * Keeps the list of open windows, the main window and the last activated one. Each window is
 * registered through Track when ShowMainWindow or OpenToolWindow creates it; Track listens to its
 * Activated and Closed events, and closing a window removes it and clears every reference to it.
 * ActiveWindow, FindWindow and the error helper read this state, so a window created elsewhere is
 * never seen here.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using OracleTools2026.Models;
using OracleTools2026.Views;

namespace OracleTools2026.UI;

/// <summary>
/// The program's live <see cref="Microsoft.UI.Xaml.Window">windows</see>: the main window, the tool windows and the
/// one that was activated last.
/// </summary>
public sealed class WindowService
{
    public MainWindow? MainWindow { get; private set; }
    public IReadOnlyList<ToolWindow> ToolWindows => _windows.OfType<ToolWindow>().ToList();

    /// <summary>The window activated last; <see cref="ActiveWindow"/> falls back to the newest window.</summary>
    private Microsoft.UI.Xaml.Window? _lastActive;
    /// <summary>
    /// Before any window has been activated, or after the last active one closed, the newest
    /// tracked window is used.
    /// </summary>
    public Microsoft.UI.Xaml.Window? ActiveWindow => _lastActive ?? _windows.LastOrDefault();

    private readonly List<Microsoft.UI.Xaml.Window> _windows = [];

    public void ShowMainWindow()
    {
        // Only one main window is created; a later call just activates the existing one.
        MainWindow ??= Track(new MainWindow());
        MainWindow.Activate();
    }

    /// <summary>Opens a tool in a window of its own.</summary>
    public ToolWindow OpenToolWindow(ToolDefinition tool, string? argument = null)
    {
        var window = Track(new ToolWindow(tool, argument));
        window.Activate();
        return window;
    }

    /// <summary>The window whose content has the given <see cref="XamlRoot"/>; null when there is none.</summary>
    public Microsoft.UI.Xaml.Window? FindWindow(XamlRoot? xamlRoot) =>
        xamlRoot is null ? null : _windows.FirstOrDefault(w => w.Content?.XamlRoot == xamlRoot);

    private T Track<T>(T window) where T : Microsoft.UI.Xaml.Window
    {
        _windows.Add(window);
        // Deactivation is ignored, so _lastActive keeps the last window that gained focus even
        // after focus leaves the program.
        window.Activated += (_, e) => { if (e.WindowActivationState != WindowActivationState.Deactivated) _lastActive = window; };
        window.Closed += (_, _) =>
        {
            _windows.Remove(window);
            if (ReferenceEquals(_lastActive, window)) _lastActive = null;                 // no stale reference
            if (ReferenceEquals(MainWindow, window)) MainWindow = null;
        };
        return window;
    }

    public void CloseToolWindows()
    {
        // ToolWindows is a fresh copy, so the Closed handler removing each window from _windows
        // does not disturb this loop.
        foreach (var window in ToolWindows) window.Close();
    }

    public async Task ShowErrorInActiveWindowAsync(string message)
    {
        // With no tracked window the message is dropped without any notice.
        if (ActiveWindow is { } window) await DialogService.ShowMessageAsync(window, "Oracle Tools 2026", message);
    }
}
