/*
 * Backs a directory login form: it holds the editable fields, fills them from a given connection,
 * the first saved entry or the machine's domain, and tests a bind without throwing to the caller.
 * ConnectAsync takes a snapshot of the trimmed fields and runs the service test on a worker
 * thread. A failure ends up in ErrorMessage; on success the connection may be saved through the
 * store and is exposed in Connection. SavedConnections is a copy of the store, reloaded at
 * construction and after each removal.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using OracleTools2026.Models;
using OracleTools2026.Services;
using OracleTools2026.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace OracleTools2026.ViewModels.Dialogs;

/// <summary>
/// Dados de uma conexão ao Active Directory e o teste de bind. Não fala com a tela:<br/>
/// quem chama lê as propriedades e decide se e onde mostrar uma falha.
/// </summary>
public sealed partial class DirectoryLoginViewModel : ObservableObject
{
    public ObservableCollection<SavedDirectoryConnection> SavedConnections { get; } = new();

    private readonly ActiveDirectoryService _directory;
    private readonly ISavedDirectoryConnectionStore _savedConnections;

    /// <summary>
    /// 389 is the standard LDAP port, kept as text because Port is edited as a string.
    /// </summary>
    private const string DefaultPort = "389";

    public DirectoryLoginViewModel(ActiveDirectoryService directory, ISavedDirectoryConnectionStore savedConnections)
    {
        _directory = directory;
        _savedConnections = savedConnections;

        Domain = "";
        Port = DefaultPort;
        User = "";
        Password = "";
        Alias = "";
        ErrorMessage = "";

        RefreshSavedConnections();
    }

    /// <summary>
    /// DefaultAlias is built from these fields, so Domain and User notify it as well.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(DefaultAlias))]
    public partial string Domain { get; set; }

    [ObservableProperty]
    public partial string Port { get; set; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(DefaultAlias))]
    public partial string User { get; set; }

    [ObservableProperty]
    public partial string Password { get; set; }

    [ObservableProperty]
    public partial bool SaveConnection { get; set; }

    [ObservableProperty]
    public partial bool SavePassword { get; set; }

    [ObservableProperty]
    public partial string Alias { get; set; }

    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasError))]
    public partial string ErrorMessage { get; private set; }

    public bool HasError => ErrorMessage.Length > 0;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(IsIdle))]
    public partial bool IsConnecting { get; private set; }

    public bool IsIdle => !IsConnecting;

    /// <summary>
    /// Nulo enquanto ninguém se ligou.
    /// </summary>
    public DirectoryConnection? Connection { get; private set; }

    public string DefaultAlias => CurrentConnection.ToString();

    /// <summary>
    /// Domain, Port and User are trimmed, but Password is kept exactly as typed; every read builds
    /// a new instance.
    /// </summary>
    private DirectoryConnection CurrentConnection => new(Domain.Trim(), Port.Trim(), User.Trim(), Password);

    /// <summary>
    /// Precedence is an explicit connection, then the first saved entry, then the computer's domain
    /// with the default port; that last case leaves User and Password as they were.
    /// </summary>
    public void Initialize(DirectoryConnection? current)
    {
        if (current is not null)
        {
            ApplyConnection(current);

            return;
        }

        IReadOnlyList<SavedDirectoryConnection> saved = _savedConnections.GetAll();

        // The pattern also treats a null list as empty.
        if (saved is { Count: > 0 })
        {
            ApplySavedConnection(saved[0]);

            return;
        }

        Domain = GetComputerDomain();
        Port = DefaultPort;
    }

    public void ApplySavedConnection(SavedDirectoryConnection saved)
    {
        ApplyConnection(saved.Connection);
        Alias = saved.Alias;
        SaveConnection = true;
        SavePassword = saved.HasPassword;
    }

    private void ApplyConnection(DirectoryConnection connection)
    {
        Domain = connection.Domain;
        Port = connection.Port;
        User = connection.User;
        Password = connection.Password;
    }

    public void RemoveSavedConnection(SavedDirectoryConnection connection)
    {
        // Entries are removed by alias, then the local list is rebuilt from the store.
        _savedConnections.Remove(connection.Alias);
        RefreshSavedConnections();
    }

    private void RefreshSavedConnections()
    {
        SavedConnections.Clear();

        foreach (SavedDirectoryConnection connection in _savedConnections.GetAll())
            SavedConnections.Add(connection);
    }

    /// <summary>
    /// `true` só quando o teste de bind passou. A conexão fica em
    /// `Connection` para quem chamou.
    /// </summary>
    public async Task<bool> ConnectAsync()
    {
        ErrorMessage = "";

        DirectoryConnection connection = CurrentConnection;

        // A named user with an empty password is rejected before any network call; a password made
        // only of spaces passes because it is not trimmed.
        if (!connection.UsesWindowsCredentials && connection.Password.Length == 0)
        {
            ErrorMessage = "Informe a senha ou deixe o usuário em branco para usar a conta do Windows.";

            return false;
        }

        IsConnecting = true;

        try
        {
            // Test is synchronous, so Task.Run moves it off the caller's thread; any exception
            // becomes ErrorMessage and Connection keeps its previous value.
            await Task.Run(() => _directory.Test(connection));
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;

            return false;
        }
        finally
        {
            // Reset on both paths, so IsIdle is already true while the connection is being saved.
            IsConnecting = false;
        }

        if (SaveConnection)
        {
            // An existing matching entry keeps its alias; otherwise the trimmed Alias is used, and
            // if Alias is blank, as with "  ", connection.ToString() is used.
            string alias = _savedConnections.Find(connection)?.Alias
                ?? (Alias.Trim().Length > 0 ? Alias.Trim() : connection.ToString());

            // Only the stored copy loses the password; Connection below still holds it.
            DirectoryConnection toSave = SavePassword
                ? connection
                : connection with { Password = "" };

            // Save is outside the try, so an exception here propagates out of ConnectAsync and
            // Connection is not set.
            _savedConnections.Save(new SavedDirectoryConnection(alias, toSave));
        }

        Connection = connection;

        return true;
    }

    private static string GetComputerDomain()
    {
        try
        {
            return IPGlobalProperties.GetIPGlobalProperties().DomainName;
        }
        catch (NetworkInformationException)
        {
            // A lookup failure leaves Domain empty for the user to fill in.
            return "";
        }
    }

    partial void OnSaveConnectionChanged(bool value)
    {
        // Keeps SavePassword off whenever SaveConnection is off; turning SaveConnection back on
        // does not restore it.
        if (!value)
            SavePassword = false;
    }
}
