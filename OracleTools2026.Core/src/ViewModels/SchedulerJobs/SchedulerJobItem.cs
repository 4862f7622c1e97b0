/*
 * Presents one scheduler job as a read-only grid row. Raw dates and durations are exposed beside
 * Text versions formatted by DisplayFormat. The action is flattened to a single line, and the
 * health state is turned into a label.
 */
using OracleTools2026.Formatting;
using OracleTools2026.Models;

namespace OracleTools2026.ViewModels.SchedulerJobs;

public sealed class SchedulerJobItem
{
    public SchedulerJobItem(SchedulerJob job) => Job = job;

    public SchedulerJob Job { get; }
    public DateTime? CreatedAt => Job.CreatedAt;
    public string CreatedAtText => DisplayFormat.Date(Job.CreatedAt);
    public DateTime? LastDdlAt => Job.LastDdlAt;
    public string LastDdlAtText => DisplayFormat.Date(Job.LastDdlAt);
    public string Owner => Job.Owner;
    public string Name => Job.Name;
    /// <summary>
    /// Every line break becomes a space so a multi-line action fits one cell; the full text remains
    /// in Job.Action.
    /// </summary>
    public string ActionText => Job.Action.ReplaceLineEndings(" ");
    /// <summary>
    /// The flag is shown as the literal words TRUE or FALSE rather than a checkbox value.
    /// </summary>
    public string EnabledText => Job.Enabled ? "TRUE" : "FALSE";
    public string JobType => Job.JobType;
    public string ProgramOwner => Job.ProgramOwner;
    public string ProgramName => Job.ProgramName;
    public string ScheduleOwner => Job.ScheduleOwner;
    public string ScheduleName => Job.ScheduleName;
    public string ScheduleType => Job.ScheduleType;
    public string RepeatInterval => Job.RepeatInterval;
    public DateTime? LastStartDate => Job.LastStartDate;
    public string LastStartDateText => DisplayFormat.Date(Job.LastStartDate);
    public TimeSpan? LastRunDuration => Job.LastRunDuration;
    public string LastRunDurationText => DisplayFormat.Duration(Job.LastRunDuration);
    public DateTime? NextRunDate => Job.NextRunDate;
    public string NextRunDateText => DisplayFormat.Date(Job.NextRunDate);
    public long RunCount => Job.RunCount;
    public long FailureCount => Job.FailureCount;
    public string? Comments => Job.Comments;
    public string State => Job.State;
    public SchedulerJobHealth Health => Job.Health;
    /// <summary>
    /// Any health value other than the three listed shows as OK.
    /// </summary>
    public string HealthText => Job.Health switch
    {
        SchedulerJobHealth.Disabled => "Desabilitado",
        SchedulerJobHealth.Overdue => "Atrasado (possivelmente travado)",
        SchedulerJobHealth.LongRunning => "Rodando há mais de 1 hora",
        _ => "OK"
    };
}
