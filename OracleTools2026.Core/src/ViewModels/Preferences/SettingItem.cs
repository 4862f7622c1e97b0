/*
 * Holds one preference as either a text value or a yes/no flag and tracks whether it differs from
 * its starting value. A flag stores its state in Value as FlagOn or FlagOff, and IsOn maps a
 * checkbox onto that string. Changing Value also raises notifications for IsModified and IsOn, and
 * AcceptChanges makes the current value the new baseline.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace OracleTools2026.ViewModels.Preferences;

/// <summary>
/// Uma preferencia. Pode ser um valor em texto ou um flag SIM/NAO.
/// </summary>
public sealed partial class SettingItem : ObservableObject
{
    /// <summary>Valores usados para os flags.</summary>
    private const string FlagOn = "1";
    private const string FlagOff = "0";

    public SettingItem(string name, string friendlyName, string value, bool isReadOnly, bool isFlag = false)
    {
        Name = name;
        FriendlyName = friendlyName;
        IsFlag = isFlag;
        // OriginalValue and Value start out equal, so a newly built item never reports itself as
        // modified.
        OriginalValue = value;
        Value = value;
        IsReadOnly = isReadOnly;
    }

    /// <summary>Cria um flag SIM/NAO a partir de um valor booleano.</summary>
    public static SettingItem CreateFlag(string name, string friendlyName, bool value)
        => new(name, friendlyName, value ? FlagOn : FlagOff, isReadOnly: false, isFlag: true);

    public string Name { get; }
    public string FriendlyName { get; }
    public string OriginalValue { get; private set; }
    public bool IsReadOnly { get; }
    public bool IsEditable => !IsReadOnly;

    /// <summary>True quando este flag representa se a preferencia esta ligada ou desligada.</summary>
    public bool IsFlag { get; }
    public bool IsText => !IsFlag;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsModified))]
    [NotifyPropertyChangedFor(nameof(IsOn))]
    public partial string Value { get; set; }

    /// <summary>Estado do checkbox dos flags SIM/NAO.</summary>
    public bool IsOn
    {
        // Any value other than FlagOn reads as off, so a flag holding unexpected text shows as
        // unchecked; ticking the box then rewrites it as FlagOn or FlagOff.
        get => Value == FlagOn;
        set => Value = value ? FlagOn : FlagOff;
    }

    /// <summary>
    /// The comparison is an ordinal string comparison, so toggling a flag from "0" to "1" and back
    /// to "0" makes IsModified false again.
    /// </summary>
    public bool IsModified => Value != OriginalValue;

    /// <summary>Marca o valor atual como salvo, para que IsModified volte a falso.</summary>
    public void AcceptChanges()
    {
        // OriginalValue raises no notification when it changes, so IsModified is raised by hand
        // here; Value itself stays unchanged.
        OriginalValue = Value;
        OnPropertyChanged(nameof(IsModified));
    }
}
