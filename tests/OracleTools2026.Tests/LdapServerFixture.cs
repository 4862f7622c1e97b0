// Starts the throw-away OpenLDAP server of stubs/ldap/ (the stand-in for Active Directory) on
// 127.0.0.1 for the directory tests, and stops it by its PID at the end.
using System.Diagnostics;
using System.Net.Sockets;
using OracleTools2026.Models;

namespace OracleTools2026.Tests;

/// <summary>
/// xUnit creates this fixture once for the "ldap" collection. The constructor blocks until slapd
/// accepts TCP connections, and Dispose stops the server again.
/// </summary>
public sealed class LdapServerFixture : IDisposable
{
    public const string AnaDn = "cn=Ana Souza,ou=Usuarios,dc=localhost";
    public const string AnaPassword = "Senha123";

    /// <summary>
    /// The working folder has a fixed path under temp. A folder left from an earlier run is deleted
    /// first, so slapadd loads into an empty database.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "OracleTools2026.ldap");

    public LdapServerFixture()
    {
        var stubs = FindStubs();
        if (Directory.Exists(_folder))
        {
            Directory.Delete(_folder, recursive: true);
        }

        Directory.CreateDirectory(Path.Combine(_folder, "data"));
        var config = Path.Combine(_folder, "slapd.conf");
        // The config template's @DIR@ and @STUBS@ placeholders are replaced with the working
        // folder and the stubs folder.
        File.WriteAllText(config, File.ReadAllText(Path.Combine(stubs, "slapd.conf"))
            .Replace("@DIR@", _folder).Replace("@STUBS@", stubs));
        // slapadd loads the seed entries before slapd is started on them.
        Run("/usr/sbin/slapadd", "-f", config, "-l", Path.Combine(stubs, "seed.ldif"));

        // The port is free when it is picked, and slapd binds it just afterwards.
        Port = DataTests.ClosedPort();
        // Run waits for the started process to exit, so this call returns once slapd has detached.
        // Readiness is then polled with TCP connects.
        Run("/usr/sbin/slapd", "-f", config, "-h", $"ldap://127.0.0.1:{Port}/");
        WaitUntil(() =>
        {
            try
            {
                using var client = new TcpClient("127.0.0.1", Port);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        });
    }

    public int Port { get; }

    public DirectoryConnection Connection(string password = AnaPassword) =>
        new("127.0.0.1", Port.ToString(), AnaDn, password);

    public void Dispose()
    {
        // slapd.pid sits in the working folder. Waiting for it to disappear after the kill
        // confirms that the server has shut down before the folder is reused.
        var pidFile = Path.Combine(_folder, "slapd.pid");
        if (File.Exists(pidFile))
        {
            Run("kill", File.ReadAllText(pidFile).Trim());
            WaitUntil(() => !File.Exists(pidFile));
        }
    }

    private static string FindStubs()
    {
        // Walks up from the test binaries folder, so the stubs are found however deep the build
        // output lies.
        for (var folder = new DirectoryInfo(AppContext.BaseDirectory); folder is not null; folder = folder.Parent)
        {
            var stubs = Path.Combine(folder.FullName, "stubs", "ldap");
            if (Directory.Exists(stubs))
            {
                return stubs;
            }
        }

        throw new DirectoryNotFoundException("stubs/ldap not found");
    }

    private static void Run(string program, params string[] arguments)
    {
        // Only stderr is redirected. It is read to the end before WaitForExit, so a full pipe
        // cannot stall the child process.
        using var process = Process.Start(new ProcessStartInfo(program, arguments) { RedirectStandardError = true })!;
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0)
        {
            throw new InvalidOperationException($"{program} failed: {error}");
        }
    }

    private static void WaitUntil(Func<bool> condition)
    {
        // Polls every 100 ms for up to 15 seconds, then throws.
        var deadline = DateTime.UtcNow.AddSeconds(15);
        while (!condition())
        {
            if (DateTime.UtcNow > deadline)
            {
                throw new TimeoutException("slapd did not answer in time");
            }

            Thread.Sleep(100);
        }
    }
}

/// <summary>
/// Every test class marked [Collection("ldap")] shares this one fixture instance.
/// </summary>
[CollectionDefinition("ldap")]
public sealed class LdapCollection : ICollectionFixture<LdapServerFixture>;
