/*
 * One resource limit of a profile; the limit is kept as text, and a flag marks inheritance from
 * the default.
 */
namespace OracleTools2026.Models;

public sealed record ProfileLimit(
  string ResourceType,
  string ResourceName,
  string Limit,
  bool InheritedFromDefault);
