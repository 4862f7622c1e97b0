/*
 * Holds the fixed list of tools, each pairing a launch command with a title, description, group
 * label, icon glyph and page type. Find looks up a tool either by the command typed on the command
 * line or by the page type it shows, returning null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OracleTools2026.Models;
using OracleTools2026.Presentation;

namespace OracleTools2026;

/// <summary>As ferramentas do Oracle Tools 2026, indexadas pelo comando que as abre.</summary>
public static class ToolCatalog
{
    /// <summary>
    /// Group labels shared by several tools, so tools with the same label can be grouped together.
    /// </summary>
    public const string ObjectsGroup = "Objetos de banco";
    public const string UsersGroup = "Usuários";
    public const string MonitoringGroup = "Monitoramento";

    /// <summary>
    /// Enumeration follows this declared order, and both Find overloads return the first match, so
    /// each command and page type should appear only once.
    /// </summary>
    public static IReadOnlyList<ToolDefinition> Tools { get; } =
    [
        new ToolDefinition(
            ToolCommands.ExtractDdl,
            "Extrair DDL de objetos",
            "Lista objetos, últimas compilações e inválidos; extrai a DDL e recompila inválidos.",
            ObjectsGroup,
            "\uE943",
            typeof(Views.Tools.ExtractDdlPage)),
        new ToolDefinition(
            ToolCommands.ExtractUser,
            "Extrair script de usuários",
            "Lista usuários por owner, profile e nome e gera o script de criação com cotas, roles e grants.",
            UsersGroup,
            "\uE77B",
            typeof(Views.Tools.ExtractUserPage)),
        new ToolDefinition(
            ToolCommands.UserDetails,
            "Detalhes de um usuário",
            "Propriedades, profile, cotas, privilégios, roles e grants; busca o usuário no Active Directory.",
            UsersGroup,
            "\uE779",
            typeof(Views.Tools.UserDetailsPage)),
        new ToolDefinition(
            ToolCommands.LockMonitor,
            "Procurar lock de banco",
            "Executa periodicamente os scripts de lock e avisa quando encontrar.",
            MonitoringGroup,
            "\uE72E",
            typeof(Views.Tools.LockMonitorPage)),
        new ToolDefinition(
            ToolCommands.Sessions,
            "Sessões ativas",
            "Lista as sessões com o nome real dos usuários e permite matá-las.",
            MonitoringGroup,
            "\uE716",
            typeof(Views.Tools.SessionsPage)),
        new ToolDefinition(
            ToolCommands.SchedulerJobs,
            "Jobs de banco",
            "Jobs do DBMS_SCHEDULER: agenda, execuções, falhas e jobs travados.",
            MonitoringGroup,
            "\uE823",
            typeof(Views.Tools.SchedulerJobsPage)),
        new ToolDefinition(
            ToolCommands.DatabaseLinks,
            "DBLINKs",
            "Lista os database links e testa a conectividade.",
            MonitoringGroup,
            "\uE71B",
            typeof(Views.Tools.DatabaseLinksPage))
    ];

    /// <summary>
    /// Only the argument is trimmed, so " jobs_de_banco " finds JOBS_DE_BANCO; the stored commands
    /// are compared exactly as written, ignoring case.
    /// </summary>
    public static ToolDefinition? Find(string command) =>
        Tools.FirstOrDefault(t => t.Command.Equals(command.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Uses exact type equality, so a page type derived from one of these types returns null.
    /// </summary>
    public static ToolDefinition? Find(Type pageType) =>
        Tools.FirstOrDefault(t => t.PageType == pageType);
}
