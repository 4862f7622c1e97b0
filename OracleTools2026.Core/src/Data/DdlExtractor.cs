/*
 * Builds re-creatable Oracle DDL scripts for stored code, views, sequences and scheduler jobs by
 * reading the data dictionary views over an open connection. ExtractAsync normalizes the name and
 * looks up the object's type, dates and status. It then sends the object to a per-type reader and
 * appends CREATE SYNONYM and GRANT statements that point at it. Optionally it prepends a header
 * with server info and compile messages. Every statement ends with a "/" line, and the final
 * script uses CRLF line endings. Oracle errors become failed results rather than exceptions, so a
 * batch goes on past a bad object.
 */
using System.Text;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;
using OracleTools2026.Models;

namespace OracleTools2026.Data;

/// <summary>
/// Extrai a fonte DDL de objetos de banco de dados.
/// </summary>
public sealed partial class DdlExtractor
{
    /// <summary>
    /// Opens connections for extraction and supplies the data source display text shown in the
    /// header.
    /// </summary>
    private readonly IOracleSession _session;

    public DdlExtractor(IOracleSession session)
    {
        _session = session;
    }

    /// <summary>
    /// Reuses one connection for the whole batch, and results come back in input order. Progress is
    /// 1-based: with three names the reports are 1/3, 2/3 and 3/3, each sent before its object is
    /// read. Cancellation is checked before each object, so a cancel leaves the remaining objects
    /// unread.
    /// </summary>
    public async Task<IReadOnlyList<DdlExtractionResult>> ExtractManyAsync(
        IReadOnlyList<string> qualifiedNames, DdlExtractionOptions options,
        IProgress<ProgressInfo>? progress = null, CancellationToken cancellationToken = default)
    {
        var results = new List<DdlExtractionResult>(qualifiedNames.Count);
        await using var connection = await _session.OpenConnectionAsync(cancellationToken);
        for (var index = 0; index < qualifiedNames.Count; index++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            progress?.Report(new ProgressInfo(index + 1, qualifiedNames.Count, $"Extraindo DDL do objeto {qualifiedNames[index]}"));
            results.Add(await ExtractAsync(connection, qualifiedNames[index], options, cancellationToken));
        }

        return results;
    }

    /// <summary>
    /// Opens and disposes a connection for this single object; use ExtractManyAsync for batches so
    /// the connection is shared.
    /// </summary>
    public async Task<DdlExtractionResult> ExtractAsync(string qualifiedName, DdlExtractionOptions options,
        CancellationToken cancellationToken = default)
    {
        await using var connection = await _session.OpenConnectionAsync(cancellationToken);
        return await ExtractAsync(connection, qualifiedName, options, cancellationToken);
    }

    /// <summary>
    /// Turns a qualified name into one script, or into a failure result that carries the normalized
    /// name and, where known, the object type.
    /// </summary>
    private async Task<DdlExtractionResult> ExtractAsync(OracleConnection connection, string qualifiedName,
        DdlExtractionOptions options, CancellationToken cancellationToken)
    {
        // Quotes are stripped before splitting, and the case is kept as given, so "\"HR\".\"EMP_PKG\""
        // becomes HR.EMP_PKG and a Java source HR.com/acme/Util is looked up as it is stored. One
        // part, or three parts such as a database link name, fails the length check.
        var parts = qualifiedName.Replace("\"", "").Split('.', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (parts.Length != 2)
        {
            return DdlExtractionResult.Failure(qualifiedName, $"Nome de objeto inválido: {qualifiedName}", "");
        }

        var owner = parts[0];
        var name = parts[1];
        var normalizedName = $"{owner}.{name}";

        try
        {
            var info = await GetObjectInfoAsync(connection, owner, name, cancellationToken);
            if (info is null)
            {
                return DdlExtractionResult.Failure(normalizedName, $"Objeto {normalizedName} não encontrado", "");
            }

            // A null body means the type has no reader here. An empty body means the dictionary
            // lists the object but its DDL rows were not found; the two are reported differently
            // below.
            var body = info.Type switch
            {
                "FUNCTION" or "PROCEDURE" or "TYPE BODY" or "TRIGGER" or "PACKAGE" or "PACKAGE BODY" or "TYPE" or "JAVA SOURCE"
                    => await ExtractStoredSourceAsync(connection, owner, name, info.Type, options.InlineCompileErrors, cancellationToken),
                "VIEW" => await ExtractViewAsync(connection, owner, name, cancellationToken),
                "SEQUENCE" => await ExtractSequenceAsync(connection, owner, name, cancellationToken),
                "JOB" => await ExtractJobAsync(connection, owner, name, cancellationToken),
                _ => null,
            };

            if (body is null)
            {
                return DdlExtractionResult.Failure(normalizedName, $"Tipo de objeto {info.Type} não suportado", info.Type);
            }

            if (body.Length == 0)
            {
                return DdlExtractionResult.Failure(normalizedName, $"DDL não encontrado para o objeto {normalizedName}", info.Type);
            }

            var ddl = new StringBuilder(body);
            // Jobs are not referenced by synonyms here, so that query is skipped for them.
            if (info.Type != "JOB")
            {
                ddl.Append(await ExtractSynonymsAsync(connection, owner, name, cancellationToken));
            }

            // Jobs and Java sources get no GRANT section.
            if (info.Type is not ("JOB" or "JAVA SOURCE"))
            {
                ddl.Append(await ExtractGrantsAsync(connection, owner, name, cancellationToken));
            }

            // Trailing newlines are trimmed so the script ends at its last "/" line, and any
            // header is joined with a single newline.
            var source = ddl.ToString().TrimEnd('\r', '\n');
            if (options.IncludeHeader)
            {
                var header = await BuildHeaderAsync(connection, owner, name, info, cancellationToken);
                source = header + "\n" + source;
            }

            // An object found only as a body is reported under its spec type, so callers see
            // PACKAGE or TYPE for both.
            var resultType = info.Type switch
            {
                "PACKAGE BODY" => "PACKAGE",
                "TYPE BODY" => "TYPE",
                _ => info.Type,
            };
            return new DdlExtractionResult(normalizedName, resultType, source.ReplaceLineEndings("\r\n"), null);
        }
        catch (OracleException ex)
        {
            // Only Oracle errors are caught. Cancellation and other exceptions still reach the
            // caller, which ends a batch in ExtractManyAsync.
            return DdlExtractionResult.Failure(normalizedName, ex.Message, "");
        }
    }

    /// <summary>
    /// The aggregates always return exactly one row, all null when nothing matches, hence the null
    /// check on the type column. A package's spec and body share a name, so MIN picks "PACKAGE"
    /// over "PACKAGE BODY"; a Java class is only taken when no other type shares its name, so a
    /// Java source wins over its compiled class. MAX gives the latest DDL time of either part.
    /// MIN(STATUS) reports "INVALID" if any part is invalid, because it sorts before "VALID".
    /// </summary>
    private static async Task<ObjectInfo?> GetObjectInfoAsync(OracleConnection connection, string owner, string name,
        CancellationToken cancellationToken)
    {
        await using var command = connection.CreateTextCommand(
            "SELECT MIN(OBJECT_TYPE) KEEP (DENSE_RANK FIRST ORDER BY CASE OBJECT_TYPE WHEN 'JAVA CLASS' THEN 1 ELSE 0 END),\n" +
            "       MIN(CREATED), MAX(LAST_DDL_TIME), MIN(STATUS)\n" +
            "FROM ALL_OBJECTS\n" +
            "WHERE OWNER = :owner\n" +
            "  AND OBJECT_NAME = :objectName\n" +
            "  AND OBJECT_TYPE NOT LIKE '%TABLE%'\n" +
            "  AND OBJECT_TYPE <> 'SYNONYM'",
            ("owner", owner), ("objectName", name));

        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        if (!await reader.ReadAsync(cancellationToken) || reader.IsDBNull(0))
        {
            return null;
        }

        return new ObjectInfo(
            reader.GetString(0).Trim().ToUpperInvariant(),
            reader.GetDateTimeOrNull(1),
            reader.GetDateTimeOrNull(2),
            reader.GetStringOrEmpty(3));
    }

    /// <summary>
    /// Every header line starts with "--", so the header stays a comment when the script runs. A
    /// null date interpolates as empty text.
    /// </summary>
    private async Task<string> BuildHeaderAsync(OracleConnection connection, string owner, string name,
        ObjectInfo info, CancellationToken cancellationToken)
    {
        var serverInfo = await DatabaseObjectRepository.GetServerInfoAsync(connection, _session.Current.DataSourceDisplay, cancellationToken);
        var errors = await DatabaseObjectRepository.GetCompileErrorsAsync(connection, (owner, name), cancellationToken);
        var header = new StringBuilder()
            .Append("-- Fonte extraído pelo Oracle Tools 2026\n")
            .Append($"-- Dados de conexão: {serverInfo}\n")
            .Append($"-- Objeto criado em: {info.CreatedAt:dd/MM/yy HH:mm:ss}\n")
            .Append($"-- Última compilação deste objeto: {info.LastDdlAt:dd/MM/yy HH:mm:ss}\n")
            .Append($"-- Status deste objeto: {info.Status}\n");
        // Each stored message may span several CRLF-separated lines. Each line becomes its own
        // indented comment line, and blank lines are dropped.
        var messages = errors.Values.SelectMany(message => message.Split("\r\n")).Where(line => line.Length > 0).ToList();
        if (messages.Count > 0)
        {
            header.Append("-- Mensagem:\n");
            foreach (var message in messages)
            {
                header.Append($"--   {message}\n");
            }
        }

        return header.ToString();
    }

    private static async Task<string> ExtractStoredSourceAsync(OracleConnection connection, string owner, string name,
        string objectType, bool inlineErrors, CancellationToken cancellationToken)
    {
        // Packages and types are read as spec plus body whatever part was found. Other kinds have
        // no body, so bodyType is null.
        var (specType, bodyType) = objectType switch
        {
            "PACKAGE" or "PACKAGE BODY" => ("PACKAGE", "PACKAGE BODY"),
            "TYPE" or "TYPE BODY" => ("TYPE", "TYPE BODY"),
            _ => (objectType, (string?)null),
        };

        var ddl = new StringBuilder();
        var spec = await ReadSourceAsync(connection, owner, name, specType, inlineErrors, cancellationToken);
        // With no spec text the object counts as having no DDL, and the body is not read. A
        // missing body simply adds nothing.
        if (spec.Length == 0)
        {
            return "";
        }

        // A trigger's enabled state is read separately from ALL_TRIGGERS, so a disabled trigger
        // can be written back with DISABLE.
        var disabledTrigger = specType == "TRIGGER" && await IsTriggerDisabledAsync(connection, owner, name, cancellationToken);
        if (disabledTrigger)
        {
            spec = InsertDisableClause(spec);
        }

        ddl.Append(spec);
        if (bodyType is not null)
        {
            ddl.Append(await ReadSourceAsync(connection, owner, name, bodyType, inlineErrors, cancellationToken));
        }

        return ddl.ToString();
    }

    /// <summary>
    /// Rebuilds one source part as a CREATE OR REPLACE statement ended by "/" and a blank line, or
    /// returns empty text when there are no source rows.
    /// </summary>
    private static async Task<string> ReadSourceAsync(OracleConnection connection, string owner, string name,
        string sourceType, bool inlineErrors, CancellationToken cancellationToken)
    {
        // Errors are loaded completely before the source reader opens, so the two readers are
        // never open at the same time.
        var errorsByLine = inlineErrors ? await ReadErrorsByLineAsync(connection, owner, name, sourceType, cancellationToken) : new();
        await using var command = connection.CreateTextCommand(
            "SELECT TEXT, LINE\nFROM ALL_SOURCE\nWHERE OWNER = :owner\n  AND NAME = :objectName\n  AND TYPE = :sourceType\nORDER BY LINE",
            ("owner", owner), ("objectName", name), ("sourceType", sourceType));

        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        var source = new StringBuilder();
        var isFirstLine = true;
        while (await reader.ReadAsync(cancellationToken))
        {
            var line = reader.GetStringOrEmpty(0);
            var lineNumber = reader.GetInt32(1);
            // Only the first row gets the CREATE OR REPLACE prefix. Java source keeps its first
            // line unchanged after an added NAMED clause. Other kinds have the first line
            // rewritten, and its newline re-added because Trim removed it.
            if (isFirstLine)
            {
                source.Append("CREATE OR REPLACE ");
                if (sourceType == "JAVA SOURCE")
                {
                    source.Append($"AND COMPILE JAVA SOURCE NAMED {owner.QuoteIfNeeded(name)} AS\n");
                }
                else
                {
                    line = NormalizeFirstLine(line, owner, name) + "\n";
                }

                isFirstLine = false;
            }

            // Errors attach by source line number, after first-line normalization. For example "x
            // := 1;\n" with message M becomes "x := 1; -- ###ERRO### M\n".
            if (errorsByLine.TryGetValue(lineNumber, out var error))
            {
                line = line.TrimEnd('\r', '\n') + " -- ###ERRO### " + error + "\n";
            }

            source.Append(line);
        }

        if (source.Length == 0)
        {
            return "";
        }

        // Guarantees that the "/" terminator starts on its own line.
        if (source[^1] is not ('\n' or '\r'))
        {
            source.Append('\n');
        }

        return source.Append("/\n\n").ToString();
    }

    /// <summary>
    /// Example: owner HR, name FOO and line "procedure  \"foo\"  (p in number)". Trim, upper-case
    /// and quote removal give "PROCEDURE  FOO  (P IN NUMBER)". FOO is then qualified as HR.FOO, and
    /// space runs collapse to give "PROCEDURE HR.FOO (P IN NUMBER)". Qualification is skipped when
    /// "HR." already appears, and every whole-word FOO on the line is replaced. A mixed-case name
    /// such as Foo matches in any case and is written quoted, as HR."Foo".
    /// </summary>
    private static string NormalizeFirstLine(string line, string owner, string name)
    {
        line = line.Trim().ToUpperInvariant().Replace("\"", "");
        if (!line.Contains($"{owner}.", StringComparison.Ordinal))
        {
            line = Regex.Replace(line, $@"\b{Regex.Escape(name)}\b", owner.QuoteIfNeeded(name), RegexOptions.IgnoreCase);
        }

        return MultipleSpacesRegex().Replace(line, " ");
    }

    private static async Task<Dictionary<int, string>> ReadErrorsByLineAsync(OracleConnection connection, string owner,
        string name, string sourceType, CancellationToken cancellationToken)
    {
        await using var command = connection.CreateTextCommand(
            "SELECT LINE, TEXT\nFROM ALL_ERRORS\nWHERE OWNER = :owner\n  AND NAME = :objectName\n  AND TYPE = :sourceType\nORDER BY LINE, SEQUENCE",
            ("owner", owner), ("objectName", name), ("sourceType", sourceType));
        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        var errors = new Dictionary<int, string>();
        while (await reader.ReadAsync(cancellationToken))
        {
            // Carriage returns are dropped, runs of spaces collapse, and remaining newlines become
            // "/", which keeps each message on one line of the marked source.
            var message = MultipleSpacesRegex().Replace(reader.GetStringOrEmpty(1).Replace("\r", ""), " ").Replace("\n", "/").Trim();
            if (message.Length == 0)
            {
                continue;
            }

            var lineNumber = reader.GetInt32(0);
            errors[lineNumber] = errors.TryGetValue(lineNumber, out var current) ? current + " / " + message : message;
        }

        return errors;
    }

    private static async Task<bool> IsTriggerDisabledAsync(OracleConnection connection, string owner, string name,
        CancellationToken cancellationToken)
    {
        await using var command = connection.CreateTextCommand(
            "SELECT STATUS FROM ALL_TRIGGERS WHERE OWNER = :owner AND TRIGGER_NAME = :objectName",
            ("owner", owner), ("objectName", name));
        // When no trigger row exists the result is null, which counts as enabled.
        var status = await command.ExecuteScalarAsync(cancellationToken) as string;
        return string.Equals(status?.Trim(), "DISABLED", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Puts a "DISABLE" line before the first line holding BEGIN or DECLARE as a whole word, in any
    /// case. For example, "FOR EACH ROW" followed by "BEGIN" gets DISABLE between them. If no line
    /// has either word, the source is returned unchanged.
    /// </summary>
    private static string InsertDisableClause(string triggerSource)
    {
        var lines = triggerSource.Split('\n');
        var beginIndex = Array.FindIndex(lines, l => BeginOrDeclareRegex().IsMatch(l));
        if (beginIndex < 0)
        {
            return triggerSource;
        }

        return string.Join('\n', lines.Take(beginIndex).Append("DISABLE").Concat(lines.Skip(beginIndex)));
    }

    /// <summary>
    /// Column names are read in COLUMN_ID order and listed explicitly in the CREATE VIEW, ahead of
    /// the stored query text.
    /// </summary>
    private static async Task<string> ExtractViewAsync(OracleConnection connection, string owner, string name,
        CancellationToken cancellationToken)
    {
        var columns = new List<string>();
        // The column reader is disposed before the view-text query runs on the same connection.
        await using (var command = connection.CreateTextCommand(
            "SELECT COLUMN_NAME\nFROM ALL_TAB_COLUMNS\nWHERE OWNER = :owner\n  AND TABLE_NAME = :objectName\nORDER BY COLUMN_ID",
            ("owner", owner), ("objectName", name)))
        await using (var columnsReader = await command.ExecuteReaderAsync(cancellationToken))
        {
            while (await columnsReader.ReadAsync(cancellationToken))
            {
                columns.Add(columnsReader.GetString(0));
            }
        }

        await using var viewCommand = connection.CreateTextCommand(
            "SELECT TEXT FROM ALL_VIEWS WHERE OWNER = :owner AND VIEW_NAME = :objectName",
            ("owner", owner), ("objectName", name));
        // ALL_VIEWS.TEXT is a LONG column, and -1 makes the provider fetch the entire value
        // instead of a truncated prefix.
        viewCommand.InitialLONGFetchSize = -1;
        await using var viewReader = await viewCommand.ExecuteReaderAsync(cancellationToken);
        if (!await viewReader.ReadAsync(cancellationToken))
        {
            return "";
        }

        var text = viewReader.GetStringOrEmpty(0).TrimEnd();
        return new StringBuilder()
            .Append($"CREATE OR REPLACE VIEW {owner.QuoteIfNeeded(name)}\n(\n")
            .Append(string.Join(",\n", columns.Select(c => "   " + c.QuoteIfNeeded())))
            .Append("\n)\nAS\n")
            .Append(text)
            .Append("\n/\n\n")
            .ToString();
    }

    /// <summary>
    /// Builds a CREATE SEQUENCE from ALL_SEQUENCES, or returns empty text when no row matches.
    /// </summary>
    private static async Task<string> ExtractSequenceAsync(OracleConnection connection, string owner, string name,
        CancellationToken cancellationToken)
    {
        await using var command = connection.CreateTextCommand(
            "SELECT LAST_NUMBER, INCREMENT_BY, MAX_VALUE, MIN_VALUE, CYCLE_FLAG, CACHE_SIZE, ORDER_FLAG\n" +
            "FROM ALL_SEQUENCES\n" +
            "WHERE SEQUENCE_OWNER = :owner\n" +
            "  AND SEQUENCE_NAME = :objectName",
            ("owner", owner), ("objectName", name));

        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        if (!await reader.ReadAsync(cancellationToken))
        {
            return "";
        }

        // A cache size of 0 or empty text is written as NOCACHE; any other value, such as 20, is
        // written as "CACHE 20".
        var cacheSize = reader.GetNumberText(5);
        // START WITH takes LAST_NUMBER, so a recreated sequence begins at the value the dictionary
        // reports, not at its original start.
        return new StringBuilder()
            .Append($"CREATE SEQUENCE {owner.QuoteIfNeeded(name)}\n")
            .Append($"  START WITH {reader.GetNumberText(0)}\n")
            .Append($"  INCREMENT BY {reader.GetNumberText(1)}\n")
            .Append($"  MAXVALUE {reader.GetNumberText(2)}\n")
            .Append($"  MINVALUE {reader.GetNumberText(3)}\n")
            .Append(reader.GetStringOrEmpty(4).Trim() == "N" ? "  NOCYCLE\n" : "  CYCLE\n")
            .Append(cacheSize == "0" || cacheSize == "" ? "  NOCACHE\n" : "  CACHE " + cacheSize + "\n")
            .Append(reader.GetStringOrEmpty(6).Trim() == "N" ? "  NOORDER\n" : "  ORDER\n")
            .Append("/\n\n")
            .ToString();
    }

    /// <summary>
    /// Writes a PL/SQL block that calls DBMS_SCHEDULER.CREATE_JOB with the job's stored settings,
    /// or returns empty text when the job is not found.
    /// </summary>
    private static async Task<string> ExtractJobAsync(OracleConnection connection, string owner, string name,
        CancellationToken cancellationToken)
    {
        await using var command = connection.CreateTextCommand(
            "SELECT OWNER, JOB_NAME, PROGRAM_OWNER, PROGRAM_NAME, JOB_TYPE, JOB_ACTION,\n" +
            "       SCHEDULE_OWNER, SCHEDULE_NAME, REPEAT_INTERVAL, ENABLED, COMMENTS\n" +
            "FROM ALL_SCHEDULER_JOBS\n" +
            "WHERE OWNER = :owner\n" +
            "  AND JOB_NAME = :objectName",
            ("owner", owner), ("objectName", name));

        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        if (!await reader.ReadAsync(cancellationToken))
        {
            return "";
        }

        var source = new StringBuilder()
            .Append("BEGIN\n")
            .Append("   DBMS_SCHEDULER.CREATE_JOB (\n")
            .Append($"   job_name           =>  '{reader.GetString(0)}.{reader.GetString(1)}',\n");

        // A job with a job type carries its own action. Without one, it is written as running the
        // named program.
        if (!reader.IsDBNull(4))
        {
            source.Append($"   job_type           =>  '{reader.GetString(4)}',\n");
            source.Append($"   job_action         =>  '{EscapeSql(reader.GetStringOrEmpty(5))}',\n");
        }
        else
        {
            source.Append($"   program_name       =>  '{reader.GetStringOrEmpty(2)}.{reader.GetStringOrEmpty(3)}',\n");
        }

        // An inline repeat interval takes priority over a named schedule and starts from SYSDATE.
        // With neither, no schedule arguments are written.
        if (!reader.IsDBNull(8))
        {
            source.Append("   start_date         =>  SYSDATE,\n");
            source.Append($"   repeat_interval    =>  '{EscapeSql(reader.GetString(8))}',\n");
            source.Append("   end_date           =>  NULL,\n");
        }
        else if (!reader.IsDBNull(7))
        {
            source.Append($"   schedule_name      =>  '{reader.GetStringOrEmpty(6)}.{reader.GetString(7)}',\n");
        }

        // ENABLED is written without quotes, so the column text is used directly as the PL/SQL
        // argument value.
        source.Append($"   enabled            =>  {reader.GetStringOrEmpty(9)},\n");
        source.Append($"   comments           =>  '{EscapeSql(reader.GetStringOrEmpty(10))}');\n");
        source.Append("END;\n/\n\n");
        return source.ToString();
    }

    /// <summary>
    /// Lists every synonym that points at the object. PUBLIC synonyms are written without an owner
    /// prefix, and others as owner.synonym.
    /// </summary>
    private static async Task<string> ExtractSynonymsAsync(OracleConnection connection, string owner, string name,
        CancellationToken cancellationToken)
    {
        await using var command = connection.CreateTextCommand(
            "SELECT OWNER, SYNONYM_NAME\nFROM ALL_SYNONYMS\nWHERE TABLE_OWNER = :owner\n  AND TABLE_NAME = :objectName\nORDER BY OWNER, SYNONYM_NAME",
            ("owner", owner), ("objectName", name));

        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        var synonyms = new StringBuilder();
        while (await reader.ReadAsync(cancellationToken))
        {
            var synonymOwner = reader.GetString(0);
            var synonymName = reader.GetString(1);
            synonyms.Append(synonymOwner == "PUBLIC"
                ? $"CREATE OR REPLACE PUBLIC SYNONYM {synonymName} FOR {owner.QuoteIfNeeded(name)}\n/\n\n"
                : $"CREATE OR REPLACE SYNONYM {synonymOwner}.{synonymName} FOR {owner.QuoteIfNeeded(name)}\n/\n\n");
        }

        return synonyms.ToString();
    }

    /// <summary>
    /// Merges privileges per grantee into one GRANT per grant-option state, with plain grants first
    /// because false sorts before true. For example, SCOTT with EXECUTE (grantable), SELECT and
    /// UPDATE gets "GRANT SELECT, UPDATE ... TO SCOTT" and then "GRANT EXECUTE ... WITH GRANT
    /// OPTION". Distinct drops repeated rows for the same privilege.
    /// </summary>
    private static async Task<string> ExtractGrantsAsync(OracleConnection connection, string owner, string name,
        CancellationToken cancellationToken)
    {
        await using var command = connection.CreateTextCommand(
            "SELECT GRANTEE, PRIVILEGE, GRANTABLE\nFROM ALL_TAB_PRIVS\nWHERE TABLE_SCHEMA = :owner\n  AND TABLE_NAME = :objectName\nORDER BY GRANTEE, PRIVILEGE",
            ("owner", owner), ("objectName", name));

        await using var reader = await command.ExecuteReaderAsync(cancellationToken);
        var privileges = new List<(string Grantee, string Privilege, bool WithGrantOption)>();
        while (await reader.ReadAsync(cancellationToken))
        {
            privileges.Add((reader.GetString(0), reader.GetString(1), reader.GetStringOrEmpty(2) == "YES"));
        }

        var grants = new StringBuilder();
        // GroupBy keeps the query's GRANTEE, PRIVILEGE order, so the output order is stable.
        foreach (var granteeGroup in privileges.GroupBy(p => p.Grantee))
        {
            foreach (var optionGroup in granteeGroup.GroupBy(p => p.WithGrantOption).OrderBy(g => g.Key))
            {
                var list = string.Join(", ", optionGroup.Select(p => p.Privilege).Distinct());
                var suffix = optionGroup.Key ? " WITH GRANT OPTION" : "";
                grants.Append($"GRANT {list} ON {owner.QuoteIfNeeded(name)} TO {granteeGroup.Key}{suffix}\n/\n\n");
            }
        }

        return grants.ToString();
    }

    /// <summary>
    /// Matches runs of two or more spaces only; tabs are left alone.
    /// </summary>
    [GeneratedRegex(" {2,}")]
    private static partial Regex MultipleSpacesRegex();

    /// <summary>
    /// Whole-word, case-insensitive match used to find where a trigger body starts.
    /// </summary>
    [GeneratedRegex(@"\b(BEGIN|DECLARE)\b", RegexOptions.IgnoreCase)]
    private static partial Regex BeginOrDeclareRegex();

    /// <summary>
    /// Doubles single quotes so a value can sit inside a SQL string literal; O'NEIL becomes
    /// O''NEIL.
    /// </summary>
    internal static string EscapeSql(string value)
    {
        return value.Replace("'", "''");
    }

    /// <summary>
    /// Holds the dictionary summary that drives dispatch and the header. Type is trimmed and
    /// upper-cased, and the dates may be null.
    /// </summary>
    private sealed record ObjectInfo(string Type, DateTime? CreatedAt, DateTime? LastDdlAt, string Status);
}
