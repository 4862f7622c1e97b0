/*
 * Immutable record of one role name with its admin and default flags.
 */
namespace OracleTools2026.Models;

public sealed record RoleGrant(string Role, bool AdminOption, bool IsDefault);
