/*
 * Finds the real names of logins in the directory, so the sessions tool can show who is behind a
 * database login and an operating system user.
 */
using System.Globalization;
using System.Text;
using OracleTools2026.Models;
using OracleTools2026.Settings;

namespace OracleTools2026.Services;

public sealed class RealNameDirectory(ActiveDirectoryService directory, ISavedDirectoryConnectionStore savedConnections)
{
    /// <summary>Equal ignoring case, accents and surrounding spaces.</summary>
    public static bool AreSameName(string first, string second) =>
        string.Equals(Plain(first), Plain(second), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Maps each login, as given, to its display name; logins the directory doesn't know are left out.
    /// Uses the first saved directory connection, else the current domain with the Windows account;
    /// a saved connection without its password keeps its domain and port with the Windows account.
    /// </summary>
    public Task<IReadOnlyDictionary<string, string>> ResolveAsync(IEnumerable<string> logins, CancellationToken cancellationToken)
    {
        var saved = savedConnections.GetAll().FirstOrDefault();
        var connection = saved is null ? new DirectoryConnection("", "", "", "")
            : saved.HasPassword ? saved.Connection : saved.Connection with { User = "", Password = "" };
        var names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var login in logins.Where(l => !string.IsNullOrWhiteSpace(l)).Distinct(StringComparer.OrdinalIgnoreCase))
        {
            cancellationToken.ThrowIfCancellationRequested();
            var account = AccountName(login);
            var user = directory.FindUsers(connection, account, cancellationToken)
                .FirstOrDefault(u => u.Login.Equals(account, StringComparison.OrdinalIgnoreCase));
            if (user is { DisplayName.Length: > 0 })
            {
                names[login] = user.DisplayName;
            }
        }

        return Task.FromResult<IReadOnlyDictionary<string, string>>(names);
    }

    /// <summary>"CORP\ana" and "ana@corp.local" give "ana".</summary>
    private static string AccountName(string login)
    {
        var name = login.Trim();
        name = name[(name.LastIndexOf('\\') + 1)..];
        var at = name.IndexOf('@');
        return at >= 0 ? name[..at] : name;
    }

    private static string Plain(string text) => string.Concat(text.Trim().Normalize(NormalizationForm.FormD)
        .Where(ch => CharUnicodeInfo.GetUnicodeCategory(ch) != UnicodeCategory.NonSpacingMark));
}
