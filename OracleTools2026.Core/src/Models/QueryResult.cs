/*
 * Tabular query output: column names plus rows held as object arrays whose cells may be null.
 */
namespace OracleTools2026.Models;

public sealed record QueryResult(
  IReadOnlyList<string> Columns,
  IReadOnlyList<object?[]> Rows);
