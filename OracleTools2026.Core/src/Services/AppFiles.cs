/*
 * The program's folders: the user's data folder, where a user copy of a file overrides the one
 * shipped with the program, and the order in which both are searched.
 */
namespace OracleTools2026.Services;

public static class AppFiles
{
    public static string UserDataFolder { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "OracleTools2026");

    /// <summary>The user's data folder first, then the program's own folder.</summary>
    public static IReadOnlyList<string> SearchFolders { get; } = [UserDataFolder, AppContext.BaseDirectory];

    public static void OpenUserDataFolder()
    {
        Directory.CreateDirectory(UserDataFolder);
        DdlOutputService.ShellOpen(UserDataFolder);
    }
}
