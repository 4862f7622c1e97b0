/*
 * These strings are the keys handed to IToolNavigator.Open. Each must match the key under which
 * the tool is registered, so renaming a value breaks navigation to that tool even though the code
 * still compiles.
 */
namespace OracleTools2026.Presentation;

/// <summary>
/// Registry commands of the tools, used to open one tool from another
/// through <see cref="IToolNavigator"/>.
/// </summary>
public static class ToolCommands
{
    public const string ExtractDdl = "EXTRACT_DDL_SOURCE";
    public const string ExtractUser = "EXTRACT_DDL_USER";

    public const string UserDetails = "DETALHES_USER";

    public const string LockMonitor = "PROCURA_LOCK_BANCO";

    public const string Sessions = "SESSOES";

    public const string SchedulerJobs = "JOBS_DE_BANCO";

    public const string DatabaseLinks = "DBLINKS";
}
