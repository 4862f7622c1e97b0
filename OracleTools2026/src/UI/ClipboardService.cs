/*
 * Puts plain text on the Windows clipboard as a copy operation, then tries to flush it so the text
 * outlives the program.
 */
using OracleTools2026.Presentation;
using Windows.ApplicationModel.DataTransfer;

namespace OracleTools2026.UI;

/// <summary>Clipboard copy through WinRT.</summary>
public sealed class ClipboardService : IClipboardService
{
    public void SetText(string text)
    {
        var package = new DataPackage { RequestedOperation = DataPackageOperation.Copy };
        package.SetText(text);
        // SetContent replaces whatever was on the clipboard; only the Flush after it may fail
        // quietly.
        Clipboard.SetContent(package);

        // Keeps the content on the clipboard after the program exits.
        try { Clipboard.Flush(); } catch (Exception) { /* Copy to clipboard is best effort */ }
    }
}
