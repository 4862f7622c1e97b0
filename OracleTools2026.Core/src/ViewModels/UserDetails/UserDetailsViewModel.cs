/*
 * Looks up one database account and shows it as a tree, loading details, roles and direct object
 * grants off the UI thread and building nodes for profile, quotas, system privileges and roles
 * that fetch their children only when expanded. Later commands all start from that tree:
 * expand-all loads every pending node, the report walks the expanded nodes, and the script and DDL
 * commands open generated text in an editor. A separate locate command searches the session's
 * directory connection and/or the database and writes one combined text report. Most work runs
 * through the inherited RunAsync, and commands marked with IsIdle can run only while IsIdle is
 * true.
 */
using System.Collections.ObjectModel;
using System.Text;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OracleTools2026.Data;
using OracleTools2026.Formatting;
using OracleTools2026.Models;
using OracleTools2026.Presentation;
using OracleTools2026.Services;
using OracleTools2026.Settings;

namespace OracleTools2026.ViewModels.UserDetails;

public sealed partial class UserDetailsViewModel : ToolViewModelBase, IToolArgumentReceiver
{
	/// <summary>
	/// Collaborators come from the constructor and are never replaced.
	/// </summary>
	private readonly DatabaseUserRepository _repository;
	private readonly UserScriptGenerator _generator;
	private readonly DdlExtractor _ddlExtractor;
	private readonly DdlOutputService _output;
	private readonly ActiveDirectoryService _directory;
	private readonly IAppSettings _settings;

	/// <remarks>Conexão ao Active Directory mantida na sessão.</remarks>
	private DirectoryConnection? _directoryConnection;

	/// <remarks>Pesquisa solicitada por argumento antes de a interface ser exibida.</remarks>
	private bool _searchOnActivate;

	/// <summary>
	/// Holds at most one node, the searched account's root, so a tree control can bind to a
	/// collection; this class changes it only in SetRoot.
	/// </summary>
	public ObservableCollection<UserTreeNode> RootNodes { get; } = new();

	/// <summary>
	/// Starts the generated string properties as empty strings rather than null and checks both
	/// search targets by default.
	/// </summary>
	public UserDetailsViewModel(
		ToolServices services,
		DatabaseUserRepository repository,
		UserScriptGenerator generator,
		DdlExtractor ddlExtractor,
		DdlOutputService output,
		ActiveDirectoryService directory,
		IAppSettings settings)
		: base(services, "Detalhes do usuário")
	{
		_repository = repository;
		_generator = generator;
		_ddlExtractor = ddlExtractor;
		_output = output;
		_directory = directory;
		_settings = settings;
		UserName = string.Empty;
		LocatePattern = string.Empty;
		SearchDirectory = true;
		SearchDatabase = true;
		LocateReport = string.Empty;
		DirectoryText = "Active Directory: não conectado";
	}

	/// <summary>No da arvore atualmente selecionado.</summary>
	[ObservableProperty]
	private UserTreeNode? _selectedNode;

	/// <summary>Raiz da arvore do usuario pesquisado.</summary>
	public UserTreeNode? RootNode => RootNodes.Count > 0 ? RootNodes[0] : null;

	/// <summary>Texto do campo "Usuário".</summary>
	[ObservableProperty]
	private string _userName;

	/// <summary>Texto do campo "Localizar usuarios (nome/login)".</summary>
	[ObservableProperty]
	private string _locatePattern;

	/// <summary>
	/// Read once when LocateUserAsync starts, so changing it during a search does not affect that
	/// search.
	/// </summary>
	[ObservableProperty]
	private bool _searchDirectory;

	/// <summary>
	/// Read once when LocateUserAsync starts, like SearchDirectory.
	/// </summary>
	[ObservableProperty]
	private bool _searchDatabase;

	/// <summary>Texto do resultado da busca.</summary>
	[ObservableProperty]
	public partial string LocateReport { get; private set; }

	/// <summary>Texto do rotulo da conexao ao Active Directory.</summary>
	[ObservableProperty]
	public partial string DirectoryText { get; private set; }

	/// <summary>Emitido apos uma pesquisa bem-sucedida (para o historico).</summary>
	public event EventHandler? UserSearched;

	/// <summary>
	/// Uppercases the argument (for example "scott" becomes "SCOTT"). If the view is active, the
	/// search starts at once without being awaited; otherwise the flag defers it to
	/// OnActivatedAsync.
	/// </summary>
	public void SetToolArgument(string argument)
	{
		UserName = argument.ToUpperInvariant();
		if (IsActivated)
		{
			_ = SearchUserAsync();
		}
		else
		{
			_searchOnActivate = true;
		}
	}

	/// <summary>
	/// Clears the flag before awaiting, so one argument triggers only one search even if activation
	/// happens again.
	/// </summary>
	protected override async Task OnActivatedAsync()
	{
		if (_searchOnActivate)
		{
			_searchOnActivate = false;
			await SearchUserAsync();
		}
	}

	/// <summary>
	/// Drops the tree so data read from the previous connection is not shown against the new one.
	/// </summary>
	protected override Task OnConnectionChangedAsync()
	{
		SetRoot(null);
		return Task.CompletedTask;
	}

	/// <summary>
	/// RootNode is computed from RootNodes and has no backing field, so its change notification
	/// must be raised by hand after the collection changes.
	/// </summary>
	private void SetRoot(UserTreeNode? root)
	{
		RootNodes.Clear();
		if (root is not null)
		{
			RootNodes.Add(root);
		}

		SelectedNode = root;
		OnPropertyChanged(nameof(RootNode));
	}

	[RelayCommand(CanExecute = nameof(IsIdle))]
	private async Task SearchUserAsync()
	{
		// " scott " becomes "SCOTT"; an empty or blank name shows an error and sends no query.
		var userName = UserName.Trim().ToUpperInvariant();
		if (userName.Length == 0)
		{
			ShowError("Informe o nome do usuário.");
			return;
		}

		// Filled inside the RunAsync lambda and read after it returns.
		OracleTools2026.Models.UserDetails? details = null;
		IReadOnlyList<RoleGrant> roles = [];
		IReadOnlyList<ObjectPrivilegeGrant> grants = [];
		var ok = await RunAsync("Pesquisando o usuário " + userName, async (_, ct) =>
		{
			// The details query runs first; null means the account does not exist, so the roles
			// and grants queries are skipped.
			details = await Task.Run(() => _repository.GetDetailsAsync(userName, ct), ct);
			if (details is null)
			{
				return;
			}

			roles = await Task.Run(() => _repository.GetRolesAsync(userName, ct), ct);
			grants = await Task.Run(() => _repository.GetObjectPrivilegesAsync(userName, ct), ct);
		});
		// When RunAsync reports false, the current tree is left as it was.
		if (!ok)
		{
			return;
		}
		// A missing account clears any earlier tree, so it cannot be mistaken for the result.
		if (details is null)
		{
			SetRoot(null);
			ShowError("Usuário " + userName + " não encontrado.");
			return;
		}

		SetRoot(BuildTree(details, roles, grants));
		// Writes the normalized name back to the field. UserSearched is raised only after a
		// successful search.
		UserName = userName;
		UserSearched?.Invoke(this, EventArgs.Empty);
		StatusText = "Usuário " + userName + " pesquisado às " + Now();
	}

	/// <summary>Monta a arvore: atributos, Roles, Grants e nós sob demanda.</summary>
	private static UserTreeNode BuildTree(OracleTools2026.Models.UserDetails details, IReadOnlyList<RoleGrant> roles, IReadOnlyList<ObjectPrivilegeGrant> grants)
	{
		// The profile node queries by profile name, while the Tablespaces and Privileges nodes
		// query by the account name.
		var root = new UserTreeNode(details.Name, UserTreeNodeKind.User, details.Name);
		root.AddInfo("STATUS: " + details.Status);
		root.AddInfo("DEFAULT TABLESPACE: " + details.DefaultTablespace);
		root.AddInfo("TEMPORARY TABLESPACE: " + details.TemporaryTablespace);
		root.AddLazy("PROFILE: " + details.Profile, UserTreeNodeKind.Profile, details.Profile);
		root.AddInfo("CRIADO EM: " + DisplayFormat.Date(details.CreatedAt));
		// The lock and expiry lines appear only when those dates are set; last login always has a
		// line, with "Sem registro" when it is null.
		if (details.LockDate is not null)
		{
			root.AddInfo("DATA DE LOCK: " + DisplayFormat.Date(details.LockDate));
		}

		if (details.ExpiryDate is not null)
		{
			root.AddInfo("DATA DE EXPIRAÇÃO: " + DisplayFormat.Date(details.ExpiryDate));
		}

		root.AddInfo("ÚLTIMO LOGIN: " + (details.LastLogin is null ? "Sem registro" : DisplayFormat.Date(details.LastLogin)));
		root.AddLazy("Tablespaces", UserTreeNodeKind.Quotas, details.Name);
		root.AddLazy("Privilégios", UserTreeNodeKind.SystemPrivileges, details.Name);
		var rolesNode = root.AddInfo("Roles");
		foreach (var role in roles)
		{
			var text = role.Role + ": " + (role.IsDefault ? "DEFAULT" : "NÃO DEFAULT") + " " + (role.AdminOption ? "COM" : "SEM") + " ADMIN OPTION";
			rolesNode.AddLazy(text, UserTreeNodeKind.Role, role.Role);
		}
		// Called after the loop, so it sees the final list of role children.
		rolesNode.AddEmptyMarker("Nenhuma role");
		var grantsNode = root.AddInfo("Grants");
		AddObjectGrantNodes(grantsNode, grants);
		grantsNode.AddEmptyMarker("Nenhum grant direto ao usuário");
		// Roles and Grants open expanded, so their children are visible and are included in the
		// report, which descends only into expanded nodes.
		rolesNode.IsExpanded = true;
		grantsNode.IsExpanded = true;
		root.IsExpanded = true;
		return root;
	}

	/// <summary>
	/// Groups in two levels: by object type (an empty type goes under "OUTROS"), then by qualified
	/// name. Each object gets one node whose label merges all its rows. The node keeps the object's
	/// first row as its Grant, which CanOpenDdl and OpenObjectDdlAsync read.
	/// </summary>
	private static void AddObjectGrantNodes(UserTreeNode parent, IReadOnlyList<ObjectPrivilegeGrant> grants)
	{
		foreach (var byType in grants.GroupBy(g => g.ObjectType.Length > 0 ? g.ObjectType : "OUTROS"))
		{
			var typeNode = parent.AddInfo(byType.Key);
			foreach (var byObject in byType.GroupBy(g => g.QualifiedName))
			{
				var first = byObject.First();
				typeNode.Add(new UserTreeNode(FormatGrant(byObject.ToList()), UserTreeNodeKind.ObjectGrant, first.QualifiedName, first));
			}
		}
	}

	/// <summary>Rotulo do grant: "SELECT, INSERT ON SCHEMA.OBJETO" (colunas entre parênteses, grantable "WITH GRANT OPTION").</summary>
	private static string FormatGrant(IReadOnlyList<ObjectPrivilegeGrant> grants)
	{
		// Each whole-object privilege is listed on its own, while column privileges are grouped by
		// privilege and grantable flag. For example, rows SELECT, UPDATE on column A and UPDATE on
		// column B give "SELECT, UPDATE (A, B) ON" plus the qualified name. The list must be
		// non-empty; grouping guarantees this.
		var privileges = grants
			.Where(g => g.Column is null)
			.Select(g => g.Grantable ? g.Privilege + " WITH GRANT OPTION" : g.Privilege);
		var columns = grants
			.Where(g => g.Column is not null)
			.GroupBy(g => (g.Privilege, g.Grantable))
			.Select(g => g.Key.Privilege + " (" + string.Join(", ", g.Select(c => c.Column)) + ")" + (g.Key.Grantable ? " WITH GRANT OPTION" : ""));
		var first = grants[0];
		// Directories are named "DIRECTORY" plus the bare object name instead of the qualified
		// name.
		var on = first.IsDirectory ? "DIRECTORY " + first.ObjectName : first.QualifiedName;
		return string.Join(", ", privileges.Concat(columns)) + " ON " + on;
	}

	private static string FormatSystemPrivilege(SystemPrivilegeGrant privilege) =>
		privilege.AdminOption ? privilege.Privilege + " WITH ADMIN OPTION" : privilege.Privilege;

	/// <summary>Carrega os filhos de um nó sob demanda ao expandi-lo.</summary>
	public async Task ExpandNodeAsync(UserTreeNode node)
	{
		// A node that is not lazy is left exactly as it is.
		if (!node.IsLazy)
		{
			return;
		}

		// While another operation is running, nothing is loaded and the node is collapsed so the
		// user can expand it again later. A failed or cancelled load also collapses it.
		var failed = IsBusy;
		if (!failed)
		{
			failed = !await RunAsync("Carregando " + node.Text, (_, ct) => LoadChildrenAsync(node, ct));
		}

		if (failed)
		{
			node.IsExpanded = false;
		}
		else
		{
			node.IsExpanded = true;
		}
	}

	private async Task LoadChildrenAsync(UserTreeNode node, CancellationToken cancellationToken)
	{
		// Children are built on a detached node and swapped in only at the end. A failure or
		// cancellation partway through therefore leaves the old children and IsLazy untouched, and
		// the node can be retried.
		var fresh = new UserTreeNode(string.Empty, UserTreeNodeKind.Info, string.Empty);
		// Kinds not handled below leave the new list empty, but the node is still cleared and
		// marked as loaded.
		switch (node.Kind)
		{
			case UserTreeNodeKind.Profile:
				var limits = await Task.Run(() => _repository.GetProfileLimitsAsync(node.Name, cancellationToken), cancellationToken);
				foreach (var byType in limits.GroupBy(limit => limit.ResourceType))
				{
					var typeNode = fresh.AddInfo(byType.Key);
					foreach (var limit in byType)
					{
						// Limits are grouped by resource type. A limit inherited from the DEFAULT
						// profile gets the suffix " (DEFAULT)".
						typeNode.AddInfo(limit.ResourceName + " = " + limit.Limit + (limit.InheritedFromDefault ? " (DEFAULT)" : ""));
					}
				}
				fresh.AddEmptyMarker("Profile sem limites");
				break;
			case UserTreeNodeKind.Quotas:
				var quotas = await Task.Run(() => _repository.GetQuotasAsync(node.Name, cancellationToken), cancellationToken);
				foreach (var quota in quotas)
				{
					// MaxBytes is dereferenced only when the quota is not unlimited.
					var limit = quota.IsUnlimited ? "UNLIMITED" : DisplayFormat.Bytes(quota.MaxBytes!.Value);
					fresh.AddInfo(quota.Tablespace + ": " + limit + " (em uso: " + DisplayFormat.Bytes(quota.UsedBytes) + ")");
				}
				fresh.AddEmptyMarker("Nenhuma cota");
				break;
			case UserTreeNodeKind.SystemPrivileges:
				var privileges = await Task.Run(() => _repository.GetSystemPrivilegesAsync(node.Name, cancellationToken), cancellationToken);
				foreach (var privilege in privileges)
				{
					fresh.AddInfo(FormatSystemPrivilege(privilege));
				}
				fresh.AddEmptyMarker("Nenhum privilégio de sistema");
				break;
			case UserTreeNodeKind.Role:
				// Three queries run in sequence against the role name, reusing the same repository
				// calls as for an account.
				var rolePrivileges = await Task.Run(() => _repository.GetSystemPrivilegesAsync(node.Name, cancellationToken), cancellationToken);
				var nestedRoles = await Task.Run(() => _repository.GetRolesAsync(node.Name, cancellationToken), cancellationToken);
				var grants = await Task.Run(() => _repository.GetObjectPrivilegesAsync(node.Name, cancellationToken), cancellationToken);
				foreach (var privilege in rolePrivileges)
				{
					fresh.AddInfo(FormatSystemPrivilege(privilege));
				}
				foreach (var nested in nestedRoles)
				{
					// Nested roles are added as lazy Role nodes, so a chain of roles is loaded one
					// level per expansion.
					fresh.AddLazy("ROLE " + nested.Role + (nested.AdminOption ? " WITH ADMIN OPTION" : ""), UserTreeNodeKind.Role, nested.Role);
				}
				AddObjectGrantNodes(fresh, grants);
				fresh.AddEmptyMarker("Role sem privilégios");
				break;
		}

		node.Children.Clear();
		foreach (var child in fresh.Children)
		{
			node.Children.Add(child);
		}
		// Marks the node as loaded, so later expansions do not query again.
		node.IsLazy = false;
	}

	/// <summary>Carrega todos os nós pendentes da arvore e a expande por completo.</summary>
	[RelayCommand(CanExecute = nameof(IsIdle))]
	private async Task ExpandAllAsync()
	{
		var root = RootNode;
		if (root is null)
		{
			ShowInfo("Pesquise um usuário primeiro.");
			return;
		}

		var ok = await RunAsync("Carregando todos os detalhes", async (progress, ct) =>
		{
			List<UserTreeNode> pending;
			// Repeats in passes because loading a role node adds new lazy nested-role nodes. The
			// loop stops when a pass finds none. Progress counts restart on each pass, for example
			// 1 of 3, 2 of 3, 3 of 3.
			while ((pending = root.FindLazyNodes().ToList()).Count > 0)
			{
				for (var i = 0; i < pending.Count; i++)
				{
					ct.ThrowIfCancellationRequested();
					progress.Report(new ProgressInfo(i + 1, pending.Count, "Carregando " + pending[i].Text));
					await LoadChildrenAsync(pending[i], ct);
				}
			}
		});
		if (ok)
		{
			// Expands the tree only when every load succeeded.
			root.ExpandAll();
		}
	}

	/// <remarks>Gera o relatório do cadastro do usuario em texto, com os nós expandidos da arvore.</remarks>
	[RelayCommand(CanExecute = nameof(IsIdle))]
	private async Task GenerateReportAsync()
	{
		var root = RootNode;
		if (root is null)
		{
			ShowInfo("Pesquise um usuário primeiro.");
			return;
		}

		var serverInfo = string.Empty;
		// The server information line is fetched first; if that fails, no report is produced.
		var ok = await RunAsync("Gerando relatório", async (_, ct) => serverInfo = await Task.Run(() => Services.Repository.GetServerInfoAsync(ct), ct));
		if (!ok)
		{
			return;
		}

		var report = new StringBuilder();
		report.AppendLine(serverInfo);
		report.AppendLine(root.Text);
		// Only expanded nodes contribute lines, so the report mirrors what is open on screen.
		if (root.IsExpanded)
		{
			AppendReportNodes(report, root, 1);
		}

		await OpenInEditorAsync(report.ToString(), "Relatorio_Usuario_" + root.Text + ".txt");
	}

	/// <summary>Percurso em profundidade produzindo indentacao por nivel.</summary>
	private static void AppendReportNodes(StringBuilder report, UserTreeNode parent, int level)
	{
		foreach (var child in parent.Children)
		{
			// One tab per depth level: a child of the root gets one tab, and its children get two.
			report.Append('\t', level).AppendLine(child.Text);
			if (child.IsExpanded)
			{
				AppendReportNodes(report, child, level + 1);
			}
		}
	}

	/// <remarks>Gera o script do usuario e o abre no editor.</remarks>
	[RelayCommand(CanExecute = nameof(IsIdle))]
	private async Task ExtractUserScriptAsync()
	{
		// Prefers the displayed root's name, so the script matches the tree on screen. It falls
		// back to the text field when no tree exists.
		var userName = (RootNode?.Text ?? UserName).Trim().ToUpperInvariant();
		if (userName.Length == 0)
		{
			ShowError("Informe o nome do usuário.");
			return;
		}

		UserScriptResult? result = null;
		// The boolean from RunAsync is not checked; a null result means the work did not finish,
		// and the method simply stops.
		await RunAsync("Extraindo script do usuário " + userName, async (_, ct) =>
			result = await Task.Run(() => _generator.GenerateAsync(userName, ct), ct));
		if (result is null)
		{
			return;
		}

		if (result.Succeeded)
		{
			await OpenInEditorAsync(result.Script, result.FileName);
		}
		else
		{
			ShowError(result.Error ?? "Script não gerado.");
		}
	}

	/// <remarks>Indica se o nó é um grant de objeto cujo DDL pode ser extraído.</remarks>
	public static bool CanOpenDdl(UserTreeNode? node) =>
		node is not null && node.Kind == UserTreeNodeKind.ObjectGrant &&
		node.Grant is { } grant &&
		DatabaseObjectRepository.SupportedTypes.Contains(grant.ObjectType);

	[RelayCommand(CanExecute = nameof(IsIdle))]
	private async Task OpenObjectDdlAsync(UserTreeNode? node)
	{
		if (!CanOpenDdl(node))
		{
			return;
		}

		// CanOpenDdl has already ensured that node and its Grant are non-null.
		var qualifiedName = node!.Grant!.QualifiedName;
		// Options are read from settings on each call, so changes in settings apply to the next
		// extraction.
		var options = new DdlExtractionOptions(_settings.IncludeHeaderOnDdlExtraction, _settings.InlineCompileErrorsOnDdlExtraction);
		DdlExtractionResult? result = null;
		await RunAsync("Extraindo DDL do objeto " + qualifiedName, async (_, ct) =>
			result = await Task.Run(() => _ddlExtractor.ExtractAsync(qualifiedName, options, ct), ct));
		if (result is null)
		{
			return;
		}

		if (result.Succeeded)
		{
			await OpenInEditorAsync(result.Source, result.FileName);
		}
		else
		{
			ShowError(result.Error ?? "DDL não encontrada.");
		}
	}

	[RelayCommand]
	private void CopyNodeText(UserTreeNode? node)
	{
		// Uses the selected node when no node is passed; with neither, it does nothing.
		var target = node ?? SelectedNode;
		if (target is not null)
		{
			Clipboard.SetText(target.Text);
		}
	}

	/// <summary>
	/// Editor failures are shown as an error message instead of propagating out of the calling
	/// command.
	/// </summary>
	private async Task OpenInEditorAsync(string text, string fileName)
	{
		try
		{
			await _output.OpenInEditorAsync(text, fileName);
		}
		catch (Exception ex)
		{
			ShowError(ex.Message);
		}
	}

	[RelayCommand(CanExecute = nameof(IsIdle))]
	private async Task ConnectDirectoryAsync() => await ShowDirectoryLoginAsync();

	private async Task<DirectoryConnection?> ShowDirectoryLoginAsync()
	{
		// Passes the current connection to the login dialog. A null result (dialog cancelled)
		// keeps the previous connection and label.
		var connection = await Host.ShowDirectoryLoginAsync(_directoryConnection);
		if (connection is null)
		{
			return null;
		}

		_directoryConnection = connection;
		DirectoryText = "Active Directory: " + connection;
		return connection;
	}

	[RelayCommand(CanExecute = nameof(IsIdle))]
	private async Task LocateUserAsync()
	{
		var pattern = LocatePattern.Trim();
		if (pattern.Length == 0)
		{
			ShowError("Informe o nome ou o login a procurar.");
			return;
		}

		var searchDirectory = SearchDirectory;
		var searchDatabase = SearchDatabase;
		if (!searchDirectory && !searchDatabase)
		{
			ShowError("Marque onde procurar: Active Directory e/ou banco de dados.");
			return;
		}

		// The login dialog opens only when no session connection exists yet. Both connections are
		// settled before RunAsync starts.
		var directoryConnection = searchDirectory ? _directoryConnection ?? await ShowDirectoryLoginAsync() : null;
		var databaseConnected = searchDatabase && await EnsureConnectedAsync();
		var report = new StringBuilder();
		// Directory errors other than cancellation are written into the report, so the database
		// part still runs. Cancellation and database errors end the whole search.
		var ok = await RunAsync("Procurando " + pattern, async (_, ct) =>
		{
			if (searchDirectory)
			{
				report.AppendLine("######## Procurando no Active Directory: ########").AppendLine();
				if (directoryConnection is null)
				{
					report.AppendLine("Busca não realizada: sem conexão com o Active Directory.");
				}
				else
				{
					try
					{
						var users = await Task.Run(() => _directory.FindUsers(directoryConnection, pattern, ct), ct);
						AppendDirectoryUsers(report, pattern, users);
					}
					catch (Exception ex) when (ex is not OperationCanceledException)
					{
						report.AppendLine("Erro ao consultar o Active Directory: " + ex.Message);
					}
				}
				report.AppendLine().AppendLine();
			}

			if (searchDatabase)
			{
				report.AppendLine("######## Procurando no banco de dados: ########").AppendLine();
				if (!databaseConnected)
				{
					report.AppendLine("Busca não realizada: sem conexão com o banco de dados.");
				}
				else
				{
					var users = await Task.Run(() => _repository.FindAsync(pattern, ct), ct);
					AppendDatabaseUsers(report, pattern, users);
				}
			}
		}, false);
		// The previous report is replaced only when the whole search succeeded.
		if (ok)
		{
			LocateReport = report.ToString();
			StatusText = "Busca por " + pattern + " concluída às " + Now();
		}
	}

	private static void AppendDirectoryUsers(StringBuilder report, string pattern, IReadOnlyList<DirectoryUser> users)
	{
		if (users.Count == 0)
		{
			report.AppendLine("Nenhum resultado encontrado no AD para " + pattern);
			return;
		}

		foreach (var user in users)
		{
			// Uses the display name, falling back to the description. The result is uppercased, or
			// replaced by "(sem nome no AD)" when both are empty.
			var name = user.DisplayName.Length > 0 ? user.DisplayName : user.Description;
			report.AppendLine(user.Login + " - " + (name.Length > 0 ? name.ToUpperInvariant() : "(sem nome no AD)"));
			AppendIfPresent(report, "Descrição", user.Description);
			AppendIfPresent(report, "E-mail", user.Email);
			AppendIfPresent(report, "Departamento", user.Department);
			AppendIfPresent(report, "Cargo", user.Title);
			report.AppendLine("Conta desabilitada: " + YesNo(user.Disabled));
			report.AppendLine("Conta bloqueada: " + YesNo(user.LockedOut));
			report.AppendLine("Senha nunca expira: " + YesNo(user.PasswordNeverExpires));
			report.AppendLine("Trocar senha no próximo logon: " + YesNo(user.MustChangePassword));
			AppendIfPresent(report, "Senha alterada em", DisplayFormat.Date(user.PasswordLastSet));
			AppendIfPresent(report, "Último logon (aproximado)", DisplayFormat.Date(user.LastLogon));
			AppendIfPresent(report, "Conta expira em", DisplayFormat.Date(user.AccountExpires));
			report.AppendLine("Membro dos grupos:");
			foreach (var group in user.Groups)
			{
				report.AppendLine("- " + group);
			}
			report.AppendLine();
		}
	}

	private static void AppendDatabaseUsers(StringBuilder report, string pattern, IReadOnlyList<DatabaseUser> users)
	{
		// The header is always written; with no matches, the "not found" line follows and the loop
		// adds nothing.
		report.AppendLine("Procurando em DBA_USERS:").AppendLine();
		if (users.Count == 0)
		{
			report.AppendLine("Nenhum usuário com nome " + pattern + " encontrado");
		}

		foreach (var user in users)
		{
			report.AppendLine("Nome: " + user.Name + " - Status: " + user.Status + " - Criado em: " + DisplayFormat.Date(user.CreatedAt) + " - Profile: " + user.Profile);
		}
	}

	/// <summary>
	/// Skips a label whose value is empty, so missing directory attributes produce no line.
	/// </summary>
	private static void AppendIfPresent(StringBuilder report, string label, string value)
	{
		if (value.Length > 0)
		{
			report.AppendLine(label + ": " + value);
		}
	}

	private static string YesNo(bool value) => value ? "Sim" : "Não";
}
