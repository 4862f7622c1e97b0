/*
 * Reads catalog and session information from the connected Oracle database for display. Each
 * public method opens its own connection through the injected session and disposes it before
 * returning. Object lists go through QueryObjectsAsync, which folds spec and body rows into one
 * object per owner, name and normalized type. It then uses the same connection in
 * FillCompileErrorsAsync to attach compile messages to invalid objects. The details report runs
 * independent single-row queries through TryReadRowAsync, so a view that fails drops only its own
 * block. Filter values are bound as parameters, while WHERE, HAVING, ORDER BY fragments and type
 * lists are put into the SQL text as constants.
 */
using System.Linq;
using Oracle.ManagedDataAccess.Client;
using OracleTools2026.Models;

namespace OracleTools2026.Data;

/// <summary>
/// Consultas de catálogo do banco conectado.
/// </summary>
public sealed class DatabaseObjectRepository
{
    // Um objeto pode ter mais de uma linha nas views ALL_*: o corpo de PACKAGE fica em uma linha
    // separada do código da package. Agrupa por nome normalizado para mostrar cada objeto uma vez.
    private const string NormalizedType = "CASE OBJECT_TYPE WHEN 'PACKAGE BODY' THEN 'PACKAGE' WHEN 'TYPE BODY' THEN 'TYPE' ELSE OBJECT_TYPE END";

    // "LOB" é o segmento físico criado para as colunas LOB de uma tabela. Não é código do usuário
    // e não aparece na aba "compilados recentemente", mesmo com LAST_DDL_TIME dentro dos dias pedidos.
    private const string RecentlyCompiledExcludedTypes = "'TABLE', 'TABLE PARTITION', 'TABLE SUBPARTITION', 'SYNONYM', 'INDEX', 'INDEX PARTITION', 'LOB PARTITION', 'DIRECTORY', 'QUEUE', 'TYPE', 'TYPE BODY', 'LOB'";

    /// <summary>
    /// GetServerInfoAsync joins these four columns into one status line; the time here uses a
    /// two-digit year, unlike the DD/MM/YYYY formats of the detail queries.
    /// </summary>
    private const string ServerInfoSql = """
        SELECT TO_CHAR(SYSDATE, 'DD/MM/YY HH24:MI:SS'),
               UPPER(SYS_CONTEXT('USERENV', 'SERVER_HOST')),
               UPPER(SYS_CONTEXT('USERENV', 'INSTANCE_NAME')),
               UPPER(SYS_CONTEXT('USERENV', 'CURRENT_USER'))
        FROM DUAL
        """;

    /// <summary>
    /// Tried first for the version; if it raises an OracleException or returns no row,
    /// GetDatabaseDetailsAsync falls back to VersionSql. ROWNUM = 1 keeps only one of the matching
    /// product rows.
    /// </summary>
    private const string VersionFullSql = "SELECT VERSION_FULL FROM PRODUCT_COMPONENT_VERSION WHERE PRODUCT LIKE 'Oracle%' AND ROWNUM = 1";

    private const string VersionSql = "SELECT VERSION FROM PRODUCT_COMPONENT_VERSION WHERE PRODUCT LIKE 'Oracle%' AND ROWNUM = 1";

    /// <summary>
    /// If this view can't be read, TryReadRowAsync returns null and only the "Produto" entry is
    /// left out.
    /// </summary>
    private const string BannerSql = "SELECT BANNER FROM V$VERSION WHERE BANNER LIKE 'Oracle%' AND ROWNUM = 1";

    /// <summary>
    /// Columns are read by position into the "Banco de dados" group, so adding or reordering a
    /// column means changing the indexes in GetDatabaseDetailsAsync.
    /// </summary>
    private const string IdentitySql = """
        SELECT SYS_CONTEXT('USERENV', 'DB_NAME'),
               SYS_CONTEXT('USERENV', 'DB_UNIQUE_NAME'),
               SYS_CONTEXT('USERENV', 'SERVICE_NAME'),
               SYS_CONTEXT('USERENV', 'INSTANCE_NAME'),
               SYS_CONTEXT('USERENV', 'SERVER_HOST'),
               DBTIMEZONE,
               TO_CHAR(SYSTIMESTAMP, 'DD/MM/YYYY HH24:MI:SS TZH:TZM')
        FROM DUAL
        """;

    private const string ContainerSql = "SELECT SYS_CONTEXT('USERENV', 'CON_NAME') FROM DUAL";

    /// <summary>
    /// The five columns map by position to creation time, log mode, open mode, role and platform.
    /// </summary>
    private const string DatabaseSql = """
        SELECT TO_CHAR(CREATED, 'DD/MM/YYYY HH24:MI:SS'), LOG_MODE, OPEN_MODE, DATABASE_ROLE, PLATFORM_NAME
        FROM V$DATABASE
        """;

    /// <summary>
    /// Uptime comes from the day difference: for an instance up 2.75 days, TRUNC gives 2 and
    /// MOD(2.75 * 24, 24) = MOD(66, 24) gives 18, so the text reads "2 dia(s) e 18 hora(s)".
    /// </summary>
    private const string InstanceSql = """
        SELECT HOST_NAME,
               STATUS,
               TO_CHAR(STARTUP_TIME, 'DD/MM/YYYY HH24:MI:SS'),
               TRUNC(SYSDATE - STARTUP_TIME) || ' dia(s) e ' || TRUNC(MOD((SYSDATE - STARTUP_TIME) * 24, 24)) || ' hora(s)'
        FROM V$INSTANCE
        """;

    // TO_CHAR com grupo (.) e decimal (,) fixos: o resultado não depende do idioma da conexão.
    private const string StorageSql = """
        SELECT TO_CHAR((SELECT SUM(BYTES) FROM DBA_DATA_FILES) / 1073741824, 'FM999G999G990D00', 'NLS_NUMERIC_CHARACTERS='',.''') || ' GB',
               TO_CHAR((SELECT SUM(BYTES) FROM DBA_SEGMENTS) / 1073741824, 'FM999G999G990D00', 'NLS_NUMERIC_CHARACTERS='',.''') || ' GB'
        FROM DUAL
        """;

    /// <summary>
    /// NLS_DATABASE_PARAMETERS has one row per parameter; each MAX(CASE ...) picks out one
    /// parameter's value, turning them into the single row that TryReadRowAsync reads.
    /// </summary>
    private const string NlsSql = """
        SELECT MAX(CASE PARAMETER WHEN 'NLS_CHARACTERSET' THEN VALUE END),
               MAX(CASE PARAMETER WHEN 'NLS_NCHAR_CHARACTERSET' THEN VALUE END),
               MAX(CASE PARAMETER WHEN 'NLS_LANGUAGE' THEN VALUE END),
               MAX(CASE PARAMETER WHEN 'NLS_TERRITORY' THEN VALUE END)
        FROM NLS_DATABASE_PARAMETERS
        """;

    private const string SessionSql = """
        SELECT SYS_CONTEXT('USERENV', 'SESSION_USER'),
               SYS_CONTEXT('USERENV', 'CURRENT_SCHEMA'),
               SYS_CONTEXT('USERENV', 'SID'),
               SYS_CONTEXT('USERENV', 'OS_USER'),
               SYS_CONTEXT('USERENV', 'TERMINAL'),
               SYS_CONTEXT('USERENV', 'IP_ADDRESS'),
               SESSIONTIMEZONE
        FROM DUAL
        """;

    /// <summary>
    /// Body types are left out because NormalizedType folds them into PACKAGE and TYPE; SearchAsync
    /// adds them back to its IN list so body rows still reach the grouping.
    /// </summary>
    public static readonly IReadOnlyList<string> SupportedTypes =
    [
        "FUNCTION",
        "JOB",
        "PACKAGE",
        "PROCEDURE",
        "SEQUENCE",
        "TRIGGER",
        "TYPE",
        "VIEW",
        "JAVA SOURCE"
    ];

    private readonly IOracleSession session;

    public DatabaseObjectRepository(IOracleSession session)
    {
        this.session = session;
    }

    public async Task<string> GetServerInfoAsync(CancellationToken cancellationToken = default)
    {
        await using var connection = await session.OpenConnectionAsync(cancellationToken);
        return await GetServerInfoAsync(connection, session.Current.DataSourceDisplay, cancellationToken);
    }

    /// <summary>
    /// Returns an empty string when the query yields no row; otherwise "&lt;server time&gt; - Host:
    /// &lt;host&gt; - Instance: &lt;instance&gt; - User: &lt;user&gt; - Alias: &lt;dataSource&gt;".
    /// It neither opens nor disposes the connection, so a caller can run it on a connection it
    /// already holds.
    /// </summary>
    internal static async Task<string> GetServerInfoAsync(OracleConnection connection, string dataSource, CancellationToken cancellationToken)
    {
        await using var command = connection.CreateTextCommand(ServerInfoSql);
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        if (!await reader.ReadAsync(cancellationToken))
        {
            return "";
        }

        return $"{reader.GetString(0)} - Host: {reader.GetStringOrEmpty(1)} - Instance: {reader.GetStringOrEmpty(2)} " +
               $"- User: {reader.GetStringOrEmpty(3)} - Alias: {dataSource}";
    }

    /// <summary>
    /// Coleta um amplo conjunto de informações do banco: metadados do servidor/instância,
    /// armazenamento, NLS, dados da sessão e do cliente. Cada bloco é independente:
    /// contas sem privilégio sobre determinada view omitem apenas aquele bloco.
    /// </summary>
    public async Task<IReadOnlyList<DatabaseProperty>> GetDatabaseDetailsAsync(CancellationToken cancellationToken = default)
    {
        // One connection serves every block below, and the fixed order of the blocks is the order
        // of the returned properties.
        await using var connection = await session.OpenConnectionAsync(cancellationToken);
        var properties = new List<DatabaseProperty>();

        // Produto e versão
        var productRow = await TryReadRowAsync(connection, VersionFullSql, cancellationToken)
            ?? await TryReadRowAsync(connection, VersionSql, cancellationToken);
        AddProperty("Banco de dados", "Versão", productRow?[0]);

        var bannerRow = await TryReadRowAsync(connection, BannerSql, cancellationToken);
        AddProperty("Banco de dados", "Produto", bannerRow?[0]);

        var identityRow = await TryReadRowAsync(connection, IdentitySql, cancellationToken);
        // Row blocks check for null because TryReadRowAsync returns null both on OracleException
        // and on an empty result; blank single columns are still dropped by AddProperty.
        if (identityRow is not null)
        {
            AddProperty("Banco de dados", "Nome", identityRow[0]);
            AddProperty("Banco de dados", "Nome único", identityRow[1]);
            AddProperty("Banco de dados", "Serviço", identityRow[2]);
            AddProperty("Banco de dados", "Instância", identityRow[3]);
            AddProperty("Banco de dados", "Servidor", identityRow[4]);
            AddProperty("Banco de dados", "Fuso horário", identityRow[5]);
            AddProperty("Banco de dados", "Data/hora do servidor", identityRow[6]);
        }

        // A coluna CON_NAME identifica o container (pluggable database) conectado.
        var containerRow = await TryReadRowAsync(connection, ContainerSql, cancellationToken);
        AddProperty("Banco de dados", "Container (PDB)", containerRow?[0]);

        var databaseRow = await TryReadRowAsync(connection, DatabaseSql, cancellationToken);
        if (databaseRow is not null)
        {
            AddProperty("Banco de dados", "Criado em", databaseRow[0]);
            AddProperty("Banco de dados", "Modo de log", databaseRow[1]);
            AddProperty("Banco de dados", "Modo de abertura", databaseRow[2]);
            AddProperty("Banco de dados", "Papel", databaseRow[3]);
            AddProperty("Banco de dados", "Plataforma", databaseRow[4]);
        }

        var instanceRow = await TryReadRowAsync(connection, InstanceSql, cancellationToken);
        if (instanceRow is not null)
        {
            AddProperty("Instância", "Host", instanceRow[0]);
            AddProperty("Instância", "Status", instanceRow[1]);
            AddProperty("Instância", "Iniciada em", instanceRow[2]);
            AddProperty("Instância", "Tempo no ar", instanceRow[3]);
        }

        var storageRow = await TryReadRowAsync(connection, StorageSql, cancellationToken);
        if (storageRow is not null)
        {
            AddProperty("Armazenamento", "Alocado (datafiles)", storageRow[0]);
            AddProperty("Armazenamento", "Utilizado (segmentos)", storageRow[1]);
        }

        var nlsRow = await TryReadRowAsync(connection, NlsSql, cancellationToken);
        if (nlsRow is not null)
        {
            AddProperty("NLS", "Character set", nlsRow[0]);
            AddProperty("NLS", "National character set", nlsRow[1]);
            AddProperty("NLS", "Idioma", nlsRow[2]);
            AddProperty("NLS", "Território", nlsRow[3]);
        }

        var sessionRow = await TryReadRowAsync(connection, SessionSql, cancellationToken);
        if (sessionRow is not null)
        {
            AddProperty("Sessão", "Usuário", sessionRow[0]);
            AddProperty("Sessão", "Schema atual", sessionRow[1]);
            AddProperty("Sessão", "SID", sessionRow[2]);
            AddProperty("Sessão", "Usuário do SO", sessionRow[3]);
            AddProperty("Sessão", "Terminal", sessionRow[4]);
            AddProperty("Sessão", "Endereço IP", sessionRow[5]);
            AddProperty("Sessão", "Fuso horário", sessionRow[6]);
        }

        // These entries come from the local session settings, not from a query, so they appear
        // even if every query above failed. The privilege is listed only when it differs from
        // Normal.
        AddProperty("Sessão", "Banco", session.Current.DataSourceDisplay);
        if (session.Current.Privilege != DbaPrivilege.Normal)
        {
            AddProperty("Sessão", "Privilégio", ConnectionInfo.PrivilegeName(session.Current.Privilege));
        }

        AddProperty("Cliente", "Versão do servidor (driver)", connection.ServerVersion);
        AddProperty("Cliente", "Oracle.ManagedDataAccess",
            typeof(OracleConnection).Assembly.GetName().Version?.ToString());
        AddProperty("Cliente", "OracleTools2026",
            typeof(DatabaseObjectRepository).Assembly.GetName().Version?.ToString(3));
        AddProperty("Cliente", ".NET", System.Runtime.InteropServices.RuntimeInformation.FrameworkDescription);

        void AddProperty(string group, string name, string? value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                properties.Add(new DatabaseProperty(group, name, value.Trim()));
            }
        }

        return properties;
    }

    /// <summary>
    /// Returns the first row as strings in select order, or null when there is no row. Only
    /// OracleException is caught; any other exception reaches the caller.
    /// </summary>
    private static async Task<string[]?> TryReadRowAsync(OracleConnection connection, string sql, CancellationToken cancellationToken)
    {
        try
        {
            await using var command = connection.CreateTextCommand(sql);
            await using var reader = await command.ExecuteReaderAsync(cancellationToken);
            if (!await reader.ReadAsync(cancellationToken))
            {
                return null;
            }

            // The array length follows FieldCount, so callers index by the column positions of
            // their own SQL; rows after the first are never read.
            var values = new string[reader.FieldCount];
            for (var i = 0; i < values.Length; i++)
            {
                values[i] = reader.GetStringOrEmpty(i);
            }

            return values;
        }
        catch (OracleException)
        {
            // Sem privilégio ou view indisponível na versão/edição: omite o bloco em vez de falhar.
            return null;
        }
    }

    public async Task<IReadOnlyList<string>> GetOwnersAsync(CancellationToken cancellationToken = default)
    {
        await using var connection = await session.OpenConnectionAsync(cancellationToken);
        await using var command = connection.CreateTextCommand("SELECT DISTINCT OWNER FROM ALL_OBJECTS ORDER BY OWNER");
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);

        var owners = new List<string>();
        while (await reader.ReadAsync(cancellationToken))
        {
            owners.Add(reader.GetString(0));
        }

        return owners;
    }

    public async Task<IReadOnlyList<DatabaseObject>> SearchAsync(
        string? owner,
        string? type,
        string? name,
        CancellationToken cancellationToken = default)
    {
        // The base condition keeps the supported types plus the two body types as quoted literals
        // from ToSqlList; without the bodies, a package with a valid spec and an invalid body
        // would show as VALID.
        var where = new System.Text.StringBuilder("OBJECT_TYPE IN (" + ToSqlList(SupportedTypes.Concat(["PACKAGE BODY", "TYPE BODY"])) + ")");
        var parameters = new List<(string name, object value)>();
        AppendFilters(where, parameters, owner, type, name);

        return await QueryObjectsAsync(where.ToString(), null, "OWNER, OBJECT_TYPE, OBJECT_NAME", parameters, cancellationToken);
    }

    /// <summary>
    /// Adds an AND clause for each non-blank argument and binds its trimmed, upper-cased value, so
    /// the WHERE text must already hold a condition. Type is compared with the normalized type, so
    /// "package" returns spec and body together while "PACKAGE BODY" matches nothing. Name is a
    /// substring match: "emp" becomes LIKE '%EMP%', and any % or _ in it keeps its LIKE meaning.
    /// </summary>
    private static void AppendFilters(System.Text.StringBuilder where, List<(string name, object value)> parameters, string? owner, string? type, string? name)
    {
        if (!string.IsNullOrWhiteSpace(owner))
        {
            where.Append(" AND OWNER = :owner");
            parameters.Add(("owner", owner.Trim().ToUpperInvariant()));
        }

        if (!string.IsNullOrWhiteSpace(type))
        {
            where.Append($" AND {NormalizedType} = :objectType");
            parameters.Add(("objectType", type.Trim().ToUpperInvariant()));
        }

        if (!string.IsNullOrWhiteSpace(name))
        {
            where.Append(" AND UPPER(OBJECT_NAME) LIKE '%' || :objectName || '%'");
            parameters.Add(("objectName", name.Trim().ToUpperInvariant()));
        }
    }

    /// <summary>
    /// Unlike SearchAsync, there is no IN list of supported types, so any type not in
    /// RecentlyCompiledExcludedTypes can appear.
    /// </summary>
    public async Task<IReadOnlyList<DatabaseObject>> GetRecentlyCompiledAsync(int days, CancellationToken cancellationToken = default)
    {
        const string where = "OBJECT_TYPE NOT IN (" + RecentlyCompiledExcludedTypes + ")";

        // A group counts as recent when its latest LAST_DDL_TIME is later than SYSDATE minus days,
        // except for jobs, which are judged by creation time. With 7, anything after this moment a
        // week ago qualifies; with 0, only times later than the current server time. Sorting still
        // uses LAST_DDL_TIME, jobs included.
        var having = "CASE WHEN MIN(OBJECT_TYPE) = 'JOB' THEN MIN(CREATED) ELSE MAX(LAST_DDL_TIME) END > SYSDATE - :days";
        return await QueryObjectsAsync(where, having, "LAST_DDL_TIME DESC, OWNER, OBJECT_NAME",
            [("days", days)], cancellationToken);
    }

    public async Task<IReadOnlyList<DatabaseObject>> GetInvalidAsync(
        string? owner,
        string? type,
        string? name,
        CancellationToken cancellationToken = default)
    {
        // 1 = 1 gives AppendFilters a condition to attach its AND clauses to and sets no type
        // limit, so any invalid object the user can see may appear.
        var where = new System.Text.StringBuilder("1 = 1");
        var parameters = new List<(string name, object value)>();
        AppendFilters(where, parameters, owner, type, name);

        // The HAVING keeps a group when any of its rows is not VALID, so an invalid body brings
        // its package in as one INVALID object.
        return await QueryObjectsAsync(where.ToString(), "MAX(CASE WHEN STATUS <> 'VALID' THEN 1 ELSE 0 END) = 1", "LAST_DDL_TIME DESC, OWNER, OBJECT_NAME", parameters, cancellationToken);
    }

    /// <summary>
    /// where, having and orderBy go into the SQL as text, so they must be constant SQL fragments;
    /// only the values in parameters are bound.
    /// </summary>
    private async Task<IReadOnlyList<DatabaseObject>> QueryObjectsAsync(
        string where,
        string? having,
        string orderBy,
        IReadOnlyList<(string name, object value)> parameters,
        CancellationToken cancellationToken)
    {
        await using var connection = await session.OpenConnectionAsync(cancellationToken);
        // The inner query takes the earliest CREATED, the latest LAST_DDL_TIME, and INVALID if any
        // row in the group is not VALID. Through the outer SELECT, ORDER BY names such as
        // LAST_DDL_TIME refer to these aggregated columns.
        var sql = $"""
            SELECT OWNER, OBJECT_NAME, OBJECT_TYPE, CREATED, LAST_DDL_TIME, STATUS
            FROM (
                SELECT OWNER,
                       OBJECT_NAME,
                       {NormalizedType} AS OBJECT_TYPE,
                       MIN(CREATED) AS CREATED,
                       MAX(LAST_DDL_TIME) AS LAST_DDL_TIME,
                       CASE WHEN MAX(CASE WHEN STATUS <> 'VALID' THEN 1 ELSE 0 END) = 1 THEN 'INVALID' ELSE 'VALID' END AS STATUS
                FROM ALL_OBJECTS
                WHERE {where}
                GROUP BY OWNER, OBJECT_NAME, {NormalizedType}
                {(having is null ? "" : "HAVING " + having)}
            )
            ORDER BY {orderBy}
            """;

        var objects = new List<DatabaseObject>();
        // Command and reader are disposed when this block ends, before FillCompileErrorsAsync runs
        // its own command on the same connection, which stays open until the method returns.
        await using (var command = connection.CreateTextCommand(sql, [.. parameters]))
        await using (var reader = await command.ExecuteReaderAsync(cancellationToken))
        {
            while (await reader.ReadAsync(cancellationToken))
            {
                objects.Add(new DatabaseObject
                {
                    Owner = reader.GetString(0),
                    Name = reader.GetString(1),
                    Type = reader.GetString(2),
                    CreatedAt = reader.GetDateTimeOrNull(3),
                    LastDdlAt = reader.GetDateTimeOrNull(4),
                    Status = reader.GetStringOrEmpty(5)
                });
            }
        }

        return await FillCompileErrorsAsync(connection, objects, cancellationToken);
    }

    /// <summary>
    /// Conserva a mensagem de compilação no próprio objeto para que ela acompanhe a grade e a exportação.
    /// </summary>
    private static async Task<IReadOnlyList<DatabaseObject>> FillCompileErrorsAsync(
        OracleConnection connection,
        List<DatabaseObject> objects,
        CancellationToken cancellationToken)
    {
        // The list holds the invalid objects; with none, the input is returned without querying
        // errors.
        var invalidObjects = objects.Where(o => o.Status == "INVALID").ToList();
        if (invalidObjects.Count == 0)
        {
            return objects;
        }

        // Com um único objeto inválido, filtra os erros por owner+nome em vez de ler todos.
        var filter = invalidObjects.Count == 1 ? (invalidObjects[0].Owner, invalidObjects[0].Name) : (ValueTuple<string, string>?)null;
        // With several invalid objects, errors for every object the user can see are read in one
        // query and matched in memory.
        var errors = await GetCompileErrorsAsync(connection, filter, cancellationToken);
        if (errors.Count == 0)
        {
            return objects;
        }

        // The lookup key is owner, name and normalized type, the same as the keys built by
        // GetCompileErrorsAsync. Valid objects, and invalid ones with no error entry, stay as they
        // are; matched ones are copied with ErrorMessage set.
        return objects.Select(o => o.Status != "INVALID"
            ? o
            : errors.TryGetValue((o.Owner, o.Name, o.Type), out var message) ? o with { ErrorMessage = message } : o).ToList();
    }

    /// <summary>
    /// Keeps only rows with ATTRIBUTE 'ERROR', so warnings never appear, and drops messages
    /// containing STATEMENT IGNORED. Because rows are ordered by type and then SEQUENCE, in a
    /// merged package the spec's errors come before the body's, each in compile order. The LEFT
    /// JOIN keeps errors that have no matching source line.
    /// </summary>
    internal static async Task<Dictionary<(string owner, string name, string type), string>> GetCompileErrorsAsync(
        OracleConnection connection,
        (string owner, string name)? filter,
        CancellationToken cancellationToken)
    {
        // Texto da linha com erro vem do ALL_SOURCE pelo LINE do erro - JOIN precisa ser left
        // e ORDER garante determinismo.
        var sql = $"""
            SELECT ERR.OWNER, ERR.NAME, ERR.TYPE, ERR.LINE, ERR.POSITION, ERR.TEXT, SOU.TEXT AS SOURCE_LINE
            FROM ALL_ERRORS ERR
                LEFT JOIN ALL_SOURCE SOU
                ON ERR.OWNER = SOU.OWNER
                AND ERR.NAME = SOU.NAME
                AND ERR.TYPE = SOU.TYPE
                AND ERR.LINE = SOU.LINE
            WHERE ERR.ATTRIBUTE = 'ERROR'
              AND UPPER(ERR.TEXT) NOT LIKE '%STATEMENT IGNORED%'
              {(filter is null ? "" : "AND ERR.OWNER = :owner AND ERR.NAME = :objectName")}
            ORDER BY ERR.OWNER, ERR.NAME, ERR.TYPE, ERR.SEQUENCE
            """;

        await using var command = filter is null
            ? connection.CreateTextCommand(sql)
            : connection.CreateTextCommand(sql, ("owner", filter.Value.owner), ("objectName", filter.Value.name));
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        var errors = new Dictionary<(string owner, string name, string type), System.Text.StringBuilder>();
        while (await reader.ReadAsync(cancellationToken))
        {
            // Mesmo tratamento de PACKAGE BODY / TYPE BODY usado na consulta principal: assim a
            // mensagem gravada no objeto agrupa com o spec igual ao que aparece na grade.
            var type = reader.GetString(2) switch
            {
                "PACKAGE BODY" => "PACKAGE",
                "TYPE BODY" => "TYPE",
                var value => value
            };
            var key = (reader.GetString(0), reader.GetString(1), type);
            // The first error for a key starts a builder; each later one is added after a CRLF, so
            // each error sits on its own line of the final message.
            if (!errors.TryGetValue(key, out var builder))
            {
                builder = new System.Text.StringBuilder();
                errors[key] = builder;
            }
            else
            {
                builder.Append("\r\n");
            }

            // Linha 0 ou inexistente: omite LINHA/COLUNA para não poluir a mensagem com "0 - 0 - ".
            var line = reader.GetNumberText(3);
            if (line is not ("" or "0"))
            {
                builder.Append($"Nº LINHA:{line} - Nº COLUNA:{reader.GetNumberText(4)} - ");
            }

            // Line endings inside the message become spaces, so CRLF stays the only separator
            // between errors.
            builder.Append("MENSAGEM: ").Append(reader.GetStringOrEmpty(5).ReplaceLineEndings(" "));
            var sourceLine = reader.GetStringOrEmpty(6).Trim();
            if (sourceLine.Length > 0)
            {
                builder.Append($" - TEXTO DA LINHA {line}: {sourceLine}");
            }
        }

        return errors.ToDictionary(pair => pair.Key, pair => pair.Value.ToString());
    }

    /// <summary>
    /// Renders values as a comma-separated list of SQL literals and doubles single quotes: "VIEW"
    /// and "O'X" give 'VIEW', 'O''X'.
    /// </summary>
    private static string ToSqlList(IEnumerable<string> values)
    {
        return string.Join(", ", values.Select(v => "'" + v.Replace("'", "''") + "'"));
    }
}
