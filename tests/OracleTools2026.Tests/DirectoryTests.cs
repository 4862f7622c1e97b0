/*
 * Directory tests that run against the LDAP server started by LdapServerFixture. The "ldap"
 * collection shares one server across these tests. They cover the bind and save rules of the
 * directory login dialog, the directory lookup report in UserDetailsViewModel, and how
 * RealNameDirectory maps logins to display names.
 */
using OracleTools2026.Data;
using OracleTools2026.Models;
using OracleTools2026.Services;
using OracleTools2026.Settings;
using OracleTools2026.ViewModels.Dialogs;
using OracleTools2026.ViewModels.UserDetails;

namespace OracleTools2026.Tests;

[Collection("ldap")]
public class DirectoryTests(LdapServerFixture server)
{
    /// <summary>
    /// Builds the login dialog view model over a real directory service and a store on the given
    /// settings, preloaded with a connection.
    /// </summary>
    private static DirectoryLoginViewModel Login(MemorySettings settings, DirectoryConnection connection)
    {
        var login = new DirectoryLoginViewModel(new ActiveDirectoryService(), new SavedDirectoryConnectionStore(settings));
        login.Initialize(connection);
        return login;
    }

    [Fact]
    public async Task DirectoryLogin_binds_and_saves_the_password_only_when_asked()
    {
        var settings = new MemorySettings();
        var store = new SavedDirectoryConnectionStore(settings);
        var login = Login(settings, server.Connection());
        login.SaveConnection = true;

        Assert.True(await login.ConnectAsync());
        Assert.Equal(server.Connection(), login.Connection);
        // With SaveConnection on and SavePassword off, the connection is stored, but its single
        // entry reports no password.
        Assert.False(Assert.Single(store.GetAll()).HasPassword);

        login.SavePassword = true;
        // Connecting again with SavePassword on saves under the same alias. The store still holds
        // one entry, which now carries the full connection including the password.
        Assert.True(await login.ConnectAsync());
        Assert.Equal(server.Connection(), Assert.Single(store.GetAll()).Connection);

        // A password other than the seeded one fails the bind. ConnectAsync returns false, the
        // message mentions credentials and no connection is set.
        var wrong = Login(new MemorySettings(), server.Connection("errada"));
        Assert.False(await wrong.ConnectAsync());
        Assert.Contains("credential", wrong.ErrorMessage, StringComparison.OrdinalIgnoreCase);
        Assert.Null(wrong.Connection);
    }

    [Fact]
    public async Task UserDetails_locates_directory_users_with_their_flags_and_groups()
    {
        // DirectoryAnswer is what the host returns when a directory login is requested.
        // SearchDatabase set to false limits the lookup to the directory.
        var host = new TestHost { DirectoryAnswer = server.Connection() };
        var services = host.Services(out var session, out var settings);
        var details = new UserDetailsViewModel(services, new DatabaseUserRepository(session), new UserScriptGenerator(session),
            new DdlExtractor(session), new DdlOutputService(), new ActiveDirectoryService(), settings)
        {
            SearchDatabase = false,
            LocatePattern = "a",
        };
        details.AttachHost(host);

        await details.LocateUserCommand.ExecuteAsync(null);
        // Line endings are normalized so the raw-string expectations below match whatever newline
        // the report uses.
        var report = details.LocateReport.ReplaceLineEndings("\n");
        Assert.Contains("""
            ana.souza - ANA SOUZA
            E-mail: ana.souza@localhost
            Departamento: Banco de Dados
            Cargo: DBA
            Conta desabilitada: Não
            Conta bloqueada: Não
            Senha nunca expira: Sim
            Trocar senha no próximo logon: Não
            """, report);
        Assert.Contains("Membro dos grupos:\n- Acesso VPN\n- DBAs\n", report);
        Assert.Contains("bruno.lima - BRUNO LIMA", report);
        Assert.Contains("Conta desabilitada: Sim\nConta bloqueada: Não\nSenha nunca expira: Não\nTrocar senha no próximo logon: Sim", report);
        Assert.Contains("Conta desabilitada: Não\nConta bloqueada: Sim", report);
        // Entries in the report are ordered by login name.
        Assert.True(report.IndexOf("ana.souza") < report.IndexOf("bruno.lima") && report.IndexOf("bruno.lima") < report.IndexOf("carla.dias"));
        // Only the directory is searched, so no Oracle login is requested.
        Assert.Equal(0, host.LoginRequests);

        // A run of '*' acts as a wildcard. This pattern matches the first seeded user but not the
        // second.
        details.LocatePattern = "an**za";
        await details.LocateUserCommand.ExecuteAsync(null);
        Assert.Contains("ana.souza - ANA SOUZA", details.LocateReport);
        Assert.DoesNotContain("bruno.lima", details.LocateReport);

        details.LocatePattern = "zzz";
        await details.LocateUserCommand.ExecuteAsync(null);
        // When nothing matches, the report has a not-found line that names the pattern.
        Assert.Contains("Nenhum resultado encontrado no AD para zzz", details.LocateReport);
    }

    [Fact]
    public async Task RealNameDirectory_resolves_logins_through_the_first_saved_connection()
    {
        var store = new SavedDirectoryConnectionStore(new MemorySettings());
        // A single saved connection is stored, and every lookup goes through it.
        store.Save(new SavedDirectoryConnection("stand-in", server.Connection()));
        // The inputs mix a domain-prefixed login, an upper-cased login, one with '@', a login the
        // directory lacks and an empty string.
        var names = await new RealNameDirectory(new ActiveDirectoryService(), store)
            .ResolveAsync([@"LOCALHOST\ana.souza", "BRUNO.LIMA", "carla.dias@localhost", "ghost", ""], CancellationToken.None);

        // Only the three resolvable logins get entries. The first key is read back with different
        // casing, which shows that keys are compared without case.
        Assert.Equal(3, names.Count);
        Assert.Equal("Ana Souza", names[@"localhost\ANA.SOUZA"]);
        Assert.Equal("Bruno Lima", names["BRUNO.LIMA"]);
        Assert.Equal("Carla Dias", names["carla.dias@localhost"]);
    }
}
