/*
 * Immutable progress update giving the current count out of a total, with a message.
 */
namespace OracleTools2026.Models;

public sealed record ProgressInfo(int Current, int Total, string Message);
