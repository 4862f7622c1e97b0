/*
 * Shows ContentDialogs on a given window, one at a time per window, through a semaphore gate held
 * weakly per window. AskAsync and ShowMessageAsync build a Yes/No question or a Close-only message
 * around a scrollable, selectable text body, and both go through ShowAsync. A second call on the
 * same window waits until the first dialog has closed, while dialogs on different windows do not
 * block each other.
 */
using System.Runtime.CompilerServices;

namespace OracleTools2026.UI;

/// <summary>
/// Modal dialogs, shown one at a time per window.
/// </summary>
public static class DialogService
{
    /// <summary>
    /// One gate per window: only a single <c>ContentDialog</c> can be open at a time, so a second caller waits
    /// until the first dialog of that window has closed.
    /// </summary>
    private static readonly ConditionalWeakTable<Microsoft.UI.Xaml.Window, SemaphoreSlim> Gates = new();

    public static async Task<Microsoft.UI.Xaml.Controls.ContentDialogResult> ShowAsync(Microsoft.UI.Xaml.Window window, Microsoft.UI.Xaml.Controls.ContentDialog dialog)
    {
        // GetValue creates the gate on the first dialog for a window; the weak table does not keep
        // a closed window alive through its gate.
        var gate = Gates.GetValue(window, _ => new SemaphoreSlim(1, 1));
        await gate.WaitAsync();
        try
        {
            // A ContentDialog needs the XamlRoot of the window it belongs to before ShowAsync, or
            // WinUI cannot place it.
            dialog.XamlRoot = window.Content.XamlRoot;
            // A style set by the caller is kept; only an unstyled dialog gets the app-wide
            // DefaultContentDialogStyle resource.
            if (dialog.Style is null) dialog.Style = (Microsoft.UI.Xaml.Style)Microsoft.UI.Xaml.Application.Current.Resources["DefaultContentDialogStyle"];
            if (window.Content is Microsoft.UI.Xaml.FrameworkElement root) dialog.RequestedTheme = root.ActualTheme;  // light/dark
            return await dialog.ShowAsync();
        }
        finally
        {
            // Released in finally so a dialog that throws still lets the next waiting caller
            // through.
            gate.Release();
        }
    }

    /// <summary>A yes/no question — <c>true</c> for Yes.</summary>
    public static async Task<bool> AskAsync(Microsoft.UI.Xaml.Window window, string title, string message)
    {
        var dialog = new Microsoft.UI.Xaml.Controls.ContentDialog
        {
            Title = title,
            Content = CreateMessageContent(message),
            PrimaryButtonText = "Sim",
            CloseButtonText = "Não",
            DefaultButton = Microsoft.UI.Xaml.Controls.ContentDialogButton.Primary,
        };
        // The No button and Escape both close with ContentDialogResult.None, so every result
        // except Primary counts as No.
        return await ShowAsync(window, dialog) == Microsoft.UI.Xaml.Controls.ContentDialogResult.Primary;
    }

    /// <summary>An information or error message. The text is bounded in a scrollable panel so a long message does not stretch the dialog.</summary>
    public static async Task ShowMessageAsync(Microsoft.UI.Xaml.Window window, string title, string message)
    {
        var dialog = new Microsoft.UI.Xaml.Controls.ContentDialog
        {
            Title = title,
            Content = CreateMessageContent(message),
            CloseButtonText = "Fechar",
            DefaultButton = Microsoft.UI.Xaml.Controls.ContentDialogButton.Close,
        };
        await ShowAsync(window, dialog);
    }

    /// <summary>
    /// MaxHeight 420 bounds the scroll area; wrapping keeps long lines inside the dialog width and
    /// selection lets the user copy an error text.
    /// </summary>
    private static Microsoft.UI.Xaml.Controls.ScrollViewer CreateMessageContent(string message) => new()
    {
        MaxHeight = 420,
        Content = new Microsoft.UI.Xaml.Controls.TextBlock
        {
            Text = message,
            TextWrapping = Microsoft.UI.Xaml.TextWrapping.Wrap,
            IsTextSelectionEnabled = true
        }
    };
}
