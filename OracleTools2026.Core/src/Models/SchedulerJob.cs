/*
 * One scheduler job as the repository reads it, with the health state worked out from its flags.
 */
namespace OracleTools2026.Models;

/// <summary>
/// A positional record whose Health is not stored but is recomputed on each read from Enabled,
/// PastNextRunDate, State and StartedMoreThanOneHourAgo.
/// </summary>
public sealed record SchedulerJob(
    DateTime? CreatedAt,
    DateTime? LastDdlAt,
    string Owner,
    string Name,
    string Action,
    bool Enabled,
    string JobType,
    string ProgramOwner,
    string ProgramName,
    string ScheduleOwner,
    string ScheduleName,
    string ScheduleType,
    string RepeatInterval,
    DateTime? LastStartDate,
    TimeSpan? LastRunDuration,
    DateTime? NextRunDate,
    long RunCount,
    long FailureCount,
    string? Comments,
    string State,
    bool PastNextRunDate,
    bool StartedMoreThanOneHourAgo)
{
    public string QualifiedName => Owner + "." + Name;

    /// <summary>
    /// The checks run in order and the first match wins, so a disabled job past its next run shows
    /// as Disabled, not Overdue, and LongRunning needs State to be exactly "RUNNING", compared
    /// case-sensitively.
    /// </summary>
    public SchedulerJobHealth Health =>
        !Enabled ? SchedulerJobHealth.Disabled
        : PastNextRunDate ? SchedulerJobHealth.Overdue
        : State == "RUNNING" && StartedMoreThanOneHourAgo ? SchedulerJobHealth.LongRunning
        : SchedulerJobHealth.Ok;
}
