/*
 * Starts another process of this program, with no arguments, so it opens its main window.
 */
using System.Diagnostics;

namespace OracleTools2026.Services;

public sealed class ToolLauncher
{
    public void LaunchNewInstance() =>
        Process.Start(new ProcessStartInfo(Environment.ProcessPath!) { UseShellExecute = false })?.Dispose();
}
