/*
 * View model tests over the test host and in-memory settings, with sessions that never reach a
 * database. They cover mode choice, validation and saving in the login dialog, tool commands
 * asking for a login before they run, and validation of the extraction lists. They also cover the
 * directory login check, the settings editor, the check-all list, the lock monitor's scripts and
 * cancel on leave, real-name session flags and the user details argument.
 */
using OracleTools2026.Data;
using OracleTools2026.Models;
using OracleTools2026.Services;
using OracleTools2026.Settings;
using OracleTools2026.ViewModels;
using OracleTools2026.ViewModels.Dialogs;
using OracleTools2026.ViewModels.ExtractDdl;
using OracleTools2026.ViewModels.ExtractUser;
using OracleTools2026.ViewModels.LockMonitor;
using OracleTools2026.ViewModels.Preferences;
using OracleTools2026.ViewModels.Sessions;
using OracleTools2026.ViewModels.UserDetails;

namespace OracleTools2026.Tests;

public class ViewModelTests
{
    /// <summary>A session that accepts any login, for the rules that run after a connect.</summary>
    private sealed class AcceptingSession : IOracleSession
    {
        public ConnectionInfo? Current { get; private set; }
        public bool IsConnected => Current is not null;
        public event EventHandler? ConnectionChanged;
        public Task TestAsync(ConnectionInfo connection, CancellationToken cancellationToken = default) => Task.CompletedTask;

        public Task ConnectAsync(ConnectionInfo connection, CancellationToken cancellationToken = default)
        {
            Current = connection;
            ConnectionChanged?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public Task<Oracle.ManagedDataAccess.Client.OracleConnection> OpenConnectionAsync(CancellationToken cancellationToken = default) =>
            throw new InvalidOperationException();
    }

    /// <summary>
    /// Uses a real OracleSession over the settings unless a session is passed in.
    /// </summary>
    private static LoginViewModel Login(MemorySettings settings, IOracleSession? session = null) =>
        new(session ?? new OracleSession(settings), settings, new SavedConnectionStore(settings));

    [Fact]
    public void LoginViewModel_picks_the_mode_from_the_last_data_source()
    {
        // The " as sysdba" suffix of the saved user becomes the privilege index, and the user is
        // shown upper-cased. host:port/service selects Basic mode, with ServiceKindIndex 0 meaning
        // a service name.
        var settings = new MemorySettings { LastLoginUser = "sys as sysdba", LastLoginDataSource = "dbhost:1522/ORCL" };
        var basic = Login(settings);
        Assert.Equal((ConnectionMode.Basic, "dbhost", 1522d, "ORCL", 0), (basic.Mode, basic.Host, basic.Port, basic.ServiceName, basic.ServiceKindIndex));
        Assert.Equal(("SYS", (int)DbaPrivilege.SysDba), (basic.User, basic.PrivilegeIndex));

        // A descriptor that ServerAddress cannot parse falls back to Direct mode, with the text
        // kept as it is.
        settings.LastLoginDataSource = "(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(HOST=a)(PORT=1521))(ADDRESS=(HOST=b)(PORT=1521)))(CONNECT_DATA=(SERVICE_NAME=X)))";
        var direct = Login(settings);
        Assert.Equal((ConnectionMode.Direct, settings.LastLoginDataSource), (direct.Mode, direct.DirectDataSource));

        // A bare alias selects TNS mode.
        settings.LastLoginDataSource = "PROD";
        var tns = Login(settings);
        Assert.Equal((ConnectionMode.Tns, "PROD"), (tns.Mode, tns.DataSource));
    }

    [Fact]
    public async Task LoginViewModel_refuses_incomplete_fields_with_their_messages()
    {
        var login = Login(new MemorySettings());
        Assert.Equal(ConnectionMode.Basic, login.Mode);
        // Checks run in order and only the first failure is reported: the host, then the port
        // range, then the SID once ServiceKindIndex 1 selects SID.
        Assert.False(await login.ConnectAsync());
        Assert.Equal("Informe o host.", login.ErrorMessage);
        login.Host = "dbhost";
        login.Port = 0;
        Assert.False(await login.ConnectAsync());
        Assert.Equal("Informe uma porta entre 1 e 65535.", login.ErrorMessage);
        login.Port = 1521;
        login.ServiceKindIndex = 1;
        Assert.False(await login.ConnectAsync());
        Assert.Equal("Informe o SID.", login.ErrorMessage);

        login.Mode = ConnectionMode.Tns;
        login.DataSource = "PROD";
        login.User = "scott";
        Assert.False(await login.ConnectAsync());
        // In TNS mode, a missing password produces the combined message.
        Assert.Equal("Informe usuário, senha e banco.", login.ErrorMessage);
    }

    [Fact]
    public async Task LoginViewModel_takes_the_privilege_typed_in_the_user_and_saves_the_connection()
    {
        var settings = new MemorySettings();
        var session = new AcceptingSession();
        var login = Login(settings, session);
        login.Mode = ConnectionMode.Direct;
        login.DirectDataSource = "(DESCRIPTION=(ADDRESS=(HOST=h)))";
        // A privilege typed after the user overrides PrivilegeIndex Normal.
        login.User = "sys as sysoper";
        login.Password = "x";
        login.PrivilegeIndex = (int)DbaPrivilege.Normal;
        login.SaveConnection = true;

        Assert.True(await login.ConnectAsync());
        Assert.Equal(("SYS", DbaPrivilege.SysOper), (session.Current!.User, session.Current.Privilege));
        var saved = Assert.Single(new SavedConnectionStore(settings).GetAll());
        // SavePassword was not set, so the password is empty. The saved user keeps the privilege,
        // and the alias is the display name.
        Assert.Equal(("SYS AS SYSOPER", "", "SYS AS SYSOPER@(DESCRIPTION=(ADDRESS=(HOST=h)))"), (saved.User, saved.Password, saved.Alias));
    }

    [Fact]
    public async Task LoginViewModel_failed_connect_shows_the_error_and_saves_nothing()
    {
        var settings = new MemorySettings();
        var login = Login(settings);
        login.Host = "127.0.0.1";
        // Nothing listens on this port, so the real connect fails.
        login.Port = DataTests.ClosedPort();
        login.ServiceName = "XE";
        login.User = "scott";
        login.Password = "tiger";
        login.SaveConnection = true;

        Assert.False(await login.ConnectAsync());
        Assert.NotEmpty(login.ErrorMessage);
        Assert.True(login.IsIdle);
        // Settings stay empty: neither the connection nor the last login is written after a
        // failure.
        Assert.Empty(settings.Values);
    }

    [Fact]
    public async Task Tool_command_asks_for_login_and_runs_nothing_when_refused()
    {
        var host = new TestHost();
        var services = host.Services(out var session, out var settings);
        var sessions = new SessionsViewModel(services, new SessionRepository(session),
            new RealNameDirectory(new ActiveDirectoryService(), new SavedDirectoryConnectionStore(settings)));
        sessions.AttachHost(host);

        // The session has no login, so the command asks the host for one, and the host's default
        // answer is false.
        await sessions.RefreshCommand.ExecuteAsync(null);

        Assert.Equal(1, host.LoginRequests);
        // Refusing the login opens no notice and leaves the status at its idle text.
        Assert.False(sessions.IsNoticeOpen);
        Assert.Equal("Pronto", sessions.StatusText);
    }

    [Fact]
    public async Task Extraction_tools_refuse_bad_manual_lists_and_empty_selections()
    {
        var host = new TestHost();
        var services = host.Services(out var session, out var settings);
        var ddl = new ExtractDdlViewModel(services, new DdlExtractor(session), new InvalidObjectRecompiler(session), new DdlOutputService(), settings);
        var users = new ExtractUserViewModel(services, new DatabaseUserRepository(session), new UserScriptGenerator(session), new DdlOutputService(), settings);

        // With the default source and nothing checked, the command stops at the first check. The
        // other sources then fail on an empty list and an empty manual text.
        await ddl.ExtractCommand.ExecuteAsync(null);
        Assert.Equal("Nenhum objeto marcado.", ddl.NoticeMessage);
        ddl.SourceIndex = (int)ExtractionSource.All;
        await ddl.ExtractCommand.ExecuteAsync(null);
        Assert.Equal("A lista está vazia.", ddl.NoticeMessage);
        ddl.SourceIndex = (int)ExtractionSource.Manual;
        await ddl.ExtractCommand.ExecuteAsync(null);
        Assert.Equal("Nenhum objeto informado na lista.", ddl.NoticeMessage);
        // Each line must be OWNER.NAME. Lines are upper-cased, and only the invalid ones are
        // listed: HR.X.Y has three parts and "SCOTT. EMP" contains a space.
        ddl.ManualList = "hr.emp\nHR.X.Y\nscott. emp";
        await ddl.ExtractCommand.ExecuteAsync(null);
        Assert.Equal("Lista de objetos inválida. Use OWNER.NOME, um por linha:\nHR.X.Y\nSCOTT. EMP", ddl.NoticeMessage);

        await users.ExtractCommand.ExecuteAsync(null);
        Assert.Equal("Nenhum usuário marcado.", users.NoticeMessage);
        users.SourceIndex = (int)ExtractionSource.Manual;
        await users.ExtractCommand.ExecuteAsync(null);
        Assert.Equal("Nenhum usuário informado na lista.", users.NoticeMessage);
        // A user containing '/' is invalid, while "scott" passes.
        users.ManualList = "scott\nhr/x";
        await users.ExtractCommand.ExecuteAsync(null);
        Assert.Equal("Lista de usuários inválida:\nHR/X", users.NoticeMessage);
        // Every refusal happens before any login request.
        Assert.Equal(0, host.LoginRequests);
    }

    [Fact]
    public async Task DirectoryLoginViewModel_refuses_a_named_user_without_password()
    {
        // The password check comes first, so the result does not depend on the domain.
        var login = new DirectoryLoginViewModel(new ActiveDirectoryService(), new SavedDirectoryConnectionStore(new MemorySettings()))
        {
            Domain = "directory.invalid",
            User = "ana",
        };

        Assert.False(await login.ConnectAsync());
        Assert.Equal("Informe a senha ou deixe o usuário em branco para usar a conta do Windows.", login.ErrorMessage);
        Assert.Null(login.Connection);
    }

    [Fact]
    public void SettingsViewModel_saves_the_edited_values_and_leaves_read_only_ones()
    {
        var settings = new MemorySettings();
        settings.SetFlag(SettingNames.IncludeHeaderOnDdlExtraction, true);
        settings.TnsNamesPath = "/a/tnsnames.ora";
        // A flag, a plain path and the saved-connection value, which the editor treats as
        // read-only, seed the editor.
        settings.SetValue(SettingNames.SavedOracleConnections, "cifrado");
        var viewModel = new SettingsViewModel(settings);

        viewModel.ReloadCommand.Execute(null);
        var items = viewModel.Items.ToDictionary(i => i.Name);
        Assert.True(items[SettingNames.IncludeHeaderOnDdlExtraction] is { IsFlag: true, IsOn: true });
        Assert.False(items[SettingNames.SavedOracleConnections].IsEditable);
        // Save stays disabled until a value changes.
        Assert.False(viewModel.SaveCommand.CanExecute(null));

        items[SettingNames.IncludeHeaderOnDdlExtraction].IsOn = false;
        items[SettingNames.TnsNamesPath].Value = "/b/tnsnames.ora";
        // The read-only value is edited too, to show that it is not written.
        items[SettingNames.SavedOracleConnections].Value = "outro";
        viewModel.SaveCommand.Execute(null);

        // Only the flag and the path are written, hence the count of 2.
        Assert.Equal("2 parâmetro(s) gravado(s).", viewModel.StatusMessage);
        Assert.False(settings.IncludeHeaderOnDdlExtraction);
        Assert.Equal("/b/tnsnames.ora", settings.TnsNamesPath);
        Assert.Equal("cifrado", settings.GetValue(SettingNames.SavedOracleConnections));
    }

    [Fact]
    public void CheckableItemList_AllChecked_follows_the_items()
    {
        var list = new CheckableItemList<DatabaseObjectItem>();
        // An empty list reads false.
        Assert.False(list.AllChecked);
        list.Reset(new[] { "A", "B", "C" }.Select(n => new DatabaseObjectItem(new DatabaseObject { Owner = "HR", Name = n, Type = "VIEW" })));
        list.Items[0].IsChecked = true;
        // One of three checked reads null, meaning mixed.
        Assert.Null(list.AllChecked);
        list.AllChecked = true;
        Assert.Equal(3, list.CheckedCount);
        // Setting null after all were checked unchecks them all, so the value reads false.
        list.AllChecked = null;
        Assert.False(list.AllChecked);
    }

    [Fact]
    public async Task LockMonitor_finds_the_shipped_scripts_and_enables_their_commands()
    {
        var store = new LockScriptStore();
        // Indices 0 and 1 are the two shipped scripts. Each one's text is checked for a name it
        // queries.
        Assert.True(store.Exists(0) && store.Exists(1));
        Assert.Contains("BLOCKING_SESSION", await store.LoadAsync(0));
        Assert.Contains("GV$LOCKED_OBJECT", await store.LoadAsync(1));

        var host = new TestHost();
        var services = host.Services(out var session, out _);
        var monitor = new LockMonitorViewModel(services, new ScriptRunner(session), store);
        monitor.AttachHost(host);
        // The start commands stay disabled until activation loads the scripts.
        Assert.False(monitor.StartScript1Command.CanExecute(null));
        await monitor.ActivateAsync();
        Assert.True(monitor.StartScript1Command.CanExecute(null) && monitor.StartScript2Command.CanExecute(null));
        Assert.False(monitor.IsNoticeOpen);

        // A start still waiting at the login when the tool is left never begins its loop.
        var login = new TaskCompletionSource<bool>();
        // The login dialog stays pending until the test completes this task.
        host.PendingLogin = login.Task;
        var start = monitor.StartScript1Command.ExecuteAsync(null);
        // Leaving the tool while the login is pending must keep monitoring from starting once the
        // login later succeeds.
        monitor.Deactivate();
        login.SetResult(true);
        // The bounded wait keeps a loop that did start from hanging the test. The second
        // Deactivate stops any such loop before the asserts.
        await Task.WhenAny(start, Task.Delay(2000));
        var finished = start.IsCompleted;
        monitor.Deactivate();
        Assert.True(finished);
        Assert.False(monitor.IsMonitoring);
    }

    [Fact]
    public void SessionItem_flags_logins_of_different_people()
    {
        // Only the user and the OS user vary between sessions.
        static DatabaseSession Session(string user, string osUser) =>
            new(1, 10, 20, user, osUser, "pc", "ACTIVE", "app", "USER", "", null, "WAITING");
        // The map ignores case in keys. The second name differs from the first only in case,
        // accents and surrounding spaces.
        var names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["SCOTT"] = "José Souza", [@"CORP\jose"] = " jose souza ", ["bob"] = "Bob Lima",
        };

        // Real names that match after normalizing are not flagged, and different names are
        // flagged. An OS user with no known name cannot be compared, so it is not flagged.
        Assert.False(new SessionItem(Session("SCOTT", @"CORP\JOSE"), names).IsDifferentPerson);
        Assert.True(new SessionItem(Session("scott", "bob"), names).IsDifferentPerson);
        Assert.False(new SessionItem(Session("SCOTT", "unknown"), names).IsDifferentPerson);
        // Names that differ by a single letter do not count as the same.
        Assert.False(RealNameDirectory.AreSameName("Ana", "Ane"));
    }

    [Fact]
    public async Task UserDetails_searches_the_argument_on_activation_and_refuses_a_blank_name()
    {
        var host = new TestHost();
        var services = host.Services(out var session, out var settings);
        var details = new UserDetailsViewModel(services, new DatabaseUserRepository(session), new UserScriptGenerator(session),
            new DdlExtractor(session), new DdlOutputService(), new ActiveDirectoryService(), settings);
        details.AttachHost(host);

        // SetToolArgument upper-cases the name and asks for no login. Activation runs the search,
        // hence exactly one login request.
        details.SetToolArgument("scott");
        Assert.Equal("SCOTT", details.UserName);
        Assert.Equal(0, host.LoginRequests);
        await details.ActivateAsync();
        Assert.Equal(1, host.LoginRequests);

        details.UserName = "  ";
        await details.SearchUserCommand.ExecuteAsync(null);
        Assert.Equal("Informe o nome do usuário.", details.NoticeMessage);
        // A blank name is refused before any login is requested, so the count stays at 1.
        Assert.Equal(1, host.LoginRequests);
    }
}
