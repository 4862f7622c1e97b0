/*
 * Builds a dependency-injection host when the app is constructed. At launch it either shows the
 * main window or, when the first command-line argument names a known tool, opens that tool window
 * directly. Before opening it, the tool window optionally logs in using the second to fourth
 * arguments. A failed login does not stop the window from opening; the error text is shown inside
 * it instead. Unhandled UI exceptions are marked handled and reported in the active window, and
 * unobserved task exceptions are silenced.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.UI.Xaml;
using OracleTools2026.Data;
using OracleTools2026.Models;
using OracleTools2026.Presentation;
using OracleTools2026.Services;
using OracleTools2026.Settings;
using OracleTools2026.UI;
using OracleTools2026.ViewModels;
using OracleTools2026.ViewModels.Dialogs;
using OracleTools2026.ViewModels.DatabaseLinks;
using OracleTools2026.ViewModels.ExtractDdl;
using OracleTools2026.ViewModels.ExtractUser;
using OracleTools2026.ViewModels.LockMonitor;
using OracleTools2026.ViewModels.Preferences;
using OracleTools2026.ViewModels.SchedulerJobs;
using OracleTools2026.ViewModels.Sessions;
using OracleTools2026.ViewModels.UserDetails;

namespace OracleTools2026;

public partial class App : Application
{
    /// <summary>
    /// Owns every registered service for the app's lifetime; Services and GetService reach it
    /// through Application.Current, so they work only after this constructor has assigned it.
    /// </summary>
    private readonly IHost _host;

    public App()
    {
        InitializeComponent();
        // The host is built before the exception handler is attached, because
        // App_UnhandledException resolves WindowService from it.
        _host = CreateHost();
        UnhandledException += App_UnhandledException;
        // Marks faulted tasks that nobody awaited as observed, such as the discarded task started
        // in App_UnhandledException, so their exceptions are dropped.
        TaskScheduler.UnobservedTaskException += (_, e) => e.SetObserved();
    }

    /// <summary>
    /// Relies on Current being this App instance.
    /// </summary>
    public static IServiceProvider Services => ((App)Current)._host.Services;

    public static T GetService<T>() where T : notnull => Services.GetRequiredService<T>();

    protected override async void OnLaunched(LaunchActivatedEventArgs args)
    {
        var windows = GetService<WindowService>();
        var raw = Environment.GetCommandLineArgs();
        // Skip(1) drops the executable path, so commandLine[0] is the tool command; for example
        // "sessoes" matches SESSOES because Find trims the command and ignores case.
        var commandLine = raw.Skip(1).ToArray();
        var argumentTool = commandLine.Length > 0 ? ToolCatalog.Find(commandLine[0]) : null;

        // An absent or unknown command falls back to the main window, and any other arguments are
        // ignored.
        if (argumentTool is null)
        {
            windows.ShowMainWindow();
            return;
        }

        // The login runs before the window opens, so a successful connection is already in place
        // when the tool starts.
        var connectionError = await TryConnectFromArgumentsAsync(
            GetService<IOracleSession>(), commandLine);
        // The optional fifth argument is passed through unchanged, or null when fewer than five
        // arguments were given.
        var window = windows.OpenToolWindow(
            argumentTool, commandLine.Length > 4 ? commandLine[4] : null);

        if (connectionError is not null)
        {
            await window.ShowMessageWhenReadyAsync("Oracle Tools 2026", connectionError);
        }
    }

    private static async Task<string?> TryConnectFromArgumentsAsync(IOracleSession session, string[] args)
    {
        // Fewer than four arguments means no login was requested; for example, plain "DBLINKS"
        // opens the tool without connecting.
        if (args.Length < 4) return null;
        var (user, privilege) = ConnectionInfo.SplitUser(args[1]);
        var connection = new ConnectionInfo(user, args[2].Trim(), args[3].Trim(), privilege);
        // An incomplete connection is skipped silently and returns null, the same result as
        // success.
        if (!connection.IsComplete) return null;
        try
        {
            // Task.Run keeps the connect call off the UI thread.
            await Task.Run(() => session.ConnectAsync(connection));
            return null;
        }
        catch (Exception ex)
        {
            // The user-facing message (in Portuguese) combines the connection's display name with
            // the exception text.
            return $"Não foi possível conectar em {connection.DisplayName}:\n{ex.Message}";
        }
    }

    private void App_UnhandledException(object sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
    {
        // Setting Handled keeps the app running, and the message, taken from e.Message when
        // Exception is null, is shown without awaiting.
        e.Handled = true;
        _ = GetService<WindowService>().ShowErrorInActiveWindowAsync(e.Exception?.Message ?? e.Message);
    }

    private static IHost CreateHost()
    {
        var builder = Host.CreateApplicationBuilder();
        var services = builder.Services;

        // Configuração e persistência por usuário
        services.AddSingleton<IAppSettings, RegistryAppSettings>();
        services.AddSingleton<ISavedConnectionStore, SavedConnectionStore>();
        services.AddSingleton<ISavedDirectoryConnectionStore, SavedDirectoryConnectionStore>();

        // Dados
        services.AddSingleton<IOracleSession, OracleSession>();
        services.AddSingleton<DatabaseObjectRepository>();
        services.AddSingleton<DatabaseUserRepository>();
        services.AddSingleton<UserScriptGenerator>();
        services.AddSingleton<DdlExtractor>();
        services.AddSingleton<InvalidObjectRecompiler>();
        services.AddSingleton<ScriptRunner>();
        services.AddSingleton<SessionRepository>();
        services.AddSingleton<SchedulerJobRepository>();
        services.AddSingleton<DatabaseLinkRepository>();

        // Serviços de UI e integração
        services.AddSingleton<DdlOutputService>();
        services.AddSingleton<LockScriptStore>();
        services.AddSingleton<RealNameDirectory>();
        services.AddSingleton<ActiveDirectoryService>();
        services.AddSingleton<ToolLauncher>();
        services.AddSingleton<WindowService>();
        services.AddSingleton<IClipboardService, UI.ClipboardService>();
        services.AddSingleton<IToolNavigator, ToolNavigator>();

        // ViewModels
        services.AddSingleton<ToolServices>();
        services.AddTransient<ExtractDdlViewModel>();
        services.AddTransient<ExtractUserViewModel>();
        services.AddTransient<UserDetailsViewModel>();
        services.AddTransient<LockMonitorViewModel>();
        services.AddTransient<SessionsViewModel>();
        services.AddTransient<SchedulerJobsViewModel>();
        services.AddTransient<DatabaseLinksViewModel>();
        services.AddTransient<LoginViewModel>();
        services.AddTransient<DirectoryLoginViewModel>();
        services.AddTransient<SettingsViewModel>();

        return builder.Build();
    }
}
