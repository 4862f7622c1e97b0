/*
 * One database account's profile, status and lock, expiry and login dates.
 */
namespace OracleTools2026.Models;

public sealed record DatabaseUser(
    string Name,
    DateTime? CreatedAt,
    string? Profile,
    string Status,
    DateTime? LockDate,
    DateTime? ExpiryDate,
    DateTime? LastLogin);
