/*
 * Stores settings as string values under one key in the current user's registry hive. The key is
 * opened afresh on every read or write, so nothing is cached. The typed properties map onto
 * GetValue/SetValue and GetFlag/SetFlag through their setting names.
 */
using Microsoft.Win32;

namespace OracleTools2026.Settings;

public sealed class RegistryAppSettings : IAppSettings
{
    private const string RegistryPath = @"SOFTWARE\ORACLE_Tools\Parametros";
    public string TnsNamesPath
    {
        get => GetValue(SettingNames.TnsNamesPath);
        set => SetValue(SettingNames.TnsNamesPath, value);
    }
    public string LastLoginUser
    {
        get => GetValue(SettingNames.LastLoginUser);
        set => SetValue(SettingNames.LastLoginUser, value);
    }
    public string LastLoginDataSource
    {
        get => GetValue(SettingNames.LastLoginDataSource);
        set => SetValue(SettingNames.LastLoginDataSource, value);
    }
    public string DefaultOutputFolder
    {
        get => GetValue(SettingNames.DefaultOutputFolder);
        set => SetValue(SettingNames.DefaultOutputFolder, value);
    }
    public bool IncludeHeaderOnDdlExtraction
    {
        get => GetFlag(SettingNames.IncludeHeaderOnDdlExtraction);
        set => SetFlag(SettingNames.IncludeHeaderOnDdlExtraction, value);
    }
    public bool InlineCompileErrorsOnDdlExtraction
    {
        get => GetFlag(SettingNames.InlineCompileErrorsOnDdlExtraction);
        set => SetFlag(SettingNames.InlineCompileErrorsOnDdlExtraction, value);
    }
    public string UserSearchFilter
    {
        get => GetValue(SettingNames.UserSearchFilter);
        set => SetValue(SettingNames.UserSearchFilter, value);
    }
    public string GetValue(string name)
    {
        using var key = Registry.CurrentUser.OpenSubKey(RegistryPath);
        // A missing key or a missing value both read as "".
        return key?.GetValue(name)?.ToString() ?? "";
    }

    public void SetValue(string name, string? value)
    {
        // CreateSubKey creates the key on first write, and a null value is stored as "".
        using var key = Registry.CurrentUser.CreateSubKey(RegistryPath)!;
        key.SetValue(name, value ?? "");
    }

    public IReadOnlyList<string> GetNames()
    {
        using var key = Registry.CurrentUser.OpenSubKey(RegistryPath);
        // Names sort case-insensitively, and a missing key gives an empty list.
        return key?.GetValueNames().OrderBy(x => x, StringComparer.OrdinalIgnoreCase).ToList() ?? [];
    }

    public bool GetFlag(string name)
    {
        // Accepts English and Portuguese words or digits in any case; for example, "não"
        // upper-cases to "NÃO" and reads false.
        switch (GetValue(name).Trim().ToUpperInvariant())
        {
            case "TRUE" or "SIM" or "1":
                return true;
            case "FALSE" or "NÃO" or "NAO" or "0":
                return false;
            default:
                // Any other value, including an empty or missing one, is rewritten as "1". A read
                // can therefore write, and flags that were never set default to true.
                SetFlag(name, true);
                return true;
        }
    }

    public void SetFlag(string name, bool value) => SetValue(name, value ? "1" : "0");
}
