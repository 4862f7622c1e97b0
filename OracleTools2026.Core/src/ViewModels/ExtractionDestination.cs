/*
 * Lists the targets the DDL extraction can write to: files, the clipboard or an editor tab.
 */
namespace OracleTools2026.ViewModels;

/// <summary>Where the extracted DDL is written to.</summary>
public enum ExtractionDestination
{
    /// <summary>One file per object inside the chosen folder.</summary>
    Files,

    Clipboard,

    /// <summary>A new tab of the script editor (<see cref="IScriptEditor"/>).</summary>
    Editor,
}
