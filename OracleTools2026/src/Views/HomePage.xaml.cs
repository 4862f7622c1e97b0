/*
 * Builds the home screen from the tool catalog grouped by group, keeps the connection bar in step
 * with the session, and opens tools or database details on request. The session's change event is
 * watched only while the page is loaded, and database details are fetched off the UI thread after
 * a login if no connection is active.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using OracleTools2026.Data;
using OracleTools2026.Models;
using OracleTools2026.UI;
using System.Reflection;

namespace OracleTools2026.Views;

public sealed partial class HomePage : Page
{
    private readonly IOracleSession _session = App.GetService<IOracleSession>();
    private readonly WindowService _windows = App.GetService<WindowService>();
    private readonly DatabaseObjectRepository _repository = App.GetService<DatabaseObjectRepository>();

    public HomePage()
    {
        InitializeComponent();
        // GroupBy keeps groups in the order their first tool appears in the catalog, so the page
        // follows catalog order.
        GroupsControl.ItemsSource = ToolCatalog.Tools
            .GroupBy(t => t.Group)
            .Select(g => new ToolGroup(g.Key, g.ToList()))
            .ToList();
        var version = Assembly.GetExecutingAssembly().GetName().Version;
        VersionText.Text = $"Versão {version?.ToString(3)}";
        // The handler is added on Loaded and removed on Unloaded, so each load holds one
        // subscription. The bar is refreshed first so it shows the current state before any event
        // arrives.
        Loaded += (_, _) =>
        {
            UpdateConnection();
            _session.ConnectionChanged += Session_ConnectionChanged;
        };
        Unloaded += (_, _) => _session.ConnectionChanged -= Session_ConnectionChanged;
    }

    /// <summary>
    /// This is static so the item template's x:Bind can call it with each tool's Command and
    /// Description.
    /// </summary>
    public static string GetToolTip(string command, string description) =>
        $"{description}\n\nLinha de comando: OracleTools2026.exe {command}";

    private void ToolGridView_ItemClick(object sender, ItemClickEventArgs e)
    {
        if (e.ClickedItem is ToolDefinition tool)
            _windows.MainWindow?.NavigateTo(tool, null);
    }

    private async void ConnectButton_Click(object sender, RoutedEventArgs e)
    {
        var window = _windows.FindWindow(XamlRoot);
        if (window is not null)
            await new ToolHost(window).ShowLoginAsync();
    }

    /// <summary>
    /// Abre um diálogo com informações do banco. Se não houver uma conexão ativa, pede o
    /// login antes de consultar.
    /// </summary>
    private async void DatabaseInfoButton_Click(object sender, RoutedEventArgs e)
    {
        var window = _windows.FindWindow(XamlRoot);
        if (window is null)
            return;
        var host = new ToolHost(window);
        // The login dialog opens only when no connection is active, and its result decides whether
        // to go on.
        var connected = _session.IsConnected || await host.ShowLoginAsync();
        if (!connected)
            return;

        // The button stays disabled until finally runs, which on error is after the message dialog
        // closes, so a second query can't start meanwhile.
        DatabaseInfoButton.IsEnabled = false;
        DatabaseInfoProgress.IsActive = true;
        IReadOnlyList<DatabaseProperty> details;
        try
        {
            // Task.Run keeps any synchronous part of the query off the UI thread.
            details = await Task.Run(() => _repository.GetDatabaseDetailsAsync());
        }
        catch (Exception exception)
        {
            await host.ShowMessageAsync("Informações do banco de dados", $"Não foi possível buscar as informações do banco:\n{exception.Message}");
            return;
        }
        finally
        {
            DatabaseInfoButton.IsEnabled = true;
            DatabaseInfoProgress.IsActive = false;
        }
        await host.ShowDatabaseInfoAsync(details);
    }

    private void Session_ConnectionChanged(object? sender, EventArgs e)
    {
        // TryEnqueue runs the update on the page's UI thread, which the controls need, whatever
        // thread raised the event.
        DispatcherQueue.TryEnqueue(UpdateConnection);
    }

    private void UpdateConnection()
    {
        var connection = _session.Current;
        // A null connection counts as not connected.
        if (connection?.IsComplete == true)
        {
            ConnectionInfoBar.Severity = InfoBarSeverity.Success;
            ConnectionInfoBar.Title = "Conectado";
            ConnectionInfoBar.Message = connection.DisplayName;
        }
        else
        {
            ConnectionInfoBar.Severity = InfoBarSeverity.Informational;
            ConnectionInfoBar.Title = "Não conectado";
            ConnectionInfoBar.Message = "As ferramentas pedem o login quando precisarem do banco.";
        }
    }
}
