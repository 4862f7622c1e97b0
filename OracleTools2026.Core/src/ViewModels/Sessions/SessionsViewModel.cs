/*
 * Drives the sessions screen: it loads sessions through the repository, resolves real names for
 * their logins, and kills the checked or selected sessions after the user confirms. Each command
 * runs its work through RunAsync and applies the results only when that call reports completion.
 * CountText is recomputed whenever the list's count or checked count changes. A connection change
 * clears the list before reloading, so rows from the previous connection are dropped even when the
 * new connection is not open.
 */
using CommunityToolkit.Mvvm.Input;
using OracleTools2026.Data;
using OracleTools2026.Models;
using OracleTools2026.Services;

namespace OracleTools2026.ViewModels.Sessions;

public sealed partial class SessionsViewModel : ToolViewModelBase
{
    private readonly SessionRepository _repository;
    private readonly RealNameDirectory _realNames;

    public CheckableItemList<SessionItem> Sessions { get; } = new();
    public string CountText => $"{Sessions.Count} sessões listadas - {Sessions.CheckedCount} marcadas";

    /// <summary>Sessões que serão afetadas pelo botão "Matar": as selecionadas e as marcadas.</summary>
    public IReadOnlyList<SessionItem> KillTargets
        => Sessions.Selected.Concat(Sessions.CheckedItems).Distinct().ToList();

    public SessionsViewModel(ToolServices services, SessionRepository repository, RealNameDirectory realNames) : base(services, "Sessões")
    {
        _repository = repository;
        _realNames = realNames;
        // CountText is a computed property with no notification of its own, so changes in the list
        // are relayed as a CountText change.
        Sessions.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName is nameof(ItemList<SessionItem>.Count) or nameof(CheckableItemList<SessionItem>.CheckedCount))
            {
                OnPropertyChanged(nameof(CountText));
            }
        };
    }

    protected override async Task OnActivatedAsync()
    {
        if (Session.IsConnected)
        {
            await RefreshAsync();
        }
    }

    protected override async Task OnConnectionChangedAsync()
    {
        Sessions.Clear();
        if (Session.IsConnected)
        {
            await RefreshAsync();
        }
    }

    [RelayCommand(CanExecute = nameof(IsIdle))]
    private async Task RefreshAsync()
    {
        // Results go into these locals inside the lambda and reach Sessions only after RunAsync
        // returns true; when it returns false, the list stays as it was.
        IReadOnlyList<DatabaseSession> sessions = [];
        IReadOnlyDictionary<string, string> names = new Dictionary<string, string>();
        string? namesError = null;

        var completed = await RunAsync("Listando sessões", async (_, ct) =>
        {
            sessions = await Task.Run(() => _repository.GetSessionsAsync(ct), ct);

            // O login do Oracle e o usuario do sistema operacional podem ser pessoas diferentes,
            // entao os dois sao resolvidos juntos.
            var logins = sessions.Where(s => s.UserName.Length > 0).SelectMany(s => new[] { s.UserName, s.OsUser });

            try
            {
                // Sessions with an empty UserName are skipped entirely, so their OS user is not
                // resolved either; the sequence can hold the same login many times.
                names = await Task.Run(() => _realNames.ResolveAsync(logins, ct), ct);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so the whole refresh is abandoned, while any other
                // failure in the name lookup keeps the sessions and only records its message.
                throw;
            }
            catch (Exception exception)
            {
                // A lista de sessoes ja esta disponivel; os nomes reais sao apenas um complemento.
                namesError = exception.Message;
            }
        });
        if (!completed)
        {
            return;
        }

        // Reset replaces every row. When the name lookup failed, names is still the empty
        // dictionary, so all real names are blank and no row is flagged.
        Sessions.Reset(sessions.Select(s => new SessionItem(s, names)));
        StatusText = namesError is null
            ? $"{sessions.Count} sessões listadas às {Now()}"
            : $"{sessions.Count} sessões listadas - não foi possível buscar os nomes reais: {namesError}";
    }

    [RelayCommand(CanExecute = nameof(IsIdle))]
    private async Task KillAsync()
    {
        // The targets are captured as a list once, so selection changes made while the
        // confirmation is open do not change which sessions are killed.
        var targets = KillTargets.Select(i => i.Session).ToList();
        if (targets.Count == 0)
        {
            ShowInfo("Marque ou selecione as sessões que deseja matar.");
            return;
        }

        // One target is described by sid, serial number, user, OS user and machine; two or more
        // targets are described only by their count.
        var description = targets.Count == 1
            ? $"a sessão {targets[0].Sid},{targets[0].SerialNumber} do usuário {targets[0].UserName} ({targets[0].OsUser} em {targets[0].Machine})"
            : $"as {targets.Count} sessões selecionadas";
        if (!await AskAsync($"Confirma matar {description}?"))
        {
            return;
        }

        IReadOnlyList<SessionKillResult> results = [];
        var completed = await RunAsync("Matando sessões", async (progress, ct) =>
        {
            results = await Task.Run(() => _repository.KillAsync(targets, progress, ct), ct);
        });
        if (!completed)
        {
            return;
        }

        // The counts use all results, but only the first 10 failures are listed; for example, 12
        // results with 3 failures report 9 disconnected and 3 with errors.
        var failures = results.Where(r => !r.Succeeded).ToList();
        var message = failures.Count == 0
            ? "Comando executado."
            : $"{results.Count - failures.Count} sessão(ões) desconectada(s) e {failures.Count} com erro:\n\n"
              + string.Join("\n", failures.Take(10).Select(f => $"{f.Session.Sid},{f.Session.SerialNumber}: {f.Error}"));

        // A refresh is offered, not done automatically; if the user answers no, the killed
        // sessions stay in the list.
        if (await AskAsync(message + "\n\nDeseja atualizar a lista de sessões?"))
        {
            await RefreshAsync();
        }
    }
}
