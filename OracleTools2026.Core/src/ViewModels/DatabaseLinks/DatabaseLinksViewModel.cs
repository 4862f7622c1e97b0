/*
 * Lists the database links of the connected session and tests them. DatabaseLinkItem wraps each
 * link with an observable test status. The view model reloads on activation or connection change
 * and runs repository calls through RunAsync on a worker thread, updating each item as its result
 * arrives.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OracleTools2026.Data;
using OracleTools2026.Formatting;
using OracleTools2026.Models;

namespace OracleTools2026.ViewModels.DatabaseLinks;

public sealed partial class DatabaseLinkItem : ObservableObject
{
    public const string PendingText = "Aguardando teste...";
    public DatabaseLinkItem(DatabaseLink link)
    {
        Link = link;
        TestText = "";
    }
    public DatabaseLink Link { get; }
    public DateTime? CreatedAt => Link.CreatedAt;
    public string CreatedAtText => DisplayFormat.Date(Link.CreatedAt);
    public string Owner => Link.Owner;
    public string Name => Link.Name;
    public string UserName => Link.UserName;
    public string Host => Link.Host;
    /// <summary>
    /// Private setters mean the status changes only through SetPending, SetResult and ClearPending.
    /// </summary>
    [ObservableProperty] public partial string TestText { get; private set; }
    [ObservableProperty] public partial DatabaseLinkTestState TestState { get; private set; }
    public void SetPending() => SetTest(DatabaseLinkTestState.Pending, PendingText);
    /// <summary>
    /// Resets only items still pending, that is, those that got no result before the run ended;
    /// finished results stay.
    /// </summary>
    public void ClearPending()
    {
        if (TestState == DatabaseLinkTestState.Pending)
        {
            SetTest(DatabaseLinkTestState.None, "");
        }
    }
    public void SetResult(DatabaseLinkTestResult result)
    {
        if (result.Succeeded)
        {
            SetTest(DatabaseLinkTestState.Ok, "TESTE OK");
            return;
        }
        // Line breaks become spaces so the message fits one line, and a null Error gives just
        // "ERRO: ".
        SetTest(DatabaseLinkTestState.Error, "ERRO: " + result.Error?.ReplaceLineEndings(" "));
    }
    private void SetTest(DatabaseLinkTestState state, string text)
    {
        TestText = text;
        TestState = state;
    }
}

public sealed partial class DatabaseLinksViewModel : ToolViewModelBase
{
    private readonly DatabaseLinkRepository _repository;
    public ItemList<DatabaseLinkItem> Links { get; } = new();
    public DatabaseLinksViewModel(ToolServices services, DatabaseLinkRepository repository) : base(services, "DBLINKs")
    {
        _repository = repository;
        // CountText is computed, so it is raised whenever the list's Count changes.
        Links.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(Links.Count)) OnPropertyChanged(nameof(CountText)); };
    }

    public string CountText => $"{Links.Count} DBLINKs listados";

    protected override async Task OnActivatedAsync()
    {
        if (Session.IsConnected)
        {
            await RefreshAsync();
        }
    }

    protected override async Task OnConnectionChangedAsync()
    {
        // Cleared first so links from the previous connection never remain, even when the new
        // session is not connected.
        Links.Clear();
        if (Session.IsConnected)
        {
            await RefreshAsync();
        }
    }

    [RelayCommand(CanExecute = nameof(IsIdle))]
    private async Task RefreshAsync()
    {
        IReadOnlyList<DatabaseLink> links = [];
        var completed = await RunAsync("Listando DBLINKs", async (_, ct) =>
            links = await Task.Run(() => _repository.GetLinksAsync(ct), ct));
        if (!completed)
        {
            // An incomplete run leaves the current list and status as they were.
            return;
        }

        Links.Reset(links.Select(l => new DatabaseLinkItem(l)));
        StatusText = $"{links.Count} DBLINKs listados às {Now()}";
    }

    [RelayCommand(CanExecute = nameof(IsIdle))] private Task TestAllAsync() => TestAsync(Links.Items.ToList());
    [RelayCommand(CanExecute = nameof(IsIdle))] private Task TestSelectedAsync() => TestAsync(Links.Selected);

    private async Task TestAsync(IReadOnlyList<DatabaseLinkItem> items)
    {
        if (items.Count == 0)
        {
            ShowInfo(Links.Count == 0 ? "A lista está vazia." : "Selecione os DBLINKs que deseja testar.");
            return;
        }

        // Keyed on the link so each progress result can be matched back to its item; equal links
        // in the selection would make ToDictionary throw.
        var itemsByLink = items.ToDictionary(i => i.Link);
        foreach (var item in items)
        {
            item.SetPending();
        }

        // Progress<T> captures the synchronization context current here, so item updates are
        // posted there while tests continue.
        var testedLink = new Progress<DatabaseLinkTestResult>(result =>
        {
            if (itemsByLink.TryGetValue(result.Link, out var item))
            {
                item.SetResult(result);
            }
        });
        IReadOnlyList<DatabaseLinkTestResult> results = [];
        var links = itemsByLink.Keys.ToList();
        var completed = await RunAsync("Testando DBLINKs", async (progress, ct) =>
            results = await Task.Run(() => _repository.TestAsync(links, progress, testedLink, ct), ct));
        // Runs whether or not RunAsync completed, clearing items left pending when no result
        // arrived.
        foreach (var item in items)
        {
            item.ClearPending();
        }

        if (completed)
        {
            var failures = results.Count(r => !r.Succeeded);
            // For example, 5 results with 2 failures gives "5 DBLINKs testados às <time>: 3 OK, 2
            // com erro".
            StatusText = $"{results.Count} DBLINKs testados às {Now()}: {results.Count - failures} OK, {failures} com erro";
        }
    }
}
