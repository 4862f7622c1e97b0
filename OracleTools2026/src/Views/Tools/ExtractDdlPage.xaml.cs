/*
 * Connects the markup to the view model resolved from the app's services and turns user gestures
 * into that view model's commands. The Enter key in the name filter or owner box runs the search.
 * The owner box acts like a dropdown filtered by prefix. Double-taps and the row context menu act
 * on the objects table. The object actions run only while the view model reports idle, and
 * settings reload on every navigation to the page.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using OracleTools2026.UI;
using OracleTools2026.ViewModels;
using OracleTools2026.ViewModels.ExtractDdl;
using System.Linq;
using WinUI.TableView;

namespace OracleTools2026.Views.Tools;

/// <summary>
/// Tool page for extraction of DDL
/// </summary>
public sealed partial class ExtractDdlPage : ToolPage
{
    /// <summary>
    /// The markup's conditional cell style uses this to paint invalid rows; rows that are not a
    /// DatabaseObjectItem never match.
    /// </summary>
    public System.Predicate<TableViewConditionalCellStyleContext> IsInvalid { get; } =
        context => context.DataItem is DatabaseObjectItem item && item.IsInvalid;
    public ExtractDdlPage()
    {
        // The property is get-only, so it can only be assigned here, before the markup's x:Bind
        // expressions that reference it are set up.
        ViewModel = App.GetService<ExtractDdlViewModel>();
        InitializeComponent();

        // ObjectsTable exists only after InitializeComponent, so the table helper and the event
        // hooks must follow it.
        ObjectsTable.Attach(ViewModel.Objects);

        ObjectsTable.RowContextFlyoutOpening += ObjectsTable_RowContextFlyoutOpening;
        ObjectsTable.CellDoubleTapped += ObjectsTable_CellDoubleTapped;
    }

    /// <summary>Main view model, shares the base <see cref="ToolViewModelBase"/>'s behaviors.</summary>
    public ExtractDdlViewModel ViewModel { get; }

    /// <inheritdoc />
    public override ToolViewModelBase ToolViewModel => ViewModel;

    /// <inheritdoc />
    protected override void OnNavigatedTo(Microsoft.UI.Xaml.Navigation.NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // Settings are reloaded on every visit, after the base navigation handling.
        ViewModel.ReloadSettings();
    }

    private void FilterBox_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == Windows.System.VirtualKey.Enter)
        {
            // Marking Enter handled keeps the key from going further once it has triggered the
            // search.
            e.Handled = true;
            ViewModel.SearchCommand.Execute(null);
        }
    }

    private void OwnerBox_QuerySubmitted(AutoSuggestBox sender, AutoSuggestBoxQuerySubmittedEventArgs args)
    {
        // User pressed Enter with text rather than with a chosen suggestion.
        if (args.ChosenSuggestion is null)
        {
            // Closing the list keeps the suggestions from staying open over the results while the
            // search runs.
            sender.IsSuggestionListOpen = false;
            ViewModel.SearchCommand.Execute(null);
        }
    }

    // Owner suggestions filtered by what the user typed so far.
    private void OwnerBox_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
    {
        // Only typing refreshes suggestions, so text set by binding or by choosing a suggestion
        // does not reopen the list.
        if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
            ShowOwnerSuggestions(sender.Text);
    }

    // Show all suggestions as soon as the box has focus, like a dropdown.
    private void OwnerBox_GotFocus(object sender, RoutedEventArgs e)
        => ShowOwnerSuggestions("");

    private void OwnerBox_SuggestionChosen(AutoSuggestBox sender, AutoSuggestBoxSuggestionChosenEventArgs args)
    {
        // A selection that is not a string leaves the current owner unchanged.
        ViewModel.Owner = args.SelectedItem as string ?? ViewModel.Owner;
    }

    private void ShowOwnerSuggestions(string text)
    {
        var filter = text.Trim();
        // Blank or whitespace text lists every owner; otherwise the match is a case-insensitive
        // prefix, so "sy" keeps "SYS" and "SYSTEM".
        OwnerBox.ItemsSource = ViewModel.Owners
            .Where(o => filter.Length == 0 || o.StartsWith(filter, System.StringComparison.OrdinalIgnoreCase))
            .ToList();
        // The list opens only when more than one owner is known, whatever the filter matched, so
        // with zero or one owner it stays closed.
        OwnerBox.IsSuggestionListOpen = ViewModel.Owners.Count > 1;
    }

    // Double click a row to open its DDL, the most common use.
    private void ObjectsTable_CellDoubleTapped(object sender, TableViewCellDoubleTappedEventArgs e)
    {
        // Double-taps on the checkbox column are left to the checkbox itself.
        if (e.Cell.Column is TableViewTemplateColumn) return;
        if (e.Item is DatabaseObjectItem item && ViewModel.IsIdle)
        {
            e.Handled = true;
            ViewModel.OpenDdlCommand.Execute(item);
        }
    }

    /// <summary>
    /// Row context menu, with the row's action first and the generic copy entries.
    /// </summary>
    private void ObjectsTable_RowContextFlyoutOpening(object sender, TableViewRowContextFlyoutEventArgs e)
    {
        if (e.Flyout is not MenuFlyout flyout) return;
        // The menu is rebuilt on each opening so its entries follow the current selection and idle
        // state.
        flyout.Items.Clear();

        // The entries target the view model's selected item, not necessarily the row under the
        // pointer.
        var item = ViewModel.Objects.SelectedItem;
        if (item is not null && ViewModel.IsIdle)
        {
            flyout.Add($"Abrir DDL de {item.QualifiedName} no editor", "\uE8E5",
                () => ViewModel.OpenDdlCommand.Execute(item));
            flyout.Add($"Copiar DDL de {item.QualifiedName}", "\uE8C8",
                () => ViewModel.CopyDdlCommand.Execute(item));
            if (item.HasError)
                flyout.Add("Mostrar mensagem de erro", "\uE783",
                    () => ViewModel.ShowErrorMessageCommand.Execute(item));
            flyout.AddSeparator();
        }
        if (ViewModel.Objects.HasSelection)
            flyout.Add("Copiar linhas selecionadas", "\uE8C8", () => ObjectsTable.CopySelected());
        // The copy entries and server info are added even while busy, because they do not depend
        // on the idle check.
        flyout.Add("Copiar toda a lista", null, () => ObjectsTable.CopyAll());
        flyout.AddSeparator();
        flyout.Add("Informações do banco de dados", "\uE946", () => ViewModel.ShowServerInfoCommand.Execute(null));
    }
}
