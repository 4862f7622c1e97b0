/*
 * Code-behind for the user extraction tool page. It resolves ExtractUserViewModel from the app's
 * services and exposes it to the XAML bindings and as the page's ToolViewModel. It also hooks the
 * users table to the view model's list and turns keyboard, drop-down, button and table events into
 * view model commands. The IsLocked predicate feeds the table's conditional style for locked
 * accounts.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using OracleTools2026.UI;
using OracleTools2026.ViewModels;
using OracleTools2026.ViewModels.ExtractUser;
using WinUI.TableView;
using Windows.System;
using static OracleTools2026.UI.BindingHelpers;

namespace OracleTools2026.Views.Tools;

/// <summary>View da ferramenta de extração de usuários.</summary>
public sealed partial class ExtractUserPage : ToolPage
{
    public ExtractUserViewModel ViewModel { get; }

    public override ToolViewModelBase ToolViewModel => ViewModel;

    public ExtractUserPage()
    {
        ViewModel = App.GetService<ExtractUserViewModel>();
        InitializeComponent();
        // UsersTable only exists after InitializeComponent, so attaching the helper and the table
        // events must follow it.
        UsersTable.Attach(ViewModel.Users);
        UsersTable.RowContextFlyoutOpening += UsersTable_RowContextFlyoutOpening;
        UsersTable.CellDoubleTapped += UsersTable_CellDoubleTapped;
    }

    /// <summary>Alimenta o estilo condicional de "Locked" na TableView.</summary>
    public Predicate<TableViewConditionalCellStyleContext> IsLocked { get; } =
        context => context.DataItem is DatabaseUserItem user && user.IsLocked;

    private void FilterTextBox_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Both filter boxes share this handler; Enter is marked handled and starts the same search
        // as the Pesquisar button.
        if (e.Key == VirtualKey.Enter)
        {
            e.Handled = true;
            ViewModel.SearchCommand.Execute(null);
        }
    }

    /// <summary>
    /// Profile loading starts when the list drops down, not when the page is built.
    /// </summary>
    private async void ProfileComboBox_DropDownOpened(object sender, object e)
        => await ViewModel.EnsureProfilesLoadedAsync();

    /// <summary>
    /// Passes no user, unlike the context menu entry, which passes the selected row's user.
    /// </summary>
    private void UserDetailsButton_Click(object sender, RoutedEventArgs e)
        => ViewModel.OpenUserDetailsCommand.Execute(null);

    private void UsersTable_CellDoubleTapped(object sender, TableViewCellDoubleTappedEventArgs e)
    {
        var user = e.Item as DatabaseUserItem;
        // The template column holds the check box, so double-taps there are left alone; non-user
        // rows and a non-idle view model are ignored too.
        if (e.Cell.Column is TableViewTemplateColumn || user is null || !ViewModel.IsIdle)
        {
            return;
        }

        e.Handled = true;
        ViewModel.ViewScriptCommand.Execute(user);
    }

    private void UsersTable_RowContextFlyoutOpening(object sender, TableViewRowContextFlyoutEventArgs e)
    {
        // While busy, or for a non-MenuFlyout, the event is marked handled and no items are built.
        if (ViewModel.IsBusy || e.Flyout is not MenuFlyout flyout)
        {
            e.Handled = true;
            return;
        }

        // Items from a previous opening are cleared before rebuilding from the current selection.
        flyout.Items.Clear();

        // Captured now, so each action targets the user named in its label.
        var user = ViewModel.Users.SelectedItem;
        if (user is not null)
        {
            flyout.Add($"Ver script de criação do usuário {user.Name}", "\uE8E5",
                () => ViewModel.ViewScriptCommand.Execute(user));
            flyout.Add($"Copiar script de criação do usuário {user.Name}", "\uE8C8",
                () => ViewModel.CopyScriptCommand.Execute(user));
            flyout.Add($"Ver permissões do usuário {user.Name}", "\uE8D7",
                () => ViewModel.OpenUserDetailsCommand.Execute(user));
            flyout.AddSeparator();
        }

        if (ViewModel.Users.HasSelection)
        {
            flyout.Add("Copiar linhas selecionadas", "\uE8C8",
                () => UsersTable.CopySelected());
        }

        // Always offered, even with nothing selected.
        flyout.Add("Copiar toda a lista", null, () => UsersTable.CopyAll());
        flyout.AddSeparator();
        flyout.Add("Informações do banco de dados", "\uE946",
            () => ViewModel.ShowServerInfoCommand.Execute(null));
    }

}
