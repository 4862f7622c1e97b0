/*
 * Delivers extracted DDL and user scripts: one file each in a folder, one combined text, or a file
 * in the program's temp folder opened with the program the system associates with it, else Notepad.
 */
using System.ComponentModel;
using System.Diagnostics;
using OracleTools2026.Models;

namespace OracleTools2026.Services;

public sealed class DdlOutputService
{
    /// <summary>Subfolder of the output folder that receives the user scripts.</summary>
    private const string UserScriptsFolder = "USUARIOS";

    /// <summary>Windows' errors for an extension with no program associated (ERROR_NO_ASSOCIATION, CO_E_APPNOTFOUND).</summary>
    private const int NoAssociation = 1155, ApplicationNotFound = unchecked((int)0x800401F5);

    public async Task SaveToFolderAsync(string folder, IReadOnlyList<DdlExtractionResult> results)
    {
        foreach (var result in results)
        {
            await File.WriteAllTextAsync(Path.Combine(folder, result.FileName), result.Source);
        }
    }

    public async Task SaveUserScriptsAsync(string folder, IReadOnlyList<UserScriptResult> results)
    {
        var target = Directory.CreateDirectory(Path.Combine(folder, UserScriptsFolder)).FullName;
        foreach (var result in results)
        {
            await File.WriteAllTextAsync(Path.Combine(target, result.FileName), result.Script);
        }
    }

    /// <summary>The sources joined by a blank line, in order.</summary>
    public static string Combine(IReadOnlyList<DdlExtractionResult> results) => Join(results.Select(r => r.Source));

    public static string Combine(IReadOnlyList<UserScriptResult> results) => Join(results.Select(r => r.Script));

    private static string Join(IEnumerable<string> texts) => string.Join(Environment.NewLine + Environment.NewLine, texts);

    public async Task OpenInEditorAsync(string text, string fileName, CancellationToken cancellationToken = default)
    {
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "OracleTools2026")).FullName;
        var path = Path.Combine(folder, fileName);
        await File.WriteAllTextAsync(path, text, cancellationToken);
        try
        {
            ShellOpen(path);
        }
        catch (Win32Exception ex) when (ex.NativeErrorCode is NoAssociation or ApplicationNotFound)
        {
            Process.Start("notepad.exe", [path])?.Dispose();
        }
    }

    /// <summary>Opens the folder in the system's file manager.</summary>
    public void OpenFolder(string folder) => ShellOpen(folder);

    /// <summary>Opens a file or folder with the program the system associates with it.</summary>
    internal static void ShellOpen(string path) =>
        Process.Start(new ProcessStartInfo(path) { UseShellExecute = true })?.Dispose();
}
