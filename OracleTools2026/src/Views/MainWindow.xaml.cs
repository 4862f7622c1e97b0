/*
 * Hosts the tool catalog in a side menu and shows the chosen tool's page in the content frame.
 * BuildMenu adds a home item, then one header per tool group followed by that group's tools, each
 * tagged with its command. Selecting an item resolves the tag to a page and navigates, while
 * NavigateTo selects an item quietly and passes a launch argument to the page. Connection changes
 * in the shared session refresh the status bar on the UI thread. Closing is held back while tool
 * windows are open, until the user agrees to close them all.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Animation;
using OracleTools2026.Data;
using OracleTools2026.Models;
using OracleTools2026.Services;
using OracleTools2026.UI;
using OracleTools2026.Views.Dialogs;

namespace OracleTools2026.Views;

/// <summary>
/// Janela única com menu lateral no estilo Fluent (NavigationView) e área de
/// conteúdo.  Cada ferramenta navega para sua própria página dentro do frame.
/// </summary>
public sealed partial class MainWindow
{
    /// <summary>
    /// Tag of the home item, checked before the tag is looked up as a tool command.
    /// </summary>
    private const string HomeTag = "home";

    private readonly IOracleSession _session =
        App.GetService<IOracleSession>();

    private readonly WindowService _windows =
        App.GetService<WindowService>();

    private readonly ToolHost _host;

    /// <summary>
    /// Set while NavigateTo changes the selection, so the selection handler does not navigate
    /// without the argument.
    /// </summary>
    private bool _suppressNavigation;
    /// <summary>
    /// Once the user has agreed to close, this lets the second Closing event pass without asking
    /// again.
    /// </summary>
    private bool _closeConfirmed;

    public MainWindow()
    {
        InitializeComponent();

        WindowSetup.Apply(this, AppTitleBar, 1280, 800, 900, 560);

        _host = new ToolHost(this);

        // The menu must be built before the constructor selects MenuItems[0], which relies on the
        // home item being added first.
        BuildMenu();
        UpdateConnectionText();

        _session.ConnectionChanged += Session_ConnectionChanged;
        AppWindow.Closing += AppWindow_Closing;
        // Unsubscribes on Closed so that later session changes no longer reach a closed window.
        Closed += (_, _) => _session.ConnectionChanged -= Session_ConnectionChanged;

        // Renomeia o item de configurações do menu lateral.
        NavView.Loaded += (_, _) =>
        {
            // SettingsItem is only read after Loaded, so the rename waits for that event.
            if (NavView.SettingsItem is NavigationViewItem settingsItem)
            {
                settingsItem.Content = "Parâmetros";
            }
        };

        // Garante que alguma página esteja visível ao abrir.
        NavView.SelectedItem = NavView.MenuItems[0];
    }

    /// <summary>Navega até a ferramenta (usado ao abrir por linha de comando).</summary>
    public void NavigateTo(ToolDefinition tool, string? argument = null)
    {
        _suppressNavigation = true;
        try
        {
            // FindMenuItem returns null when no menu item carries this command.
            NavView.SelectedItem = FindMenuItem(tool.Command);
        }
        finally
        {
            _suppressNavigation = false;
        }

        // A non-null argument always navigates, even to the page already shown, so the page
        // receives the argument.
        Navigate(tool.PageType, argument);
    }

    /// <summary>Abre a ferramenta em uma janela própria (outros monitores).</summary>
    public void OpenInNewWindow(ToolDefinition tool)
    {
        _windows.OpenToolWindow(tool, null);
    }

    /// <summary>Constrói o menu lateral a partir do catálogo de ferramentas.</summary>
    private void BuildMenu()
    {
        NavView.MenuItems.Add(new NavigationViewItem
        {
            Content = "Início",
            Tag = HomeTag,
            Icon = new FontIcon { Glyph = "\uE80F" }
        });

        // GroupBy keeps the order in which groups and tools first appear in the catalog, so the
        // menu follows the catalog order.
        foreach (var group in ToolCatalog.Tools.GroupBy(t => t.Group))
        {
            NavView.MenuItems.Add(new NavigationViewItemHeader { Content = group.Key });

            foreach (var tool in group)
            {
                var item = new NavigationViewItem
                {
                    Content = tool.Title,
                    Tag = tool.Command,
                    Icon = new FontIcon { Glyph = tool.Glyph }
                };

                ToolTipService.SetToolTip(item, tool.Description +
                    "\n\nLinha de comando: OracleTools2026.exe " + tool.Command);

                var openInWindow = new MenuFlyoutItem
                {
                    Text = "Abrir em nova janela",
                    Icon = new FontIcon { Glyph = "\uE8A7" }
                };
                // The foreach variable is a fresh variable on each pass, so each flyout opens its
                // own tool.
                openInWindow.Click += (_, _) => OpenInNewWindow(tool);

                item.ContextFlyout = new MenuFlyout
                {
                    Items = { openInWindow }
                };

                NavView.MenuItems.Add(item);
            }
        }
    }

    private NavigationViewItem? FindMenuItem(string tag)
    {
        // Headers are skipped because only NavigationViewItem is matched, and tags compare
        // ignoring case, so "sessoes" finds the item tagged "SESSOES".
        return NavView.MenuItems.OfType<NavigationViewItem>()
            .FirstOrDefault(i => tag.Equals(i.Tag as string, StringComparison.OrdinalIgnoreCase));
    }

    private void NavView_SelectionChanged(NavigationView sender, NavigationViewSelectionChangedEventArgs args)
    {
        // NavigateTo is selecting the item and will navigate itself with its argument.
        if (_suppressNavigation)
        {
            return;
        }

        // The Settings item is checked first because it carries no string tag.
        if (args.IsSettingsSelected)
        {
            Navigate(typeof(SettingsPage));
            return;
        }

        if (args.SelectedItem is NavigationViewItem { Tag: string tag })
        {
            if (tag == HomeTag)
            {
                Navigate(typeof(HomePage));
                return;
            }

            // A tag with no catalog entry leaves the current page in place.
            var tool = ToolCatalog.Find(tag);
            if (tool is not null)
            {
                Navigate(tool.PageType);
            }
        }
    }

    /// <summary>Item de rodapé (About) — abre como diálogo, sem página própria.</summary>
    private async void NavView_ItemInvoked(
        NavigationView sender, NavigationViewItemInvokedEventArgs args)
    {
        // AboutItem does not select on invoke, so no SelectionChanged event fires for it and the
        // dialog opens from here.
        if (args.InvokedItemContainer == AboutItem)
        {
            await ShowAboutAsync();
        }
    }

    private async void AboutAccelerator_Invoked(
        KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        // Marks the key as handled so it is not processed further.
        args.Handled = true;
        await ShowAboutAsync();
    }

    private Task ShowAboutAsync() =>
        DialogService.ShowAsync(this, new AboutDialog());

    private void Navigate(Type pageType, string? argument = null)
    {
        // For example, picking the current tool from the menu again passes a null argument and
        // returns here, so the page is not reloaded.
        if (ContentFrame.CurrentSourcePageType == pageType && argument is null)
        {
            // Já está na página.
            return;
        }

        ContentFrame.Navigate(pageType, argument,
            new EntranceNavigationTransitionInfo());
    }

    private void AppTitleBar_PaneToggleRequested(TitleBar sender, object args)
    {
        NavView.IsPaneOpen = !NavView.IsPaneOpen;
    }

    private async void ConnectButton_Click(object sender, RoutedEventArgs e)
    {
        await _host.ShowLoginAsync();
    }

    private async void ConnectAccelerator_Invoked(
        KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        args.Handled = true;
        await _host.ShowLoginAsync();
    }

    private void NewInstanceButton_Click(object sender, RoutedEventArgs e)
    {
        LaunchNewInstance();
    }

    private void NewInstanceAccelerator_Invoked(
        KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        args.Handled = true;
        LaunchNewInstance();
    }

    /// <summary>
    /// Errors from the launcher are shown in a message box instead of leaving the async void
    /// method.
    /// </summary>
    private async void LaunchNewInstance()
    {
        try
        {
            App.GetService<ToolLauncher>().LaunchNewInstance();
        }
        catch (Exception ex)
        {
            await DialogService.ShowMessageAsync(this, "Oracle Tools 2026",
                $"Não foi possível abrir uma nova instância:\n{ex.Message}");
        }
    }

    private void Session_ConnectionChanged(object? sender, EventArgs e)
    {
        // The event may be raised off the UI thread, so the update is queued on this window's
        // dispatcher.
        DispatcherQueue.TryEnqueue(UpdateConnectionText);
    }

    private void UpdateConnectionText()
    {
        // A null Current or a connection that is not complete counts as not connected.
        var connected = _session.Current is { IsComplete: true };
        ConnectionText.Text = connected ? _session.Current!.DisplayName : "Não conectado";
        ConnectionIcon.Glyph = connected ? "\uE703" : "\uE7BA";
    }

    /// <summary>
    /// Sair do aplicativo pela janela principal confirma se ainda há janelas de
    /// ferramenta abertas.
    /// </summary>
    private async void AppWindow_Closing(AppWindow sender, AppWindowClosingEventArgs args)
    {
        // With no tool windows open, or after confirmation, the window closes without asking.
        var open = _windows.ToolWindows.Count;
        if (_closeConfirmed || open == 0)
        {
            return;
        }

        // Cancel must be set before the first await, because the Closing event reads it once the
        // handler yields.
        args.Cancel = true;

        if (await DialogService.AskAsync(this, "Oracle Tools 2026",
                $"Há {open} ferramenta(s) aberta(s) em outras janelas. Fechar todas e sair?"))
        {
            // Close raises Closing again, and the flag lets that second call through.
            _closeConfirmed = true;
            _windows.CloseToolWindows();
            Close();
        }
    }
}
