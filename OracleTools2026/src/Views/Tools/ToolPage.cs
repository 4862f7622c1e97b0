/*
 * Base of every tool page. It hands a navigation argument to a view model that takes one, and while
 * the page is loaded it attaches the view model to the window that shows it and keeps it active;
 * unloading deactivates it.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using OracleTools2026.Presentation;
using OracleTools2026.UI;
using OracleTools2026.ViewModels;

namespace OracleTools2026.Views.Tools;

public abstract partial class ToolPage : Page
{
    protected ToolPage()
    {
        Loaded += ToolPage_Loaded;
        Unloaded += (_, _) => ToolViewModel?.Deactivate();
    }

    /// <summary>The tool's view model, shared by the page's bindings and this base.</summary>
    public abstract ToolViewModelBase? ToolViewModel { get; }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        if (e.Parameter is string argument && ToolViewModel is IToolArgumentReceiver receiver)
        {
            receiver.SetToolArgument(argument);
        }
    }

    private async void ToolPage_Loaded(object sender, RoutedEventArgs e)
    {
        // The window is known only once the page has a XamlRoot, so the host is attached here.
        var window = App.GetService<WindowService>().FindWindow(XamlRoot);
        if (ToolViewModel is not { } viewModel || window is null)
        {
            return;
        }

        viewModel.AttachHost(new ToolHost(window));
        await viewModel.ActivateAsync();
    }
}
