/*
 * Wraps one database session as a checkable row that exposes the session's fields for display. It
 * also carries the real names looked up for both the database login and the OS user.
 * IsDifferentPerson is computed once in the constructor and flags rows whose two logins resolve to
 * different people.
 */
using System.Collections.Generic;
using OracleTools2026.Formatting;
using OracleTools2026.Models;
using OracleTools2026.Services;

namespace OracleTools2026.ViewModels.Sessions;

public sealed class SessionItem : CheckableItem
{
    public SessionItem(DatabaseSession session, IReadOnlyDictionary<string, string> realNames)
    {
        Session = session;
        // A login missing from realNames gets an empty string; because both names must be
        // non-empty, an unknown name never counts as a different person (for example, real name
        // "Ana" with no OS-user entry leaves the flag false).
        UserRealName = realNames.GetValueOrDefault(session.UserName, "");
        OsUserRealName = realNames.GetValueOrDefault(session.OsUser, "");
        // So faz sentido destacar quando o login do Oracle e o do sistema operacional sao de
        // pessoas diferentes - se o mesmo real name aparece nos dois, nao ha nada a chamar atencao.
        IsDifferentPerson = UserRealName.Length > 0 && OsUserRealName.Length > 0
            && !RealNameDirectory.AreSameName(UserRealName, OsUserRealName);
    }

    public DatabaseSession Session { get; }

    public int InstanceId => Session.InstanceId;
    public long Sid => Session.Sid;
    public long SerialNumber => Session.SerialNumber;
    public string UserName => Session.UserName;
    public string UserRealName { get; }
    public string OsUser => Session.OsUser;
    public string OsUserRealName { get; }
    public string Machine => Session.Machine;
    public string Status => Session.Status;
    public string Program => Session.Program;
    public string Type => Session.Type;
    public string Module => Session.Module;
    public DateTime? LogonTime => Session.LogonTime;
    /// <summary>
    /// The text is always built from Session.LogonTime, so it stays in step with the raw LogonTime
    /// value.
    /// </summary>
    public string LogonTimeText => DisplayFormat.Date(Session.LogonTime);
    public string State => Session.State;
    /// <summary>
    /// Set only in the constructor; later changes to the directory do not update an existing row.
    /// </summary>
    public bool IsDifferentPerson { get; }
}
