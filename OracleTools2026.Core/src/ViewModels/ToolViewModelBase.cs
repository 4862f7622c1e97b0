/*
 * Base view model for tool screens. It follows the session's connection to keep ServerInfo and
 * Title current. Long work goes through RunAsync, which asks for login if needed, owns one
 * cancellation source, drives busy, progress and status text, and turns failures into error
 * notices. ActivateAsync subscribes to connection changes and Deactivate unsubscribes. A change
 * that arrives while an operation runs is held until RunAsync finishes. AttachHost must be called
 * before any member that uses Host, or Host throws InvalidOperationException.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OracleTools2026.Data;
using OracleTools2026.Models;
using OracleTools2026.Presentation;

namespace OracleTools2026.ViewModels;

public abstract partial class ToolViewModelBase : ObservableObject
{
    protected const string ReadyText = "Pronto";
    private const string CanceledText = "Operação cancelada";
    private const string NotConnectedText = "NÃO CONECTADO";
    /// <summary>
    /// Captured at construction so that connection events raised on other threads can be posted
    /// back; it is null when the object is built without a synchronization context.
    /// </summary>
    private readonly SynchronizationContext? _uiContext;
    private IToolHost? _host;
    /// <summary>
    /// Non-null only while RunAsync runs an operation; Cancel and Deactivate signal it.
    /// </summary>
    private CancellationTokenSource? _operationCancellation;
    /// <summary>
    /// Marks a connection change that arrived while busy, so RunAsync can replay
    /// OnConnectionChangedAsync after the operation ends.
    /// </summary>
    private bool _connectionChangedWhileBusy;
    private bool _activated;
    /// <summary>
    /// Filled on the first RefreshCommands call and reused afterwards, so reflection runs once per
    /// instance.
    /// </summary>
    private IReadOnlyList<IRelayCommand>? _commands;

    protected ToolViewModelBase(ToolServices services, string toolTitle)
    {
        Services = services;
        ToolTitle = toolTitle;
        _uiContext = SynchronizationContext.Current;
        Title = toolTitle + " - " + NotConnectedText;
        ServerInfo = NotConnectedText;
        StatusText = ReadyText;
        ProgressMaximum = 1;
        NoticeMessage = "";
    }

    public string ToolTitle { get; }

    [ObservableProperty]
    public partial string Title { get; private set; }

    [ObservableProperty]
    public partial string ServerInfo { get; private set; }

    [NotifyPropertyChangedFor(nameof(IsIdle))]
    [ObservableProperty]
    public partial bool IsBusy { get; private set; }

    public bool IsIdle => !IsBusy;

    [ObservableProperty]
    public partial string StatusText { get; set; }

    [ObservableProperty]
    public partial bool IsProgressIndeterminate { get; private set; }

    [ObservableProperty]
    public partial double ProgressValue { get; private set; }

    [ObservableProperty]
    public partial double ProgressMaximum { get; private set; }

    [ObservableProperty]
    public partial bool IsNoticeOpen { get; set; }

    [ObservableProperty]
    public partial NoticeKind NoticeKind { get; private set; }

    [ObservableProperty]
    public partial string NoticeMessage { get; private set; }

    protected ToolServices Services { get; }
    protected IOracleSession Session => Services.Session;
    protected IClipboardService Clipboard => Services.Clipboard;
    protected IToolHost Host => _host ?? throw new InvalidOperationException("A tela não foi associada a uma janela.");
    protected bool IsActivated => _activated;

    public void AttachHost(IToolHost host)
    {
        _host = host;
    }

    public async Task ActivateAsync()
    {
        // Repeated calls return here, so the handler is never subscribed twice.
        if (_activated)
        {
            return;
        }
        _activated = true;
        Session.ConnectionChanged += Session_ConnectionChanged;
        await RefreshTitleAsync();
        await OnActivatedAsync();
    }

    public void Deactivate()
    {
        // Cancels a running operation even when the screen is not activated.
        _operationCancellation?.Cancel();
        if (_activated)
        {
            Session.ConnectionChanged -= Session_ConnectionChanged;
            _activated = false;
        }
        OnDeactivated();
    }

    protected virtual Task OnActivatedAsync() => Task.CompletedTask;

    protected virtual void OnDeactivated()
    {
    }

    protected virtual Task OnConnectionChangedAsync() => Task.CompletedTask;

    protected void RefreshCommands()
    {
        foreach (var command in _commands ??= FindCommands())
        {
            command.NotifyCanExecuteChanged();
        }
    }

    private IReadOnlyList<IRelayCommand> FindCommands()
    {
        // Collects public, non-indexed instance properties of an IRelayCommand type, including
        // those of derived classes because GetType returns the runtime type; properties holding
        // null are dropped by OfType.
        return GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)
            .Where(p => typeof(IRelayCommand).IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0)
            .Select(p => p.GetValue(this))
            .OfType<IRelayCommand>()
            .ToList();
    }

    private void Session_ConnectionChanged(object? sender, EventArgs e)
    {
        // When the event is raised off the captured context, the handler re-posts itself there and
        // returns, so the property updates below run on that context.
        if (_uiContext is not null && !ReferenceEquals(SynchronizationContext.Current, _uiContext))
        {
            _uiContext.Post(_ => Session_ConnectionChanged(sender, e), null);
            return;
        }
        _ = HandleConnectionChangedAsync();
    }

    private async Task HandleConnectionChangedAsync()
    {
        if (!_activated)
        {
            return;
        }
        // Screen reload is deferred while an operation runs, but the title is still refreshed
        // right away.
        if (IsBusy)
        {
            _connectionChangedWhileBusy = true;
        }
        else
        {
            await OnConnectionChangedAsync();
        }
        await RefreshTitleAsync();
    }

    private async Task RefreshTitleAsync()
    {
        if (!Session.IsConnected)
        {
            ServerInfo = NotConnectedText;
        }
        else
        {
            try
            {
                // The lookup runs on the thread pool; if it throws, the session's display name is
                // shown instead, or an empty string when there is no current session.
                ServerInfo = await Task.Run(() => Services.Repository.GetServerInfoAsync());
            }
            catch (Exception)
            {
                ServerInfo = Session.Current?.DisplayName ?? "";
            }
        }
        Title = ToolTitle + " - " + ServerInfo;
    }

    protected Task<bool> ShowLoginAsync() => Host.ShowLoginAsync();

    /// <summary>
    /// Returns true at once when already connected; otherwise it returns the result of the login
    /// dialog.
    /// </summary>
    protected async Task<bool> EnsureConnectedAsync()
    {
        var connected = Session.IsConnected;
        if (!connected)
        {
            connected = await ShowLoginAsync();
        }
        return connected;
    }

    [RelayCommand(CanExecute = nameof(IsIdle))]
    private Task ConnectAsync() => OnConnectRequestedAsync();

    protected virtual async Task OnConnectRequestedAsync()
    {
        _ = await ShowLoginAsync();
    }

    [RelayCommand(CanExecute = nameof(IsIdle))]
    private async Task ShowServerInfoAsync()
    {
        IReadOnlyList<DatabaseProperty> details = [];
        // The details are shown only when the operation finished without cancellation or error.
        if (await RunAsync("Buscando informações do banco", async (_, ct) =>
        {
            details = await Task.Run(() => Services.Repository.GetDatabaseDetailsAsync(ct), ct);
        }))
        {
            await Host.ShowDatabaseInfoAsync(details);
        }
    }

    [RelayCommand(CanExecute = nameof(IsBusy))]
    private void Cancel()
    {
        var cancellation = _operationCancellation;
        if (cancellation is not null)
        {
            cancellation.Cancel();
            StatusText = "Cancelando...";
        }
    }

    protected async Task<bool> RunAsync(
        string description,
        Func<IProgress<ProgressInfo>, CancellationToken, Task> operation,
        bool requiresConnection = true)
    {
        // IsBusy is checked again after the login dialog, because another operation may have
        // started while the dialog was open.
        if (IsBusy || requiresConnection && !await EnsureConnectedAsync() || IsBusy)
        {
            return false;
        }

        using var cancellation = new CancellationTokenSource();
        try
        {
            _operationCancellation = cancellation;
            SetBusy(true, description);
            var progress = new Progress<ProgressInfo>(p =>
            {
                // Ignores progress reports that are delivered after the operation ended and the
                // field was reset.
                if (_operationCancellation is null)
                {
                    return;
                }
                IsProgressIndeterminate = false;
                // Total is clamped to at least 1, and Current to the maximum: Total 0 gives a
                // maximum of 1, and Current 5 with Total 3 gives a value of 3.
                ProgressMaximum = Math.Max(1, p.Total);
                ProgressValue = Math.Min(p.Current, ProgressMaximum);
                StatusText = $"{p.Current} de {p.Total} - {p.Message}";
            });
            await operation(progress, cancellation.Token);
            return true;
        }
        catch (OperationCanceledException)
        {
            // SetBusy in the finally block keeps this text instead of replacing it with ReadyText.
            StatusText = CanceledText;
            return false;
        }
        catch (Exception exception)
        {
            ShowError(exception.Message);
            return false;
        }
        finally
        {
            _operationCancellation = null;
            SetBusy(false, null);
            // Replays a deferred connection change by posting it to the UI context after the busy
            // state is cleared, so the handler runs with IsBusy false.
            if (_connectionChangedWhileBusy && _activated)
            {
                _connectionChangedWhileBusy = false;
                _uiContext?.Post(_ => _ = OnConnectionChangedAsync(), null);
            }
        }
    }

    private void SetBusy(bool busy, string? description)
    {
        IsProgressIndeterminate = busy;
        ProgressValue = 0;
        if (busy)
        {
            StatusText = description ?? "";
        }
        else if (StatusText != CanceledText)
        {
            StatusText = ReadyText;
        }
        // Set last so that OnIsBusyChanged refreshes command states after the status and progress
        // values are updated.
        IsBusy = busy;
    }

    protected Task<bool> AskAsync(string message) => Host.AskAsync(ToolTitle, message);

    protected Task ShowMessageAsync(string title, string message) => Host.ShowMessageAsync(title, message);

    protected void ShowInfo(string message) => ShowNotice(NoticeKind.Informational, message);

    protected void ShowSuccess(string message) => ShowNotice(NoticeKind.Success, message);

    protected void ShowWarning(string message) => ShowNotice(NoticeKind.Warning, message);

    protected void ShowError(string message) => ShowNotice(NoticeKind.Error, message);

    protected void HideNotice() => IsNoticeOpen = false;

    private void ShowNotice(NoticeKind kind, string message)
    {
        // Closing first makes IsNoticeOpen change again, so a notice that is already open raises a
        // fresh change for the new message.
        IsNoticeOpen = false;
        NoticeKind = kind;
        NoticeMessage = message;
        IsNoticeOpen = true;
    }

    protected static string Now() => DateTime.Now.ToString("HH:mm:ss");

    /// <summary>
    /// Keeps the CanExecute state of Connect, ShowServerInfo, Cancel and any derived-class commands
    /// in step with IsBusy.
    /// </summary>
    partial void OnIsBusyChanged(bool value) => RefreshCommands();
}
