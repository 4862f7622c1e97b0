/*
 * Lists the targets an extraction can write to: files, the clipboard or an editor.
 */
namespace OracleTools2026.ViewModels;

/// <summary>Where the extracted DDL is written to.</summary>
public enum ExtractionDestination
{
    /// <summary>One file per object inside the chosen folder.</summary>
    Files,

    Clipboard,

    /// <summary>A file opened in the system's editor.</summary>
    Editor,
}
