/*
 * Gives a tool's model a way to show dialogs and pickers on the one window it runs in. Every
 * question, message, login, directory login and database-info dialog goes through
 * DialogService.ShowAsync on that window, so they queue behind each other there and never appear
 * on another window. It also opens a folder picker owned by the window and can raise the window to
 * the foreground.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using OracleTools2026.Models;
using OracleTools2026.Presentation;
using OracleTools2026.Views.Dialogs;
using Windows.Foundation;
using WinRT.Interop;
using Pickers = Microsoft.Windows.Storage.Pickers;

namespace OracleTools2026.UI;

/// <summary>
/// The window a tool runs in — the model shows <see cref="DialogService"/>'s modal dialogs and the folder picker
/// through this, always on its own window.
/// </summary>
public sealed class ToolHost(Microsoft.UI.Xaml.Window window) : IToolHost
{
    public Microsoft.UI.Xaml.Window Window { get; } = window;
    public Task<bool> AskAsync(string title, string message) => DialogService.AskAsync(Window, title, message);
    public Task ShowMessageAsync(string title, string message) => DialogService.ShowMessageAsync(Window, title, message);

    public async Task<bool> ShowLoginAsync()
    {
        var dialog = new LoginDialog(Window);
        // Only the Primary button counts as a login; closing the dialog any other way returns
        // false.
        return await DialogService.ShowAsync(Window, dialog) == ContentDialogResult.Primary;  // Connect
    }

    public async Task<DirectoryConnection?> ShowDirectoryLoginAsync(DirectoryConnection? current)
    {
        var dialog = new DirectoryLoginDialog(current);
        // The connection is read from the dialog's view model only after a Primary close; any
        // other result yields null.
        return await DialogService.ShowAsync(Window, dialog) == ContentDialogResult.Primary ? dialog.ViewModel.Connection : null;
    }

    public async Task ShowDatabaseInfoAsync(IReadOnlyList<DatabaseProperty> details) => await DialogService.ShowAsync(Window, new DatabaseInfoDialog(details));

    /// <summary>A picker belongs to the window it is shown from. <see langword="null"/> is cancel.</summary>
    public async Task<string?> PickFolderAsync(string title, string? initialFolder)
    {
        var picker = new Pickers.FolderPicker(Window.AppWindow.Id) { Title = title };
        // A blank or nonexistent initial folder is skipped, so the picker opens at its own
        // default.
        if (!string.IsNullOrWhiteSpace(initialFolder) && Directory.Exists(initialFolder)) picker.SuggestedFolder = initialFolder;
        // On cancel the picker returns null and the null-conditional passes that null on.
        return (await picker.PickSingleFolderAsync())?.Path;
    }

    /// <summary>
    /// Restores a minimized window and brings it to the front. <c>AlwaysOnTop</c>, then off again, lifts it above
    /// the other windows.
    /// </summary>
    public void BringToFront()
    {
        if (Window.AppWindow.Presenter is Microsoft.UI.Windowing.OverlappedPresenter presenter)
        {
            if (presenter.State == Microsoft.UI.Windowing.OverlappedPresenterState.Minimized) presenter.Restore();  // not a user-chosen maximize, which must survive
            presenter.IsAlwaysOnTop = true;
            presenter.IsAlwaysOnTop = false;
        }
        Window.Activate();
        // After Activate, SetForegroundWindow is called on the native handle to ask Windows for
        // input focus as well.
        NativeMethods.SetForegroundWindow(WindowNative.GetWindowHandle(Window));
    }
}
