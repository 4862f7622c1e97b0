/*
 * A window of its own for one tool, opened from the command line or from the main window's menu.
 * It shows the tool's page with the argument it was opened with, takes its title from the page's
 * view model ("tool - server"), and can show a message once its content is on screen.
 */
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using OracleTools2026.Models;
using OracleTools2026.UI;
using OracleTools2026.Views.Tools;

namespace OracleTools2026.Views;

public sealed partial class ToolWindow
{
    public ToolWindow(ToolDefinition tool, string? argument)
    {
        InitializeComponent();
        WindowSetup.Apply(this, AppTitleBar, 1200, 760, 800, 500);
        ContentFrame.Navigate(tool.PageType, argument);
        if (ContentFrame.Content is ToolPage { ToolViewModel: { } viewModel })
        {
            ShowTitle(viewModel.Title);
            viewModel.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(viewModel.Title)) ShowTitle(viewModel.Title);
            };
        }
    }

    private void ShowTitle(string title)
    {
        Title = title;
        AppTitleBar.Title = title;
    }

    /// <summary>Shows the message once the window's content has loaded, since a dialog needs its XamlRoot.</summary>
    public async Task ShowMessageWhenReadyAsync(string title, string message)
    {
        if (Content is FrameworkElement { IsLoaded: false } root)
        {
            var loaded = new TaskCompletionSource();
            root.Loaded += (_, _) => loaded.TrySetResult();
            await loaded.Task;
        }

        await DialogService.ShowMessageAsync(this, title, message);
    }
}
