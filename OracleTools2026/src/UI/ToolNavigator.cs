/*
 * Opens a tool by its catalog command: in the main window when one is open, otherwise in a new
 * tool window of its own.
 */
using OracleTools2026.Presentation;

namespace OracleTools2026.UI; 

/// <summary>
/// The <see cref="IToolNavigator"/> the shell hands the models — a cross-reference selects the tool in the main window,
/// or opens it in a tool window when there is no main window.
/// </summary>
public sealed class ToolNavigator(WindowService windows) : IToolNavigator
{
    public void Open(string command, string? argument = null)
    {
        // An unknown command throws instead of opening nothing; the argument is handed on
        // unchanged.
        var tool = ToolCatalog.Find(command) ?? throw new InvalidOperationException($"Ferramenta {command} não está no catálogo.");
        if (windows.MainWindow is { } main)
        {
            main.NavigateTo(tool, argument);
            main.Activate();
        }
        else
        {
            windows.OpenToolWindow(tool, argument);
        }
    }
}
