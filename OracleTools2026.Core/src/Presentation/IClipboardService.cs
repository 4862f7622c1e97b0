/*
 * Defines the clipboard abstraction so that view models can copy text without a host-specific
 * clipboard API.
 */
namespace OracleTools2026.Presentation;

/// <summary>
/// Copies text to the system clipboard. Lives in the presentation layer because
/// each host owns its own clipboard access.
/// </summary>
public interface IClipboardService
{
    void SetText(string text);
}
