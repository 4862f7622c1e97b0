/*
 * Presents the stored preferences as a list of editable items and writes back only the ones that
 * changed. Reload rebuilds the list from IAppSettings and subscribes to each item, so any edit
 * refreshes HasChanges and the Save and Discard commands. Save writes each editable, modified item
 * either as a flag or as a text value, then accepts its changes. Discard simply reloads.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using OracleTools2026.Settings;

namespace OracleTools2026.ViewModels.Preferences;

public sealed partial class SettingsViewModel : ObservableObject
{
    /// <summary>
    /// These names are compared case-insensitively, and a matching non-flag setting is built with
    /// isReadOnly set.
    /// </summary>
    private static readonly HashSet<string> ReadOnlySettings = new(StringComparer.OrdinalIgnoreCase)
    {
        SettingNames.SavedOracleConnections, SettingNames.SavedDirectoryConnections, "ConexoesFTPSalvas", "ConexoesSVNSalvas"
    };

    private readonly IAppSettings _settings;

    public ObservableCollection<SettingItem> Items { get; } = [];

    public SettingsViewModel(IAppSettings settings)
    {
        _settings = settings;
        StatusMessage = "";
    }

    public bool HasChanges => Items.Any(i => i.IsModified);

    [ObservableProperty]
    public partial string StatusMessage { get; private set; }

    [RelayCommand]
    private void Reload()
    {
        foreach (SettingItem item in Items)
        {
            // Unsubscribing before Clear stops the discarded items from still raising
            // NotifyChanges on this view model.
            item.PropertyChanged -= Item_PropertyChanged;
        }

        Items.Clear();
        foreach (string name in _settings.GetNames())
        {
            string? value = _settings.GetValue(name);
            // A name whose value is null is skipped, so it never shows up in the list.
            if (value is null)
            {
                continue;
            }

            string friendly = SettingNames.GetFriendlyName(name);
            // A flag gets its state from GetFlag rather than from the string value read above.
            SettingItem item = SettingNames.IsFlag(name)
                ? SettingItem.CreateFlag(name, friendly, _settings.GetFlag(name))
                : new SettingItem(name, friendly, value, isReadOnly: ReadOnlySettings.Contains(name));
            item.PropertyChanged += Item_PropertyChanged;
            Items.Add(item);
        }

        StatusMessage = "";
        NotifyChanges();
    }

    [RelayCommand(CanExecute = nameof(HasChanges))]
    private void Save()
    {
        int saved = 0;
        // The count covers only the items actually written. For example, three modified items with
        // one not editable report 2.
        foreach (SettingItem item in Items.Where(i => i.IsEditable && i.IsModified))
        {
            if (item.IsFlag)
            {
                _settings.SetFlag(item.Name, item.IsOn);
            }
            else
            {
                _settings.SetValue(item.Name, item.Value);
            }

            item.AcceptChanges();
            saved++;
        }

        StatusMessage = $"{saved} parâmetro(s) gravado(s).";
        NotifyChanges();
    }

    [RelayCommand(CanExecute = nameof(HasChanges))]
    private void Discard() => Reload();

    private void Item_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SettingItem.IsModified))
        {
            NotifyChanges();
        }
    }

    private void NotifyChanges()
    {
        OnPropertyChanged(nameof(HasChanges));
        // Both commands take CanExecute from HasChanges, so they must be told whenever it may have
        // changed.
        SaveCommand.NotifyCanExecuteChanged();
        DiscardCommand.NotifyCanExecuteChanged();
    }
}
