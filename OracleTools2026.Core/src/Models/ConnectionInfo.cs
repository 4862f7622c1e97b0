/*
 * Holds the choices for how the target database is addressed, the health states reported for
 * scheduler jobs, and the login data of a session with the texts and connection string built from it.
 */
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;

namespace OracleTools2026.Models;

/// <summary>How the target database is specified.</summary>
public enum ConnectionMode
{
    /// <summary>Service alias resolved from the <c>tnsnames.ora</c> file.</summary>
    Tns,

    /// <summary>Full connect descriptor typed manually.</summary>
    Direct,

    /// <summary>Host, port and service name.</summary>
    Basic,
}

public enum SchedulerJobHealth
{
    Ok,
    Disabled,
    Overdue,

    /// <summary>The latest run has been running longer than its <c>MAX_RUN_DURATION</c> threshold.</summary>
    LongRunning,
}

/// <summary>Login data of one Oracle session.</summary>
public sealed class ConnectionInfo(string user, string password, string dataSource, DbaPrivilege privilege)
{
    public string User { get; } = user;
    public string Password { get; } = password;
    public string DataSource { get; } = dataSource;
    public DbaPrivilege Privilege { get; } = privilege;

    public bool IsComplete =>
        !string.IsNullOrWhiteSpace(User) && !string.IsNullOrWhiteSpace(Password) && !string.IsNullOrWhiteSpace(DataSource);

    /// <summary>
    /// The user as settings and saved connections keep it, e.g. "SYS AS SYSDBA"; SplitUser reads it back.
    /// </summary>
    public string StoredUser => Privilege == DbaPrivilege.Normal ? User : User + " AS " + PrivilegeName(Privilege);

    /// <summary>The data source on one line, so a multi-line descriptor fits a title.</summary>
    public string DataSourceDisplay => Regex.Replace(DataSource, @"\s+", " ").Trim();

    public string DisplayName => StoredUser + "@" + DataSourceDisplay;

    public string BuildConnectionString()
    {
        var builder = new OracleConnectionStringBuilder
        {
            UserID = User,
            Password = Password,
            DataSource = DataSource,
        };
        if (Privilege != DbaPrivilege.Normal)
        {
            builder.DBAPrivilege = PrivilegeName(Privilege);
        }

        return builder.ConnectionString;
    }

    /// <summary>"scott as sysdba" gives ("scott", SysDba); null gives ("", Normal).</summary>
    public static (string user, DbaPrivilege privilege) SplitUser(string? text)
    {
        var user = (text ?? "").Trim();
        foreach (var privilege in new[] { DbaPrivilege.SysDba, DbaPrivilege.SysOper })
        {
            var match = Regex.Match(user, @"^(.*?)\s+AS\s+" + PrivilegeName(privilege) + "$", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                return (match.Groups[1].Value, privilege);
            }
        }

        return (user, DbaPrivilege.Normal);
    }

    public static string PrivilegeName(DbaPrivilege privilege) => privilege switch
    {
        DbaPrivilege.SysDba => "SYSDBA",
        DbaPrivilege.SysOper => "SYSOPER",
        _ => "NORMAL",
    };
}
