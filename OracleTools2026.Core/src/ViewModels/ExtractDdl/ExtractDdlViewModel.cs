/*
 * Drives the Oracle DDL screen: it lists schema objects into a checkable list, recompiles invalid
 * objects, and extracts DDL for the listed, checked or manually typed objects to a folder, the
 * clipboard or an editor. Query and extraction work runs through RunAsync with the repository,
 * recompiler or extractor on a background task, and results are handled back here. The header and
 * compile-error options and the output folder are read from and written back to IAppSettings.
 * Connection changes clear the list and reload the owner choices.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OracleTools2026.Data;
using OracleTools2026.Models;
using OracleTools2026.Services;
using OracleTools2026.Settings;

namespace OracleTools2026.ViewModels.ExtractDdl;

/// <summary>
/// Consulta de objetos, recompilacao, extracao de DDL
/// e gravacao dos arquivos.
/// </summary>
public sealed partial class ExtractDdlViewModel : ToolViewModelBase
{
    /// <summary>
    /// Sentinel shown first in the owner and type choices; NullIfAll turns it, in any letter case,
    /// into null so the query drops that filter.
    /// </summary>
    public const string AllOption = "Todos";

    private readonly DdlExtractor _extractor;
    private readonly InvalidObjectRecompiler _recompiler;
    private readonly DdlOutputService _output;
    private readonly IAppSettings _settings;
    /// <summary>
    /// True only while ReloadSettings copies stored values into the properties, so the change
    /// handlers do not write those same values straight back.
    /// </summary>
    private bool _loadingSettings;

    public ExtractDdlViewModel(
        ToolServices services,
        DdlExtractor extractor,
        InvalidObjectRecompiler recompiler,
        DdlOutputService output,
        IAppSettings settings) : base(services, "Extract DDL Oracle")
    {
        // Holds only the AllOption entry until LoadOwnersAsync fills it after a connection exists.
        Owners = new System.Collections.ObjectModel.ObservableCollection<string> { AllOption };
        // AllOption first, then the repository's supported types; this list never changes after
        // construction.
        Types = new[] { AllOption }.Concat(DatabaseObjectRepository.SupportedTypes).ToList();
        Objects = new CheckableItemList<DatabaseObjectItem>();

        _extractor = extractor;
        _recompiler = recompiler;
        _output = output;
        _settings = settings;

        // An empty Owner means no owner filter, because NullIfAll treats blank text as null.
        Owner = "";
        SelectedType = AllOption;
        NameFilter = "";
        Days = 15;
        ManualList = "";
        OutputFolder = "";
        // Runs after _settings is assigned because it reads from it, and it replaces the defaults
        // for header, compile errors and output folder.
        ReloadSettings();

        // CountText has no backing field, so count changes in the list are relayed to refresh its
        // binding.
        Objects.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName is nameof(CheckableItemList<DatabaseObjectItem>.Count)
                or nameof(CheckableItemList<DatabaseObjectItem>.CheckedCount))
            {
                OnPropertyChanged(nameof(CountText));
            }
        };
    }

    // ---- filtros / consulta ----------------------------------------------

    public System.Collections.ObjectModel.ObservableCollection<string> Owners { get; }

    public IReadOnlyList<string> Types { get; }

    [ObservableProperty] private string owner;

    [ObservableProperty] private string selectedType;

    [ObservableProperty] private string nameFilter;

    /// <summary>
    /// Kept as double; ListRecentAsync clamps and truncates it to whole days.
    /// </summary>
    [ObservableProperty] private double days;

    [ObservableProperty] private string manualList;

    public CheckableItemList<DatabaseObjectItem> Objects { get; }

    public string CountText =>
        $"{Objects.Count} itens listados - {Objects.CheckedCount} itens selecionados";

    // ---- opcoes de extracao ----------------------------------------------

    [ObservableProperty] private int sourceIndex;

    /// <summary>
    /// IsFileDestination is computed from DestinationIndex, so it needs this extra notification.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsFileDestination))]
    private int destinationIndex;

    [ObservableProperty] private string outputFolder;

    [ObservableProperty] private bool includeHeader;

    [ObservableProperty] private bool inlineCompileErrors;

    /// <summary>
    /// The index is cast straight to the enum, so the order of the choices must match the enum's
    /// declaration order.
    /// </summary>
    private ExtractionSource Source => (ExtractionSource)SourceIndex;

    private ExtractionDestination Destination => (ExtractionDestination)DestinationIndex;

    public bool IsFileDestination => Destination == ExtractionDestination.Files;

    /// <summary>
    /// Built anew on each read; callers read it before starting background work, so toggling an
    /// option mid-run does not affect that run.
    /// </summary>
    private DdlExtractionOptions ExtractionOptions =>
        new(IncludeHeader, InlineCompileErrors);

    /// <summary>
    /// User toggles are stored at once; changes made by ReloadSettings are skipped through
    /// _loadingSettings.
    /// </summary>
    partial void OnIncludeHeaderChanged(bool value)
    {
        if (!_loadingSettings)
        {
            _settings.IncludeHeaderOnDdlExtraction = value;
        }
    }

    partial void OnInlineCompileErrorsChanged(bool value)
    {
        if (!_loadingSettings)
        {
            _settings.InlineCompileErrorsOnDdlExtraction = value;
        }
    }

    /// <summary>
    /// The try/finally resets the flag even if a settings read throws, or later toggles would stop
    /// being saved.
    /// </summary>
    public void ReloadSettings()
    {
        _loadingSettings = true;
        try
        {
            IncludeHeader = _settings.IncludeHeaderOnDdlExtraction;
            InlineCompileErrors = _settings.InlineCompileErrorsOnDdlExtraction;
            // A missing stored folder becomes empty text, which ExtractAsync treats as no folder
            // and answers by opening the picker.
            OutputFolder = _settings.DefaultOutputFolder ?? "";
        }
        finally
        {
            _loadingSettings = false;
        }
    }

    protected override async Task OnActivatedAsync()
    {
        if (Session.IsConnected)
        {
            await LoadOwnersAsync();
        }
    }

    protected override async Task OnConnectionChangedAsync()
    {
        // Listed objects belong to the previous connection, so the list is cleared even when the
        // session is now disconnected.
        Objects.Clear();
        if (Session.IsConnected)
        {
            await LoadOwnersAsync();
        }
    }

    /// <summary>
    /// Owner is saved before the list is cleared and written back afterwards, so the current owner
    /// text survives the reload even if it is not among the returned owners.
    /// </summary>
    private async Task LoadOwnersAsync()
    {
        try
        {
            // If the repository call throws, it does so before Clear, so Owners keeps its previous
            // entries and only an error message is shown.
            var owners = await Task.Run(() => Services.Repository.GetOwnersAsync());
            var current = Owner;
            Owners.Clear();
            Owners.Add(AllOption);
            foreach (var o in owners)
            {
                Owners.Add(o);
            }
            Owner = current;
        }
        catch (Exception ex)
        {
            ShowError("Problemas ao buscar informações do banco:\n" + ex.Message);
        }
    }

    private static string? NullIfAll(string? value)
    {
        return string.IsNullOrWhiteSpace(value) || value.Trim().Equals(AllOption, StringComparison.OrdinalIgnoreCase)
            ? null
            : value.Trim();
    }

    [RelayCommand(CanExecute = nameof(IsIdle))]
    private async Task SearchAsync()
    {
        // Owner and type are trimmed by NullIfAll, while the name filter is passed exactly as
        // typed.
        var owner = NullIfAll(Owner);
        var type = NullIfAll(SelectedType);
        var name = NameFilter;
        IReadOnlyList<DatabaseObject> objects = Array.Empty<DatabaseObject>();

        // When RunAsync returns false the list is left as it was and no empty message is shown.
        if (!await RunAsync("Listando objetos", async (_, ct) =>
                objects = await Task.Run(() => Services.Repository.SearchAsync(owner, type, name, ct), ct)))
        {
            return;
        }

        ShowObjects(objects, "Nenhum objeto encontrado!");
    }

    [RelayCommand(CanExecute = nameof(IsIdle))]
    private async Task ListRecentAsync()
    {
        // Examples: NaN gives 15, 0.5 clamps to 1, 7.9 truncates to 7, 5000 clamps to 3650.
        var days = (int)Math.Clamp(double.IsNaN(Days) ? 15 : Days, 1, 3650);
        // This query ignores the filters, so they are reset to avoid showing filters that were not
        // applied.
        Owner = "";
        SelectedType = AllOption;
        NameFilter = "";
        IReadOnlyList<DatabaseObject> objects = Array.Empty<DatabaseObject>();

        if (!await RunAsync($"Listando objetos compilados nos últimos {days} dias",
                async (_, ct) => objects = await Task.Run(() => Services.Repository.GetRecentlyCompiledAsync(days, ct), ct)))
        {
            return;
        }

        ShowObjects(objects, $"Nenhum objeto compilado nos últimos {days} dias.");
    }

    /// <summary>
    /// The body lives in ListInvalidObjectsAsync so RecompileInvalidAsync can refresh the list by
    /// calling it directly.
    /// </summary>
    [RelayCommand(CanExecute = nameof(IsIdle))]
    private Task ListInvalidAsync() => ListInvalidObjectsAsync();

    private async Task ListInvalidObjectsAsync()
    {
        var owner = NullIfAll(Owner);
        var type = NullIfAll(SelectedType);
        var name = NameFilter;
        IReadOnlyList<DatabaseObject> objects = Array.Empty<DatabaseObject>();

        if (!await RunAsync("Listando objetos inválidos",
                async (_, ct) => objects = await Task.Run(() => Services.Repository.GetInvalidAsync(owner, type, name, ct), ct)))
        {
            return;
        }

        ShowObjects(objects, "Nenhum objeto inválido.");
    }

    private void ShowObjects(IReadOnlyList<DatabaseObject> objects, string emptyMessage)
    {
        // Reset replaces every item, so earlier check marks are lost.
        Objects.Reset(objects.Select(o => new DatabaseObjectItem(o)));
        if (objects.Count == 0)
        {
            ShowInfo(emptyMessage);
        }
    }

    // ---- recompilacao ----------------------------------------------------

    [RelayCommand(CanExecute = nameof(IsIdle))]
    private async Task RecompileInvalidAsync()
    {
        if (!await Host.AskAsync("Recompilar inválidos", "Recompilar todos os objetos inválidos do banco?"))
        {
            return;
        }

        // result stays null unless the background work completed, and then nothing more is asked.
        RecompileResult? result = null;
        await RunAsync("Recompilando objetos inválidos",
            async (progress, ct) => result = await Task.Run(() => _recompiler.RecompileAsync(progress, ct), ct));

        if (result is null)
        {
            return;
        }

        // A refresh is offered only when something was recompiled, and it reuses the current
        // owner, type and name filters.
        if (result.AnyRecompiled &&
            await AskAsync("A quantidade de objetos inválidos mudou. Deseja atualizar a lista de objetos inválidos?"))
        {
            await ListInvalidObjectsAsync();
        }

        // The report is offered whether or not anything was recompiled.
        if (await AskAsync("Deseja visualizar o relatório de compilações?"))
        {
            await OpenInEditorAsync(result.Report, "RelatorioRecompilacao.txt");
        }
    }

    // ---- lista de objetos -------------------------------------------------

    [RelayCommand(CanExecute = nameof(IsIdle))]
    private async Task BrowseFolderAsync()
    {
        await SelectFolderAsync();
    }

    /// <summary>DDL de um objeto direto no editor.</summary>
    [RelayCommand(CanExecute = nameof(IsIdle))]
    private Task OpenDdlAsync(DatabaseObjectItem? item)
    {
        // A null item does nothing; otherwise the DDL opens in the editor.
        return item is null
            ? Task.CompletedTask
            : ExtractSingleAsync(item.QualifiedName, toClipboard: false);
    }

    /// <summary>DDL de um objeto na area de transferencia.</summary>
    [RelayCommand(CanExecute = nameof(IsIdle))]
    private Task CopyDdlAsync(DatabaseObjectItem? item)
    {
        return item is null
            ? Task.CompletedTask
            : ExtractSingleAsync(item.QualifiedName, toClipboard: true);
    }

    /// <summary>Exibe os erros de compilacao do objeto.</summary>
    [RelayCommand]
    private async Task ShowErrorMessageAsync(DatabaseObjectItem? item)
    {
        // This command has no CanExecute guard and only shows text already stored on the item.
        if (item is not null && item.HasError)
        {
            await ShowMessageAsync("Erros de " + item.QualifiedName, item.Object.ErrorMessage);
        }
    }

    // ---- extracao de DDL --------------------------------------------------

    [RelayCommand(CanExecute = nameof(IsIdle))]
    private async Task ExtractAsync()
    {
        // A null list means GetNamesToExtract has already shown the reason.
        var names = GetNamesToExtract();
        if (names is null)
        {
            return;
        }

        string? folder = null;
        // folder stays null for the clipboard and editor destinations, and later code uses that to
        // pick the output path.
        if (Destination == ExtractionDestination.Files)
        {
            folder = OutputFolder.Trim();
            // A blank or missing folder opens the picker; cancelling aborts before anything is
            // extracted.
            if (folder.Length == 0 || !Directory.Exists(folder))
            {
                folder = await SelectFolderAsync();
                if (folder is null)
                {
                    return; // usuario cancelou
                }
            }

            _settings.DefaultOutputFolder = folder;
        }

        // Destination and options are captured before the background run so later UI changes do
        // not alter how these results are handled.
        var destination = Destination;
        var options = ExtractionOptions;
        IReadOnlyList<DdlExtractionResult> results = Array.Empty<DdlExtractionResult>();
        if (!await RunAsync("Extraindo DDL",
                async (progress, ct) => results = await Task.Run(() => _extractor.ExtractManyAsync(names, options, progress, ct), ct)))
        {
            return;
        }

        // Partial success is allowed: successes are still written and failures are reported
        // separately.
        var succeeded = results.Where(r => r.Succeeded).ToList();
        var failures = results.Where(r => !r.Succeeded).ToList();

        try
        {
            if (succeeded.Count > 0)
            {
                if (folder is not null)
                {
                    await _output.SaveToFolderAsync(folder, succeeded);
                }
                else if (destination == ExtractionDestination.Clipboard)
                {
                    Clipboard.SetText(DdlOutputService.Combine(succeeded));
                }
                else
                {
                    // One object keeps its own file name; several are combined under "DDL_" plus
                    // the current date and time as yyyyMMdd_HHmmss with ".sql".
                    var fileName = succeeded.Count == 1
                        ? succeeded[0].FileName
                        : $"DDL_{DateTime.Now:yyyyMMdd_HHmmss}.sql";
                    await _output.OpenInEditorAsync(DdlOutputService.Combine(succeeded), fileName);
                }
            }

            // The message is built even when nothing succeeded, so it can report zero objects.
            var message = destination == ExtractionDestination.Clipboard
                ? $"DDL de {succeeded.Count} objeto(s) copiada para a área de transferência."
                : $"Extraídos {succeeded.Count} objeto(s)!";

            // With failures the user may open an error report; without them the editor destination
            // shows no message, since the opened editor already shows the result.
            if (failures.Count > 0)
            {
                if (await AskAsync($"{message}\n{failures.Count} objeto(s) com erro. Deseja ver as mensagens de erro?"))
                {
                    var report = string.Join("\r\n", failures.Select(f => f.QualifiedName + ": " + f.Error));
                    await _output.OpenInEditorAsync(report, "ErrosExtracaoDDL.txt");
                }
            }
            else if (destination != ExtractionDestination.Editor)
            {
                ShowSuccess(message);
            }

            // The folder is opened only when files were actually written to it.
            if (folder is not null && succeeded.Count > 0)
            {
                _output.OpenFolder(folder);
            }
        }
        catch (Exception ex)
        {
            // Covers failures while saving, copying or opening the editor, after extraction has
            // finished.
            ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Monta a lista a extrair conforme a fonte selecionada. Retorna null e exibe o
    /// erro quando a entrada nao e valida.
    /// </summary>
    private IReadOnlyList<string>? GetNamesToExtract()
    {
        // Example: lines " scott.emp", "" and "SCOTT.EMP" give one entry "SCOTT.EMP", while
        // "HR.X.Y" has three parts and "SCOTT. EMP" contains a space, so both are rejected.
        if (Source == ExtractionSource.Manual)
        {
            var names = ManualList
                .ReplaceLineEndings("\n")
                .Split('\n')
                .Select(l => l.Trim().ToUpperInvariant())
                .Where(l => l.Length > 0)
                .Distinct()
                .ToList();

            if (names.Count == 0)
            {
                ShowError("Nenhum objeto informado na lista.");
                return null;
            }

            var malformed = names.Where(l => l.Split('.', StringSplitOptions.RemoveEmptyEntries).Length != 2 ||
                                             l.Any(char.IsWhiteSpace)).ToList();
            if (malformed.Count > 0)
            {
                // At most ten malformed entries are listed in the message.
                ShowError("Lista de objetos inválida. Use OWNER.NOME, um por linha:\n"
                          + string.Join("\n", malformed.Take(10)));
                return null;
            }

            return names;
        }

        // All takes every listed object regardless of check marks; the other source takes only
        // checked ones.
        var items = Source == ExtractionSource.All
            ? Objects.Items.ToList()
            : Objects.CheckedItems;

        // Duplicate qualified names are removed so each object is extracted once.
        var qualified = items.Select(i => i.QualifiedName).Distinct().ToList();
        if (qualified.Count == 0)
        {
            ShowError(Source == ExtractionSource.All ? "A lista está vazia." : "Nenhum objeto marcado.");
            return null;
        }

        return qualified;
    }

    /// <summary>
    /// A failed extraction shows its Error, or a fallback text when Error is null.
    /// </summary>
    private async Task ExtractSingleAsync(string qualifiedName, bool toClipboard)
    {
        var options = ExtractionOptions;
        DdlExtractionResult? result = null;
        await RunAsync("Extraindo DDL do objeto " + qualifiedName,
            async (_, ct) => result = await Task.Run(() => _extractor.ExtractAsync(qualifiedName, options, ct), ct));

        if (result is null)
        {
            return;
        }

        if (!result.Succeeded)
        {
            ShowError(result.Error ?? "DDL não encontrada.");
        }
        else if (toClipboard)
        {
            Clipboard.SetText(result.Source);
            ShowInfo("DDL do objeto " + qualifiedName + " na área de transferência.");
        }
        else
        {
            await OpenInEditorAsync(result.Source, result.FileName);
        }
    }

    /// <summary>
    /// Wraps the editor call so a failure appears as an error message instead of escaping the
    /// command; used for the recompile report and single-object DDL.
    /// </summary>
    private async Task OpenInEditorAsync(string text, string fileName)
    {
        try
        {
            await _output.OpenInEditorAsync(text, fileName);
        }
        catch (Exception ex)
        {
            ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Starts the picker at OutputFolder when it exists, otherwise at the user's Documents folder.
    /// </summary>
    private async Task<string?> SelectFolderAsync()
    {
        var initial = Directory.Exists(OutputFolder)
            ? OutputFolder
            : Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        var folder = await Host.PickFolderAsync("Pasta onde os arquivos de DDL serão gravados", initial);
        // Cancelling returns null and leaves OutputFolder and the stored setting unchanged.
        if (folder is null)
        {
            return null;
        }

        // A chosen folder updates both the bound property and the stored default.
        OutputFolder = folder;
        _settings.DefaultOutputFolder = folder;
        return folder;
    }
}
