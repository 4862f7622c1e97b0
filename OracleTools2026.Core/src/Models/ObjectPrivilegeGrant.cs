/*
 * Immutable record of one privilege granted on a database object, optionally limited to one
 * column.
 */
namespace OracleTools2026.Models;

public sealed record ObjectPrivilegeGrant(
  string Owner,
  string ObjectName,
  string ObjectType,
  string Privilege,
  bool Grantable,
  string? Column = null)
{
  /// <summary>
  /// For example, owner HR and object EMP give HR.EMP.
  /// </summary>
  public string QualifiedName => $"{Owner}.{ObjectName}";
  /// <summary>
  /// The comparison is case-sensitive, so only the exact uppercase text counts.
  /// </summary>
  public bool IsDirectory => ObjectType == "DIRECTORY";
}
