/*
 * Records the outcome of testing one database link.
 */
namespace OracleTools2026.Models;

/// <summary>
/// Result of running a link test.
/// </summary>
/// <param name="Link">The link that was tested.</param>
/// <param name="Error">Error message.</param>
public sealed record DatabaseLinkTestResult(
    DatabaseLink Link,
    string? Error = null)
{
    /// <summary>
    /// Only null counts as success; even an empty message means failure.
    /// </summary>
    public bool Succeeded => Error is null;
}
