using System.Collections.ObjectModel;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OracleTools2026.Data;
using OracleTools2026.Models;
using OracleTools2026.Presentation;
using OracleTools2026.Services;
using OracleTools2026.Settings;

namespace OracleTools2026.ViewModels.ExtractUser;

/// <summary>
/// Localiza usuários do banco e extrai seus scripts. A busca é
/// servidor-side, com filtro de owner, por profile e por nome.
/// </summary>
public sealed partial class ExtractUserViewModel : ToolViewModelBase
{
    /// <summary>Opção de profile que busca em qualquer um.</summary>
    public const string AllOption = "Todos";

    /// <summary>
    /// These four dependencies are injected once and never reassigned, and every command goes
    /// through them for database access, script generation, output and persisted preferences.
    /// </summary>
    private readonly DatabaseUserRepository _repository;
    private readonly UserScriptGenerator _generator;
    private readonly DdlOutputService _output;
    private readonly IAppSettings _settings;

    /// <summary>
    /// Position in this list becomes OwnerFilterIndex, which SearchAsync casts straight to
    /// UserOwnerFilter, so the option order must match the enum values.
    /// </summary>
    public IReadOnlyList<string> OwnerFilterOptions { get; } = new[] { "Todos", "Que seja owner", "Que não seja owner" };

    [ObservableProperty] private int ownerFilterIndex;

    /// <summary>Profiles existentes no banco — preenchidos da primeira vez que a ferramenta é aberta.</summary>
    public ObservableCollection<string> Profiles { get; }

    [ObservableProperty] private string? selectedProfile;

    [ObservableProperty] private string? nameFilter;

    [ObservableProperty] private string? customFilter;

    [ObservableProperty] private string? manualList;

    /// <summary>Usuários retornados pela busca, com marcação.</summary>
    public CheckableItemList<DatabaseUserItem> Users { get; } = new();

    [ObservableProperty] private int sourceIndex;

    /// <summary>
    /// IsFileDestination is derived from this index, so the attribute raises its change
    /// notification whenever the destination changes.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsFileDestination))] private int destinationIndex;

    [ObservableProperty] private string? outputFolder;

    public bool IsFileDestination => Destination == ExtractionDestination.Files;

    /// <summary>
    /// This is computed on demand, so it only refreshes through the Users.PropertyChanged
    /// forwarding set up in the constructor.
    /// </summary>
    public string CountText => $"{Users.Count} usuários listados - {Users.CheckedCount} usuários selecionados";

    /// <summary>
    /// SourceIndex and DestinationIndex are cast without range checks, so their bound option lists
    /// must follow the enum order.
    /// </summary>
    private ExtractionSource Source => (ExtractionSource)SourceIndex;

    private ExtractionDestination Destination => (ExtractionDestination)DestinationIndex;

    private bool ProfilesLoaded => Profiles.Count > 1;

    public ExtractUserViewModel(
        ToolServices services,
        DatabaseUserRepository repository,
        UserScriptGenerator generator,
        DdlOutputService output,
        IAppSettings settings)
        : base(services, "Extrair script de usuários")
    {
        _repository = repository;
        _generator = generator;
        _output = output;
        _settings = settings;

        // The collection starts with only the "All" option, so the profile combo has a valid
        // selection before any query runs.
        Profiles = new ObservableCollection<string> { AllOption };
        SelectedProfile = AllOption;
        NameFilter = "";
        // The custom filter and output folder are restored from settings, and a null setting
        // becomes an empty string so the Trim calls later always have text.
        CustomFilter = settings.UserSearchFilter ?? "";
        ManualList = "";
        OutputFolder = settings.DefaultOutputFolder ?? "";

        Users.PropertyChanged += (_, e) =>
        {
            // Forwards changes to the list size or the checked count as a CountText notification,
            // since CountText has no backing field of its own.
            if (e.PropertyName is nameof(Users.Count) or nameof(Users.CheckedCount))
                OnPropertyChanged(nameof(CountText));
        };
    }

    protected override async Task OnActivatedAsync()
    {
        // Profiles are loaded on each activation while connected. LoadProfilesAsync does not check
        // ProfilesLoaded, so the list is re-queried every time.
        if (Session.IsConnected)
            await LoadProfilesAsync();
    }

    protected override Task OnConnectionChangedAsync()
    {
        Users.Clear();
        ResetProfiles(Array.Empty<string>());
        return Task.CompletedTask;
    }

    /// <summary>
    /// Carrega os profiles sem disparar a busca de usuários — usado pelo chamador quando quer popular o filtro por
    /// profile, antes mesmo do usuário clicar em Pesquisar. Resultado vazio é tratado
    /// silenciosamente: o filtro apenas permanece com a opção "Todos".
    /// </summary>
    public async Task EnsureProfilesLoadedAsync()
    {
        // Returns without queueing while another operation is running, so a call made during a
        // search loads nothing.
        if (ProfilesLoaded || !Session.IsConnected || IsBusy)
            return;

        await LoadProfilesAsync();
    }

    private async Task LoadProfilesAsync()
    {
        IReadOnlyList<string> profiles = Array.Empty<string>();
        // The profiles are captured into a local inside the lambda and applied only after RunAsync
        // reports completion, so a cancelled or failed run leaves the current list untouched.
        bool completed = await RunAsync("Listando profiles", async (_, ct) =>
        {
            profiles = await Task.Run(() => _repository.GetProfilesAsync(ct), ct);
        });
        if (!completed)
            return;

        ResetProfiles(profiles);
    }

    /// <summary>
    /// Repopula o combo de profile preservando a seleção atual quando ela continua válida e voltando para "Todos"
    /// caso contrário — usado tanto no primeiro carregamento quanto depois de Pesquisar.
    /// </summary>
    private void ResetProfiles(IReadOnlyList<string> profiles)
    {
        string? previous = SelectedProfile;

        Profiles.Clear();
        Profiles.Add(AllOption);
        foreach (string profile in profiles)
            Profiles.Add(profile);

        SelectedProfile = previous is not null && profiles.Contains(previous) ? previous : AllOption;
    }

    [RelayCommand(CanExecute = nameof(IsIdle))]
    private async Task SearchAsync()
    {
        string customFilter = (CustomFilter ?? "").Trim();
        _settings.UserSearchFilter = customFilter; // persiste imediatamente para a próxima vez, qualquer coisa que aconteça na busca.

        // A negative owner index, as an unselected combo gives, is clamped to 0. The "All" profile
        // becomes null, which means no profile restriction.
        var criteria = new UserSearchCriteria(
            (UserOwnerFilter)Math.Max(0, OwnerFilterIndex),
            SelectedProfile is { } profile && profile != AllOption ? profile : null,
            (NameFilter ?? "").Trim(),
            customFilter);
        // This is captured before RunAsync so the background lambda and the code after it agree on
        // whether profiles were fetched in this run.
        bool profilesLoaded = ProfilesLoaded;

        IReadOnlyList<string> profiles = Array.Empty<string>();
        IReadOnlyList<DatabaseUser> users = Array.Empty<DatabaseUser>();
        bool completed = await RunAsync("Listando usuários", async (_, ct) =>
        {
            // Reusa o resultado da carga prévia quando já temos — refazer a query só para os profiles voltaria o filtro
            // para "Todos" sem necessidade.
            if (!profilesLoaded)
                profiles = await Task.Run(() => _repository.GetProfilesAsync(ct), ct);
            // Users are searched after the optional profile query, inside the same RunAsync, so
            // one cancellation stops both.
            users = await Task.Run(() => _repository.SearchAsync(criteria, ct), ct);
        });
        if (!completed)
            return;

        if (!profilesLoaded)
            ResetProfiles(profiles);

        // Reset replaces the whole list, which also raises the count notifications that refresh
        // CountText.
        Users.Reset(users.Select(u => new DatabaseUserItem(u)));
        StatusText = $"{users.Count} usuários listados às {Now()}";
    }

    [RelayCommand]
    private void OpenUserDetails(DatabaseUserItem? item) =>
        Services.Navigator.Open(ToolCommands.UserDetails, item?.Name ?? Users.SelectedItem?.Name);

    [RelayCommand(CanExecute = nameof(IsIdle))]
    private async Task BrowseFolderAsync() => await SelectFolderAsync();

    /// <summary>Gera o script do usuário do registro selecionado e exibe no editor de saída.</summary>
    [RelayCommand(CanExecute = nameof(IsIdle))]
    private Task ViewScriptAsync(DatabaseUserItem? item) =>
        item is null ? Task.CompletedTask : ExtractSingleAsync(item.Name, toClipboard: false);

    /// <summary>Gera o script do usuário do registro selecionado e copia para a área de transferência.</summary>
    [RelayCommand(CanExecute = nameof(IsIdle))]
    private Task CopyScriptAsync(DatabaseUserItem? item) =>
        item is null ? Task.CompletedTask : ExtractSingleAsync(item.Name, toClipboard: true);

    [RelayCommand(CanExecute = nameof(IsIdle))]
    private async Task ExtractAsync()
    {
        // A null result means the input was invalid and an error has already been shown.
        IReadOnlyList<string>? names = GetNamesToExtract();
        if (names is null)
            return;

        string? folder = null;
        if (Destination == ExtractionDestination.Files)
        {
            // A blank or missing folder triggers the picker. Cancelling the picker aborts the
            // extraction before any script is generated.
            folder = OutputFolder?.Trim();
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                folder = await SelectFolderAsync();
                if (folder is null)
                    return;
            }

            _settings.DefaultOutputFolder = folder;
        }

        // The destination is captured before the long-running generation, so changing the combo
        // while it runs does not redirect the output.
        ExtractionDestination destination = Destination;
        IReadOnlyList<UserScriptResult> results = Array.Empty<UserScriptResult>();
        bool completed = await RunAsync("Extraindo scripts de usuários", async (progress, ct) =>
            results = await Task.Run(() => _generator.GenerateManyAsync(names, progress, ct), ct));
        if (!completed)
            return;

        List<UserScriptResult> succeeded = results.Where(r => r.Succeeded).ToList();
        List<UserScriptResult> failures = results.Where(r => !r.Succeeded).ToList();

        try
        {
            if (succeeded.Count > 0)
            {
                if (folder is not null)
                    await _output.SaveUserScriptsAsync(folder, succeeded);
                else if (destination == ExtractionDestination.Clipboard)
                    Clipboard.SetText(DdlOutputService.Combine(succeeded));
                else
                {
                    // A single script keeps its own file name; several combined scripts get a
                    // timestamped "Usuarios_" name.
                    string fileName = succeeded.Count == 1 ? succeeded[0].FileName : $"Usuarios_{DateTime.Now:yyyyMMdd_HHmmss}.sql";
                    await _output.OpenInEditorAsync(DdlOutputService.Combine(succeeded), fileName);
                }
            }

            // The summary counts only successes, and the wording depends on the destination.
            string message = destination == ExtractionDestination.Clipboard
                ? $"Script de {succeeded.Count} usuário(s) copiado para a área de transferência."
                : $"Extraídos {succeeded.Count} usuário(s)!";

            if (failures.Count > 0)
            {
                // When any user fails, the errors are offered in the editor, one per line, instead
                // of a plain success message.
                if (await AskAsync($"{message}\n{failures.Count} usuário(s) com erro. Deseja ver as mensagens de erro?"))
                    await _output.OpenInEditorAsync(string.Join("\r\n", failures.Select(f => f.Error)), "ErrosExtracaoUsuarios.txt");
            }
            else if (destination != ExtractionDestination.Editor)
            {
                // The editor destination gets no success popup, since the editor opening already
                // shows the result.
                ShowSuccess(message);
            }

            // The folder is opened only when something was saved; the USUARIOS subfolder of the
            // chosen folder is the one shown.
            if (folder is not null && succeeded.Count > 0)
                _output.OpenFolder(Path.Combine(folder, "USUARIOS"));
        }
        catch (Exception exc)
        {
            // Output, clipboard and editor errors are reported here rather than propagating out of
            // the command.
            ShowError(exc.Message);
        }
    }

    /// <summary>O que extrair, conforme a origem escolhida. Null quando a entrada está inválida — o motivo já foi informado.</summary>
    private IReadOnlyList<string>? GetNamesToExtract()
    {
        if (Source == ExtractionSource.Manual)
        {
            // Manual input is split by lines, trimmed, upper-cased, stripped of blanks and
            // de-duplicated. For example, " scott\n\nScott \r\nhr" becomes SCOTT and HR.
            var names = (ManualList ?? "")
                .ReplaceLineEndings("\n").Split('\n')
                .Select(l => l.Trim().ToUpperInvariant())
                .Where(l => l.Length > 0)
                .Distinct()
                .ToList();

            if (names.Count == 0)
            {
                ShowError("Nenhum usuário informado na lista.");
                return null;
            }

            // O nome do usuário é usado como nome de arquivo, então não pode conter caractere inválido.
            List<string> invalid = names.Where(l => l.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0).ToList();
            if (invalid.Count > 0)
            {
                // Only the first ten invalid names are listed, which keeps the error message
                // short.
                ShowError("Lista de usuários inválida:\n" + string.Join("\n", invalid.Take(10)));
                return null;
            }

            return names;
        }

        // "All" takes every listed user, and otherwise only the checked ones are used. Distinct
        // guards against repeated names.
        IReadOnlyList<DatabaseUserItem> items = Source == ExtractionSource.All ? Users.Items.ToList() : Users.CheckedItems;
        List<string> chosen = items.Select(i => i.Name).Distinct().ToList();

        if (chosen.Count == 0)
        {
            ShowError(Source == ExtractionSource.All ? "A lista está vazia." : "Nenhum usuário marcado.");
            return null;
        }

        return chosen;
    }

    private async Task ExtractSingleAsync(string userName, bool toClipboard)
    {
        UserScriptResult? result = null;
        // RunAsync's result is ignored here; a null result covers both cancellation and failure.
        await RunAsync($"Extraindo script do usuário {userName}", async (_, ct) =>
            result = await Task.Run(() => _generator.GenerateAsync(userName, ct), ct));
        if (result is null)
            return;

        try
        {
            // A generation failure is shown with its error text, or a generic message when that
            // text is null.
            if (!result.Succeeded)
            {
                ShowError(result.Error ?? "Script não gerado.");
                return;
            }

            if (toClipboard)
            {
                Clipboard.SetText(result.Script);
                ShowInfo($"Script do usuário {userName} na área de transferência.");
                return;
            }

            await _output.OpenInEditorAsync(result.Script, result.FileName);
        }
        catch (Exception exc)
        {
            ShowError(exc.Message);
        }
    }

    /// <returns>A pasta escolhida, ou null se o usuário cancelou.</returns>
    private async Task<string?> SelectFolderAsync()
    {
        // The picker opens at the current folder when it exists, and otherwise at Documents. A
        // null OutputFolder falls to Documents, because Directory.Exists returns false for null.
        string startDir = Directory.Exists(OutputFolder) ? OutputFolder! : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        string? folder = await Host.PickFolderAsync("Pasta onde os scripts serão gravados (na subpasta USUARIOS)", startDir);
        if (folder is null)
            return null;

        // The chosen folder updates both the bound field and the persisted setting, so it becomes
        // the default next time.
        OutputFolder = folder;
        _settings.DefaultOutputFolder = folder;
        return folder;
    }
}
