/*
 * Holds the choices for how the target database is addressed, and the health states reported for
 * scheduler jobs.
 */
namespace OracleTools2026.Models;

/// <summary>How the target database is specified.</summary>
public enum ConnectionMode
{
    /// <summary>Host, port and service name.</summary>
    Basic,

    /// <summary>Service alias resolved from the <c>tnsnames.ora</c> file.</summary>
    Tns,

    /// <summary>Full connect descriptor typed manually.</summary>
    Direct,
}

public enum SchedulerJobHealth
{
    Ok,
    Disabled,
    Overdue,

    /// <summary>The latest run has been running longer than its <c>MAX_RUN_DURATION</c> threshold.</summary>
    LongRunning,
}
