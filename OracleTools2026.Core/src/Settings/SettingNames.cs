/*
 * Holds the registry value names that the settings classes read and write. It also holds a display
 * label for each name and the set of names whose values are yes/no flags. Both lookups ignore
 * case, so a name read back in any casing still resolves.
 */
namespace OracleTools2026.Settings;

public static class SettingNames
{
    public const string TnsNamesPath = "CaminhoTnsNames";
    public const string LastLoginUser = "UltimoLoginUsuario";
    public const string LastLoginDataSource = "UltimoLoginDatabase";
    public const string DefaultOutputFolder = "PastaPadraoSalvarArquivos";
    public const string IncludeHeaderOnDdlExtraction = "ColocarCabecalhoAoExtrairDDL";
    public const string InlineCompileErrorsOnDdlExtraction = "ColocarMensagemErroNaLinhaAoExtrairDDL";
    public const string SavedOracleConnections = "ConexoesORACLE";
    public const string SavedDirectoryConnections = "ConexoesAD";
    public const string UserSearchFilter = "FiltroPesquisaUsuarios";
    /// <summary>
    /// Also labels names that have no constant here, so those values still show readable labels
    /// when all names are listed.
    /// </summary>
    private static readonly Dictionary<string, string> FriendlyNames = new(StringComparer.OrdinalIgnoreCase)
    {
        [TnsNamesPath] = "Caminho do tnsnames.ora",
        [LastLoginUser] = "Último usuário logado",
        [LastLoginDataSource] = "Último banco logado",
        [DefaultOutputFolder] = "Pasta padrão para salvar arquivos ao extrair DDL",
        [IncludeHeaderOnDdlExtraction] = "Colocar cabeçalho ao extrair DDL",
        [InlineCompileErrorsOnDdlExtraction] = "Colocar mensagem de erro na linha ao extrair DDL",
        [SavedOracleConnections] = "Conexões de banco ORACLE salvas encriptadas",
        [SavedDirectoryConnections] = "Conexões do Active Directory salvas encriptadas",
        [UserSearchFilter] = "Filtro SQL padrão para pesquisa de usuários",
        ["ConexoesFTPSalvas"] = "Conexões FTP salvas encriptadas",
        ["ConexoesSVNSalvas"] = "Conexões SVN salvas encriptadas",
        ["CaminhoExeTortoiseSVN"] = "Caminho do executável do Tortoise SVN",
        ["PastaImagensRelatoriosHtml"] = "Pasta de imagens para relatórios HTML",
        ["CaminhoListagemTrunk"] = "Caminho do arquivo de listagem do Trunk",
        ["CaminhoListagemBranches"] = "Caminho do arquivo de listagem dos branches"
    };
    /// <summary>
    /// Only these two names make IsFlag return true; any other name, even one holding "1", is not
    /// reported as a flag.
    /// </summary>
    private static readonly HashSet<string> Flags = new(StringComparer.OrdinalIgnoreCase)
    {
        IncludeHeaderOnDdlExtraction,
        InlineCompileErrorsOnDdlExtraction,
    };

    public static bool IsFlag(string name) => Flags.Contains(name);

    /// <summary>
    /// An unknown name falls back to itself, so "Foo" gives "Foo".
    /// </summary>
    public static string GetFriendlyName(string name) =>
        FriendlyNames.TryGetValue(name, out var friendlyName) ? friendlyName : name;
}
