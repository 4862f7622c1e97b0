/*
 * Finds the lock monitor's two scripts: a user copy in the user's data folder overrides the one
 * shipped next to the program.
 */
namespace OracleTools2026.Services;

public sealed class LockScriptStore
{
    public static IReadOnlyList<string> FileNames { get; } = ["PROCURA_LOCK_1.sql", "PROCURA_LOCK_2.sql"];

    public bool Exists(int index) => FindPath(index) is not null;

    /// <summary>The text of the first file found, empty when there is none.</summary>
    public async Task<string> LoadAsync(int index) =>
        FindPath(index) is { } path ? await File.ReadAllTextAsync(path) : "";

    private static string? FindPath(int index) =>
        AppFiles.SearchFolders.Select(folder => Path.Combine(folder, FileNames[index])).FirstOrDefault(File.Exists);
}
