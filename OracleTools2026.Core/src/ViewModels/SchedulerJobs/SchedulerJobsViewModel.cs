/*
 * Drives the scheduler-jobs screen: it loads jobs through the repository into Jobs and lets the
 * user open or copy a job's action text. Refresh calls the repository inside RunAsync and replaces
 * the list only when that call completes, and a connection change clears the list first.
 * OpenAction and CopyAction take the row as their command parameter and do nothing when it is
 * null.
 */
using CommunityToolkit.Mvvm.Input;
using OracleTools2026.Data;
using OracleTools2026.Models;
using OracleTools2026.Services;

namespace OracleTools2026.ViewModels.SchedulerJobs;

public sealed partial class SchedulerJobsViewModel : ToolViewModelBase
{
    private readonly SchedulerJobRepository _repository;
    private readonly DdlOutputService _output;

    public ItemList<SchedulerJobItem> Jobs { get; } = new();
    public string CountText => $"{Jobs.Count} jobs listados";

    public SchedulerJobsViewModel(ToolServices services, SchedulerJobRepository repository, DdlOutputService output) : base(services, "Jobs de banco")
    {
        _repository = repository;
        _output = output;
        Jobs.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(ItemList<SchedulerJobItem>.Count))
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
        Jobs.Clear();
        if (Session.IsConnected)
        {
            await RefreshAsync();
        }
    }

    [RelayCommand(CanExecute = nameof(IsIdle))]
    private async Task RefreshAsync()
    {
        IReadOnlyList<SchedulerJob> jobs = [];
        // The jobs are captured inside the lambda and applied to Jobs only when RunAsync returns
        // true.
        var completed = await RunAsync("Listando jobs", async (_, ct) =>
        {
            jobs = await Task.Run(() => _repository.GetJobsAsync(ct), ct);
        });
        if (!completed)
        {
            return;
        }

        Jobs.Reset(jobs.Select(j => new SchedulerJobItem(j)));
        StatusText = $"{jobs.Count} jobs listados às {Now()}";
    }

    /// <summary>
    /// Unlike Refresh, this command is not gated by IsIdle.
    /// </summary>
    [RelayCommand]
    private async Task OpenActionAsync(SchedulerJobItem? item)
    {
        var job = item?.Job;
        if (job is null)
        {
            return;
        }

        // An empty action means the job runs the named program, so the user is told that program's
        // owner and name instead of getting an empty editor.
        if (job.Action.Length == 0)
        {
            ShowInfo($"O job {job.QualifiedName} não tem ação (usa o programa {job.ProgramOwner}.{job.ProgramName}).");
            return;
        }

        try
        {
            // The file is named after the qualified job name plus ".sql", and no cancellation
            // token is passed; any failure is shown as a message instead of leaving the command.
            await _output.OpenInEditorAsync(job.Action, job.QualifiedName + ".sql", CancellationToken.None);
        }
        catch (Exception exception)
        {
            ShowError(exception.Message);
        }
    }

    [RelayCommand]
    private void CopyAction(SchedulerJobItem? item)
    {
        // A null row or an empty action copies nothing and leaves the clipboard as it was.
        if (!string.IsNullOrEmpty(item?.Job.Action))
        {
            Clipboard.SetText(item.Job.Action);
        }
    }
}
