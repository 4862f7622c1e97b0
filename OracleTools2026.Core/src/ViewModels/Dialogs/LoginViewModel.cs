/*
 * Backs a login dialog by turning a user, a privilege and one of three address forms (alias list,
 * typed data source, host/port/service) into a ConnectionInfo, connecting through the session off
 * the UI thread and optionally storing the result. The constructor fills fields from the active
 * session or from the last login settings. SetDataSource then classifies the data source text to
 * pick the mode and fill that mode's fields. CurrentDataSource reads back whichever mode is
 * active, so DefaultAlias, ConnectAsync and saving all see the same address. Generated change
 * hooks keep User upper-case, carry the address across Basic/Direct switches and clear
 * SavePassword when saving is turned off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using OracleTools2026.Data;
using OracleTools2026.Models;
using OracleTools2026.Settings;

namespace OracleTools2026.ViewModels.Dialogs;

public sealed partial class LoginViewModel : ObservableObject
{
    private readonly IOracleSession _session;
    private readonly IAppSettings _settings;
    private readonly ISavedConnectionStore _savedConnections;

    public ObservableCollection<string> DataSources { get; } = new();
    public ObservableCollection<SavedConnection> SavedConnections { get; } = new();

    public LoginViewModel(IOracleSession session, IAppSettings settings, ISavedConnectionStore savedConnections)
    {
        _session = session;
        _settings = settings;
        _savedConnections = savedConnections;

        // Strings start empty so later reads such as the Trim calls in CurrentDataSource and the
        // Length check in HasError never meet null.
        User = "";
        Password = "";
        DataSource = "";
        DirectDataSource = "";
        Host = "";
        Port = 1521;
        ServiceName = "";
        Alias = "";
        ErrorMessage = "";

        var current = session.Current;
        // The active session wins over the stored settings, and the final ?? "" keeps
        // SetDataSource from trimming null.
        var (lastUser, lastPrivilege) = ConnectionInfo.SplitUser(settings.LastLoginUser);
        User = current?.User ?? lastUser;
        // The privilege combo index is the DbaPrivilege value cast to int, so the combo's item
        // order must match the enum's values.
        PrivilegeIndex = (int)(current?.Privilege ?? lastPrivilege);
        SetDataSource(current?.DataSource ?? settings.LastLoginDataSource ?? "");

        // This runs after SetDataSource, and LoadDataSources restores DataSource after clearing
        // the list, so an alias chosen above survives the reload.
        LoadDataSources();
        RefreshSavedConnections();
    }

    [ObservableProperty] [NotifyPropertyChangedFor(nameof(DefaultAlias))] private string _user;
    [ObservableProperty] private string _password;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsTnsMode), nameof(IsDirectMode), nameof(IsBasicMode), nameof(DefaultAlias))]
    private ConnectionMode _mode;

    [ObservableProperty] [NotifyPropertyChangedFor(nameof(DefaultAlias))] private string _dataSource;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(DefaultAlias))] private string _directDataSource;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(DefaultAlias))] private string _host;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(DefaultAlias))] private double _port;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(DefaultAlias))] private string _serviceName;
    /// <summary>
    /// Index 1 means SID and 0 means service name, both in FillBasicFields and in
    /// TryBuildBasicAddress.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(DefaultAlias))] private int _serviceKindIndex;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(DefaultAlias))] private int _privilegeIndex;

    [ObservableProperty] private bool _saveConnection;
    [ObservableProperty] private bool _savePassword;
    [ObservableProperty] private string _alias;

    [ObservableProperty] [NotifyPropertyChangedFor(nameof(HasError))]
    public partial string ErrorMessage { get; private set; }

    [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsIdle))]
    public partial bool IsConnecting { get; private set; }

    public bool IsTnsMode => Mode == ConnectionMode.Tns;
    public bool IsDirectMode => Mode == ConnectionMode.Direct;
    public bool IsBasicMode => Mode == ConnectionMode.Basic;

    public bool HasError => ErrorMessage.Length > 0;
    public bool IsIdle => !IsConnecting;

    // Alias proposto para a conexão salva
    public string DefaultAlias =>
        new ConnectionInfo(User.Trim(), "", CurrentDataSource(), (DbaPrivilege)PrivilegeIndex).DisplayName;

    /// <summary>
    /// Checks the file system on every read, so a file deleted after configuration makes this false
    /// again.
    /// </summary>
    public bool HasTnsNames => !string.IsNullOrWhiteSpace(_settings.TnsNamesPath) && System.IO.File.Exists(_settings.TnsNamesPath);

    /// <summary>Guarda o caminho do tnsnames.ora nas configurações e recarrega os aliases.</summary>
    public void SetTnsNamesPath(string path)
    {
        _settings.TnsNamesPath = path;
        LoadDataSources();
    }

    /// <summary>Tenta preencher a lista de aliases do arquivo já configurado.</summary>
    /// <returns><c>true</c> quando há pelo menos um alias carregado.</returns>
    public bool LoadDataSources()
    {
        // Without a readable file the current alias list is left as it is.
        if (!HasTnsNames)
        {
            return false;
        }

        var current = DataSource; // Clear() zera o DataSource da ComboBox, então preserva o valor
        DataSources.Clear();
        try
        {
            foreach (var alias in TnsNamesParser.ReadAliases(_settings.TnsNamesPath))
            {
                DataSources.Add(alias);
            }
        }
        catch (Exception ex)
        {
            // Aliases added before the exception stay in the list; a later successful reload does
            // not clear this message.
            ErrorMessage = "Erro ao ler o tnsnames.ora: " + ex.Message;
        }

        // DataSource is restored even when the reloaded list no longer contains that alias.
        DataSource = current;
        return DataSources.Count > 0;
    }

    public void ApplySavedConnection(SavedConnection connection)
    {
        // The stored user may carry a privilege, which is split back into the name and the combo
        // index.
        var (user, privilege) = ConnectionInfo.SplitUser(connection.User);
        User = user;
        PrivilegeIndex = (int)privilege;
        Password = connection.Password;
        // The mode is chosen from the saved text exactly as in the constructor.
        SetDataSource(connection.DataSource);
        Alias = connection.Alias;
        // Ticking SaveConnection means a reconnect updates this same entry; SavePassword is set
        // afterwards and simply mirrors whether the entry held a password.
        SaveConnection = true;
        SavePassword = connection.HasPassword;
    }

    public void RemoveSavedConnection(SavedConnection connection)
    {
        // Entries are removed by alias, and the list is then rebuilt from the store.
        _savedConnections.Remove(connection.Alias);
        RefreshSavedConnections();
    }

    private void RefreshSavedConnections()
    {
        SavedConnections.Clear();
        foreach (var saved in _savedConnections.GetAll())
        {
            SavedConnections.Add(saved);
        }
    }

    /// <summary>Preenche o modo e os campos de acordo com o valor mostrado na combo.</summary>
    private void SetDataSource(string dataSource)
    {
        // The order of checks decides the mode: empty text gives Basic with its fields untouched,
        // text ServerAddress can parse gives Basic and is also copied to DirectDataSource, text
        // IsDirect accepts gives Direct, and anything else is treated as a tnsnames alias.
        var value = dataSource.Trim();
        if (value.Length == 0)
        {
            Mode = ConnectionMode.Basic;
        }
        else if (ServerAddress.TryParse(value, out var address))
        {
            // Mode is set first because moving from Direct to Basic runs OnModeChanged, which may
            // fill the fields from the old DirectDataSource; FillBasicFields then overwrites them
            // with this address.
            Mode = ConnectionMode.Basic;
            FillBasicFields(address);
            DirectDataSource = value;
        }
        else if (ServerAddress.IsDirect(value))
        {
            Mode = ConnectionMode.Direct;
            DirectDataSource = value;
        }
        else
        {
            Mode = ConnectionMode.Tns;
            DataSource = value;
        }
    }

    private void FillBasicFields(ServerAddress address)
    {
        Host = address.Host;
        Port = address.Port;
        ServiceName = address.ServiceName;
        ServiceKindIndex = address.IsSid ? 1 : 0;
    }

    private bool TryBuildBasicAddress(out ServerAddress address, out string error)
    {
        // Callers read address only when the method returns true.
        address = null!;
        var isSid = ServiceKindIndex == 1;
        if (string.IsNullOrWhiteSpace(Host))
        {
            error = "Informe o host.";
            return false;
        }

        // NaN is rejected before the cast because converting it to int gives no meaningful port;
        // fractions are truncated, so 1521.7 becomes 1521.
        if (double.IsNaN(Port) || !ServerAddress.IsValidPort((int)Port))
        {
            error = "Informe uma porta entre 1 e 65535.";
            return false;
        }

        if (string.IsNullOrWhiteSpace(ServiceName))
        {
            error = isSid ? "Informe o SID." : "Informe o service name.";
            return false;
        }

        address = new ServerAddress(Host.Trim(), (int)Port, ServiceName.Trim(), isSid);
        error = "";
        return true;
    }

    /// <summary>
    /// An invalid Basic address yields an empty string, which leaves DefaultAlias built from an
    /// incomplete connection; Tns and any other mode read DataSource.
    /// </summary>
    private string CurrentDataSource() => Mode switch
    {
        ConnectionMode.Basic => TryBuildBasicAddress(out var address, out _) ? address.ToDataSource() : "",
        ConnectionMode.Direct => DirectDataSource.Trim(),
        _ => DataSource.Trim(),
    };

    /// <returns><c>true</c> quando conectou; em erro preenche <see cref="ErrorMessage"/>.</returns>
    public async Task<bool> ConnectAsync()
    {
        ErrorMessage = "";

        // Basic fields are checked first so the user gets a specific message instead of the
        // generic one CurrentDataSource's empty result would cause.
        if (Mode == ConnectionMode.Basic && !TryBuildBasicAddress(out _, out var basicError))
        {
            ErrorMessage = basicError;
            return false;
        }

        // "USUARIO as sysdba" no campo basta; vale mesmo sem escolha explícita no combo
        var (user, embedded) = ConnectionInfo.SplitUser(User);
        // A privilege typed into the user field overrides the combo; only when none is typed does
        // the combo value apply.
        var privilege = embedded != DbaPrivilege.Normal ? embedded : (DbaPrivilege)PrivilegeIndex;

        var connection = new ConnectionInfo(user, Password, CurrentDataSource(), privilege);
        if (!connection.IsComplete)
        {
            ErrorMessage = "Informe usuário, senha e banco.";
            return false;
        }

        // The finally block resets IsConnecting, and with it IsIdle, even when the catch returns
        // false.
        IsConnecting = true;
        try
        {
            // Conexão ao Oracle é bloqueante: fora da UI thread
            await Task.Run(() => _session.ConnectAsync(connection));
        }
        catch (Exception ex)
        {
            // A failed connection returns here, so nothing is saved.
            ErrorMessage = ex.Message;
            return false;
        }
        finally
        {
            IsConnecting = false;
        }

        if (SaveConnection)
        {
            // Re-salvar a mesma conexão atualiza a entrada que já existe, reconhecida pelo usuário+banco
            var alias = _savedConnections.FindByUserAndDataSource(connection.StoredUser, connection.DataSource)?.Alias
                        ?? (Alias.Trim().Length > 0 ? Alias.Trim() : connection.DisplayName);
            // An entry that already exists for this user and data source keeps its alias;
            // otherwise the typed alias is used, falling back to DisplayName. Without SavePassword
            // the entry is stored with an empty password.
            var password = SavePassword ? connection.Password : "";
            // SavedConnections is not refreshed here; the new entry appears in the list only when
            // RefreshSavedConnections next runs.
            _savedConnections.Save(new SavedConnection(alias, connection.StoredUser, password, connection.DataSource));
        }

        return true;
    }

    partial void OnUserChanged(string value)
    {
        // Oracle trata nome de usuário sem aspas como case-insensitive, e o sistema exibe maiúsculas
        var normalized = value.ToUpperInvariant();
        // Assigning User re-enters this hook, and the comparison stops the loop on the second
        // pass: "scott" becomes "SCOTT", and the next call finds nothing to change.
        if (normalized != value)
        {
            User = normalized;
        }
    }

    partial void OnModeChanged(ConnectionMode oldValue, ConnectionMode newValue)
    {
        // Carrega o campo da aba recém-escolhida com o endereço que estava sendo editado antes,
        // para o usuário não redigitar nada ao alternar entre as abas
        if (oldValue == ConnectionMode.Basic && newValue == ConnectionMode.Direct &&
            TryBuildBasicAddress(out var address, out _))
        {
            // Only Basic-to-Direct and Direct-to-Basic switches copy data; switching to or from
            // Tns leaves every field as it was.
            DirectDataSource = address.ToDataSource();
        }
        else if (oldValue == ConnectionMode.Direct && newValue == ConnectionMode.Basic &&
                 ServerAddress.TryParse(DirectDataSource, out var typedAddress))
        {
            // If the typed text does not parse, the Basic fields keep their old values.
            FillBasicFields(typedAddress);
        }
    }

    partial void OnSaveConnectionChanged(bool value)
    {
        // Senha só é guardada junto com a conexão
        if (!value)
        {
            // Ticking SaveConnection again does not restore SavePassword.
            SavePassword = false;
        }
    }
}
