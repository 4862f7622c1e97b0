/*
 * Reads user accounts from Active Directory over LDAP. Each call opens its own connection, binds
 * as DirectoryConnection says (a blank domain is the current domain, a blank port 389, a blank user
 * the current Windows account) and searches from the server's default naming context.
 */
using System.DirectoryServices.Protocols;
using System.Net;
using OracleTools2026.Models;
using DirectoryConnection = OracleTools2026.Models.DirectoryConnection;

namespace OracleTools2026.Services;

public sealed class ActiveDirectoryService
{
    private const int DefaultPort = 389;

    private static readonly string[] UserAttributes =
    [
        "sAMAccountName", "displayName", "description", "mail", "department", "title", "userAccountControl",
        "lockoutTime", "pwdLastSet", "lastLogonTimestamp", "accountExpires", "memberOf",
    ];

    /// <summary>Binds to the directory; throws with the server's message when it refuses.</summary>
    public void Test(DirectoryConnection connection)
    {
        using var ldap = Connect(connection);
    }

    /// <summary>
    /// User accounts, computers left out, whose login or display name contains the pattern ('*' a
    /// wildcard), ordered by login.
    /// </summary>
    public IReadOnlyList<DirectoryUser> FindUsers(DirectoryConnection connection, string pattern, CancellationToken cancellationToken)
    {
        using var ldap = Connect(connection);
        cancellationToken.ThrowIfCancellationRequested();
        // A '*' in the pattern stays a wildcard; empty parts are dropped, since LDAP refuses "**".
        var text = "*" + string.Concat(pattern.Trim().Split('*', StringSplitOptions.RemoveEmptyEntries).Select(part => Escape(part) + "*"));
        var filter = $"(&(objectClass=user)(!(objectClass=computer))(|(sAMAccountName={text})(displayName={text})))";
        var response = (SearchResponse)ldap.SendRequest(
            new SearchRequest(GetSearchBase(ldap), filter, SearchScope.Subtree, UserAttributes));

        return [.. response.Entries.Cast<SearchResultEntry>()
            .Select(ToUser)
            .OrderBy(user => user.Login, StringComparer.OrdinalIgnoreCase)];
    }

    private static LdapConnection Connect(DirectoryConnection connection)
    {
        var domain = connection.Domain.Trim();
        var port = connection.Port.Trim() is { Length: > 0 } text ? int.Parse(text) : DefaultPort;
        var identifier = new LdapDirectoryIdentifier(domain.Length > 0 ? domain : null, port);
        var ldap = connection.UsesWindowsCredentials
            ? new LdapConnection(identifier, null, AuthType.Negotiate)
            : new LdapConnection(identifier, new NetworkCredential(connection.User.Trim(), connection.Password), AuthType.Basic);
        ldap.SessionOptions.ProtocolVersion = 3;
        ldap.SessionOptions.ReferralChasing = ReferralChasingOptions.None;
        try
        {
            ldap.Bind();
            return ldap;
        }
        catch (LdapException ex)
        {
            ldap.Dispose();
            throw new InvalidOperationException(
                string.IsNullOrWhiteSpace(ex.ServerErrorMessage) ? ex.Message : ex.Message + " " + ex.ServerErrorMessage, ex);
        }
    }

    /// <summary>The root DSE's defaultNamingContext, else its first naming context.</summary>
    private static string GetSearchBase(LdapConnection ldap)
    {
        var response = (SearchResponse)ldap.SendRequest(
            new SearchRequest("", "(objectClass=*)", SearchScope.Base, "defaultNamingContext", "namingContexts"));
        var rootDse = response.Entries[0];
        return Values(rootDse, "defaultNamingContext").FirstOrDefault()
               ?? Values(rootDse, "namingContexts").FirstOrDefault()
               ?? "";
    }

    private static DirectoryUser ToUser(SearchResultEntry entry)
    {
        var flags = Number(entry, "userAccountControl") ?? 0;
        var passwordLastSet = Number(entry, "pwdLastSet");
        return new DirectoryUser(
            Value(entry, "sAMAccountName"),
            Value(entry, "displayName"),
            Value(entry, "description"),
            Value(entry, "mail"),
            Value(entry, "department"),
            Value(entry, "title"),
            Disabled: (flags & 0x2) != 0,
            LockedOut: Number(entry, "lockoutTime") > 0,
            PasswordNeverExpires: (flags & 0x10000) != 0,
            MustChangePassword: passwordLastSet == 0,
            LastLogon: FileTime(Number(entry, "lastLogonTimestamp")),
            PasswordLastSet: FileTime(passwordLastSet),
            AccountExpires: FileTime(Number(entry, "accountExpires")),
            Groups: [.. Values(entry, "memberOf").Select(CommonName).Order(StringComparer.OrdinalIgnoreCase)]);
    }

    private static IEnumerable<string> Values(SearchResultEntry entry, string name) =>
        entry.Attributes.Contains(name) ? entry.Attributes[name].GetValues(typeof(string)).Cast<string>() : [];

    private static string Value(SearchResultEntry entry, string name) => Values(entry, name).FirstOrDefault() ?? "";

    private static long? Number(SearchResultEntry entry, string name) =>
        long.TryParse(Value(entry, name), out var value) ? value : null;

    /// <summary>A Windows file time; absent, 0 and Int64.MaxValue (never) give null.</summary>
    private static DateTime? FileTime(long? value) =>
        value is null or 0 or long.MaxValue ? null : DateTime.FromFileTime(value.Value);

    /// <summary>"CN=DBA Team,OU=Groups,DC=corp" gives "DBA Team".</summary>
    private static string CommonName(string distinguishedName)
    {
        var first = distinguishedName.Split(',')[0];
        return first.StartsWith("CN=", StringComparison.OrdinalIgnoreCase) ? first[3..] : distinguishedName;
    }

    /// <summary>Escapes a value for an LDAP filter (RFC 4515).</summary>
    private static string Escape(string value) => string.Concat(value.Select(ch => ch switch
    {
        '\\' => @"\5c",
        '*' => @"\2a",
        '(' => @"\28",
        ')' => @"\29",
        '\0' => @"\00",
        _ => ch.ToString(),
    }));
}
