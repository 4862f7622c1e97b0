/*
 * Describes a directory server binding and formats its LDAP path and a display label.
 */
namespace OracleTools2026.Models;

/// <summary>
/// Parâmetros para leitura do diretório Windows/Active Directory.
/// </summary>
public sealed record DirectoryConnection(string Domain, string Port, string User, string Password)
{
    /// <summary>
    /// A blank user selects the current Windows sign-in.
    /// </summary>
    public bool UsesWindowsCredentials => string.IsNullOrWhiteSpace(User);

    public string Path
    {
        get
        {
            var d = Domain.Trim();
            return d == ""
                ? ""
                : Port.Trim() is "" ? "LDAP://" + d : "LDAP://" + d + ":" + Port.Trim();
        }
    }

    public override string ToString()
        => (UsesWindowsCredentials ? "conta do Windows" : User) + "@" + (Domain.Trim().Length > 0 ? Domain.Trim() : "domínio atual");
}
