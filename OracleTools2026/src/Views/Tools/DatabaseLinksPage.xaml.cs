/*
 * Shows a database's links in a table whose cells are coloured by each link's test state. The
 * constructor takes the view model from the app's services, builds the XAML, attaches the table to
 * the links and hooks the row context menu. That menu is rebuilt on each opening and stays shut
 * while the view model is busy.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using OracleTools2026.UI;
using OracleTools2026.ViewModels;
using OracleTools2026.ViewModels.DatabaseLinks;
using WinUI.TableView;

namespace OracleTools2026.Views.Tools;

public sealed partial class DatabaseLinksPage : ToolPage
{
    public DatabaseLinksPage()
    {
        ViewModel = App.GetService<DatabaseLinksViewModel>();
        InitializeComponent();
        // LinksTable exists only after InitializeComponent builds the XAML tree, so this must
        // follow it.
        LinksTable.Attach(ViewModel.Links);
        LinksTable.RowContextFlyoutOpening += LinksTable_RowContextFlyoutOpening;
    }

    public DatabaseLinksViewModel ViewModel { get; }

    public override ToolViewModelBase ToolViewModel => ViewModel;

    private void LinksTable_RowContextFlyoutOpening(object? sender, TableViewRowContextFlyoutEventArgs e)
    {
        if (ViewModel.IsBusy || e.Flyout is not MenuFlyout menu)
        {
            // Marking the event handled keeps the menu closed.
            e.Handled = true;
            return;
        }

        // Clearing first stops entries piling up across openings and drops the selection-only
        // entries when nothing is selected.
        menu.Items.Clear();
        if (ViewModel.Links.HasSelection)
        {
            menu.Add("Testar DBLINKs selecionados", "\uE9D5", () => ViewModel.TestSelectedCommand.Execute(null));
            menu.AddSeparator();
            menu.Add("Copiar linhas selecionadas", "\uE8C8", () => LinksTable.CopySelected());
        }

        menu.Add("Copiar toda a lista", null, () => LinksTable.CopyAll());
        menu.AddSeparator();
        menu.Add("Informações do banco de dados", "\uE946", () => ViewModel.ShowServerInfoCommand.Execute(null));
    }

    // Predicados dos TableViewConditionalCellStyle do XAML: a célula recebe o estilo
    // correspondente ao estado do teste do DBLINK.
    public Predicate<TableViewConditionalCellStyleContext> IsPending { get; } = HasState(DatabaseLinkTestState.Pending);

    public Predicate<TableViewConditionalCellStyleContext> IsOk { get; } = HasState(DatabaseLinkTestState.Ok);

    public Predicate<TableViewConditionalCellStyleContext> IsError { get; } = HasState(DatabaseLinkTestState.Error);

    /// <summary>
    /// Each property holds its own closure over one state, and items that are not DatabaseLinkItem
    /// never match.
    /// </summary>
    private static Predicate<TableViewConditionalCellStyleContext> HasState(DatabaseLinkTestState state) =>
        context => context.DataItem is DatabaseLinkItem link && link.TestState == state;
}
