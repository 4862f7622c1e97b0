// In-memory IAppSettings for the tests: the registry the program uses doesn't exist here.
using OracleTools2026.Settings;

namespace OracleTools2026.Tests;

/// <summary>
/// Keys are compared without case. A missing key reads as an empty string, and a flag is true only
/// when stored as "1", so an unset flag reads false.
/// </summary>
internal sealed class MemorySettings : IAppSettings
{
    /// <summary>
    /// Tests assert on this dictionary directly, for example that it stays empty after a failed
    /// connect.
    /// </summary>
    public Dictionary<string, string> Values { get; } = new(StringComparer.OrdinalIgnoreCase);

    public string TnsNamesPath { get => GetValue(SettingNames.TnsNamesPath); set => SetValue(SettingNames.TnsNamesPath, value); }
    public string LastLoginUser { get => GetValue(SettingNames.LastLoginUser); set => SetValue(SettingNames.LastLoginUser, value); }
    public string LastLoginDataSource { get => GetValue(SettingNames.LastLoginDataSource); set => SetValue(SettingNames.LastLoginDataSource, value); }
    public string DefaultOutputFolder { get => GetValue(SettingNames.DefaultOutputFolder); set => SetValue(SettingNames.DefaultOutputFolder, value); }
    public bool IncludeHeaderOnDdlExtraction { get => GetFlag(SettingNames.IncludeHeaderOnDdlExtraction); set => SetFlag(SettingNames.IncludeHeaderOnDdlExtraction, value); }
    public bool InlineCompileErrorsOnDdlExtraction { get => GetFlag(SettingNames.InlineCompileErrorsOnDdlExtraction); set => SetFlag(SettingNames.InlineCompileErrorsOnDdlExtraction, value); }
    public string UserSearchFilter { get => GetValue(SettingNames.UserSearchFilter); set => SetValue(SettingNames.UserSearchFilter, value); }

    public string GetValue(string name) => Values.TryGetValue(name, out var value) ? value : "";
    /// <summary>
    /// A null value is stored as an empty string, so reading it back cannot tell it apart from an
    /// unset key.
    /// </summary>
    public void SetValue(string name, string? value) => Values[name] = value ?? "";
    public bool GetFlag(string name) => GetValue(name) == "1";
    public void SetFlag(string name, bool value) => SetValue(name, value ? "1" : "0");
    /// <summary>
    /// Names come back sorted with the default string ordering, not the dictionary's insertion
    /// order.
    /// </summary>
    public IReadOnlyList<string> GetNames() => [.. Values.Keys.Order()];
}
