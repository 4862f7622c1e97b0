/*
 * Repeatedly runs one of two lock-detection scripts against the connected database and shows each
 * result in a grid. When rows are found it can bring the window to the front and beep. One
 * CancellationTokenSource field marks the running loop: every start first stops the previous loop,
 * and Stop, deactivation or a connect request cancel it. Each query runs on the thread pool, and
 * the code after each await resumes on the caller's context.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OracleTools2026.Data;
using OracleTools2026.Formatting;
using OracleTools2026.Models;
using OracleTools2026.Services;

namespace OracleTools2026.ViewModels.LockMonitor;

public sealed partial class LockMonitorViewModel : ToolViewModelBase
{
    private readonly ScriptRunner _scriptRunner;
    private readonly LockScriptStore _scripts;
    /// <summary>
    /// This is non-null exactly while a loop is running, and UpdateMonitorState derives
    /// IsMonitoring from it.
    /// </summary>
    private CancellationTokenSource? _monitorCancellation;
    /// <summary>
    /// Zero-based, and -1 until the first start; MonitorStateText shows it plus one.
    /// </summary>
    private int _activeScriptIndex = -1;
    /// <summary>
    /// Counts the stops. A start that is still waiting for the login or its script when another
    /// start, Stop or deactivation comes sees the count change and never begins its loop.
    /// </summary>
    private int _stopCount;

    public ItemList<QueryRow> Rows { get; } = new();
    [ObservableProperty] public partial IReadOnlyList<string> Columns { get; private set; }
    [ObservableProperty] public partial double IntervalSeconds { get; set; }
    [ObservableProperty] public partial bool NotifyWhenFound { get; set; }
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(StopCommand))] public partial bool IsMonitoring { get; private set; }
    [ObservableProperty] public partial string MonitorStateText { get; private set; }
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(StartScript1Command))]
    public partial bool IsScript1Available { get; private set; }
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(StartScript2Command))]
    public partial bool IsScript2Available { get; private set; }

    public LockMonitorViewModel(ToolServices services, ScriptRunner scriptRunner, LockScriptStore scripts)
        : base(services, "Procura Lock no banco")
    {
        _scriptRunner = scriptRunner;
        _scripts = scripts;
        Columns = [];
        IntervalSeconds = 5;
        NotifyWhenFound = true;
        MonitorStateText = "Parado";
    }

    protected override Task OnActivatedAsync()
    {
        UpdateScriptAvailability();
        if (!IsScript1Available && !IsScript2Available)
        {
            ShowError(
                "Nenhum script de lock encontrado. Procurando por " +
                string.Join(" e ", LockScriptStore.FileNames) +
                " nas pastas:\n\n" +
                string.Join("\n", AppFiles.SearchFolders));
        }

        return Task.CompletedTask;
    }

    protected override Task OnConnectionChangedAsync()
    {
        Rows.Clear();
        return Task.CompletedTask;
    }

    protected override void OnDeactivated() => StopMonitoring();

    protected override async Task OnConnectRequestedAsync()
    {
        StopMonitoring();
        await ShowLoginAsync();
    }

    /// <summary>
    /// Concurrent executions let a second start be issued while an earlier start is still inside
    /// its endless loop; the new call cancels the old loop rather than being blocked.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsScript1Available), AllowConcurrentExecutions = true)]
    private Task StartScript1Async() => StartMonitoringAsync(0);

    [RelayCommand(CanExecute = nameof(IsScript2Available), AllowConcurrentExecutions = true)]
    private Task StartScript2Async() => StartMonitoringAsync(1);

    [RelayCommand(CanExecute = nameof(IsMonitoring))]
    private void Stop() => StopMonitoring();

    [RelayCommand]
    private async Task CopyScriptAsync(int scriptIndex)
    {
        try
        {
            string script = await _scripts.LoadAsync(scriptIndex);
            if (!string.IsNullOrEmpty(script))
            {
                Clipboard.SetText(script);
                ShowInfo("Script na área de transferência.");
            }
        }
        catch (Exception ex)
        {
            ShowError(ex.Message);
        }
    }

    [RelayCommand]
    private void OpenScriptsFolder()
    {
        try
        {
            AppFiles.OpenUserDataFolder();
        }
        catch (Exception ex)
        {
            ShowError("Erro ao abrir a pasta " + AppFiles.UserDataFolder + ":\n" + ex.Message);
        }
    }

    private async Task StartMonitoringAsync(int scriptIndex)
    {
        // Stopping first keeps a single loop polling at a time.
        StopMonitoring();
        int stopCount = _stopCount;
        if (!await EnsureConnectedAsync())
        {
            return;
        }

        string script;
        try
        {
            script = await _scripts.LoadAsync(scriptIndex);
        }
        catch (Exception ex)
        {
            ShowError("Erro ao ler o script " + LockScriptStore.FileNames[scriptIndex] + ":\n" + ex.Message);
            return;
        }

        if (string.IsNullOrWhiteSpace(script))
        {
            ShowError("Script " + LockScriptStore.FileNames[scriptIndex] + " não encontrado ou vazio.");
            UpdateScriptAvailability();
            return;
        }

        if (stopCount != _stopCount)
        {
            return;
        }

        // The source is disposed when this method returns, which is after the finally block has
        // released the field.
        using var cancellation = new CancellationTokenSource();
        _monitorCancellation = cancellation;
        _activeScriptIndex = scriptIndex;
        UpdateMonitorState();
        try
        {
            while (true)
            {
                await SearchLocksAsync(script, cancellation.Token);
                // The interval is read on every pass, so an edit takes effect at the next wait. It
                // is clamped to between 1 and 3600 seconds, and NaN falls back to 5. For example,
                // 0.2 becomes 1 second and 7200 becomes 3600.
                await Task.Delay(TimeSpan.FromSeconds(
                    Math.Clamp(double.IsNaN(IntervalSeconds) ? 5 : IntervalSeconds, 1, 3600)), cancellation.Token);
            }
        }
        catch (OperationCanceledException)
        {
        }
        finally
        {
            // A newer loop may already own the field. Only the owning loop clears it, so a
            // cancelled old loop cannot mark the new one as stopped.
            if (ReferenceEquals(_monitorCancellation, cancellation))
            {
                _monitorCancellation = null;
                UpdateMonitorState();
            }
        }
    }

    private void StopMonitoring()
    {
        _stopCount++;
        CancellationTokenSource? cancellation = _monitorCancellation;
        if (cancellation is not null)
        {
            _monitorCancellation = null;
            // Cancelling ends the pending delay or query. Because the field is already null, that
            // loop's finally leaves the state alone.
            cancellation.Cancel();
        }

        UpdateMonitorState();
    }

    private async Task SearchLocksAsync(string script, CancellationToken cancellationToken)
    {
        StatusText = "Procurando...";
        try
        {
            QueryResult result = await Task.Run(
                () => _scriptRunner.ExecuteQueryAsync(script, cancellationToken), cancellationToken);
            ShowResult(result);
            StatusText = $"Última verificação às {Now()} - {result.Rows.Count} linha(s) encontrada(s)";
            if (NotifyWhenFound && result.Rows.Count > 0)
            {
                Host.BringToFront();
                SystemSound.Beep();
            }
        }
        catch (Exception) when (cancellationToken.IsCancellationRequested)
        {
            throw new OperationCanceledException(cancellationToken);
        }
        catch (Exception ex)
        {
            StatusText = "Erro na verificação às " + Now();
            ShowError("Erro ao buscar lock de banco:\n\n" + ex.Message);
        }
    }

    private void ShowResult(QueryResult result)
    {
        // Columns are replaced only when the names or their order differ, so repeated runs of the
        // same script keep the existing grid layout.
        if (!Columns.SequenceEqual(result.Columns))
        {
            Rows.Clear();
            Columns = result.Columns.ToList();
        }

        // Each row keeps its raw values together with their display strings, in column order.
        Rows.Reset(result.Rows.Select(
            row => new QueryRow(row, row.Select(DisplayFormat.Value).ToList())));
    }

    private void UpdateScriptAvailability()
    {
        IsScript1Available = _scripts.Exists(0);
        IsScript2Available = _scripts.Exists(1);
    }

    private void UpdateMonitorState()
    {
        IsMonitoring = _monitorCancellation is not null;
        // For example, an active index of 1 shows "Ativado (Script 2)".
        MonitorStateText = IsMonitoring ? $"Ativado (Script {_activeScriptIndex + 1})" : "Parado";
    }
}
