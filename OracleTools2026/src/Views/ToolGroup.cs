/*
 * One group of tools on the home page: its label and the tools under it, in catalog order.
 */
using System.Collections.Generic;
using OracleTools2026.Models;

namespace OracleTools2026.Views;

public sealed record ToolGroup(string Name, List<ToolDefinition> Tools);
