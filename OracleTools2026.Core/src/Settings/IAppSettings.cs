/*
 * Typed properties cover the common settings. The GetValue, SetValue, GetFlag and SetFlag pairs
 * reach the same store by key name, as strings or booleans, and GetNames lists the keys that are
 * available.
 */
namespace OracleTools2026.Settings;

/// <summary>
/// General application settings, persisted in the user's registry.
/// </summary>
public interface IAppSettings
{
    string TnsNamesPath { get; set; }
    string LastLoginUser { get; set; }
    string LastLoginDataSource { get; set; }
    string DefaultOutputFolder { get; set; }
    bool IncludeHeaderOnDdlExtraction { get; set; }
    bool InlineCompileErrorsOnDdlExtraction { get; set; }
    string UserSearchFilter { get; set; }

    /// <summary>
    /// SetValue accepts null while GetValue returns a non-null string.
    /// </summary>
    string GetValue(string name);
    void SetValue(string name, string? value);
    bool GetFlag(string name);
    void SetFlag(string name, bool value);

    IReadOnlyList<string> GetNames();
}
