/*
 * Defines the severities used to classify notices shown to the user.
 */
namespace OracleTools2026.Presentation;

public enum NoticeKind
{
    Informational,
    Success,
    Warning,
    Error,
}
