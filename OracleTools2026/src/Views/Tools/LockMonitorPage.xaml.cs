/*
 * Code-behind for the lock monitor page. It takes its view model from the app's service container
 * and links the table to the view model's rows. It rebuilds the table's columns whenever the view
 * model announces a new column list. The row context menu is rebuilt on each opening.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using OracleTools2026.UI;
using OracleTools2026.ViewModels;
using OracleTools2026.ViewModels.LockMonitor;
using WinUI.TableView;

namespace OracleTools2026.Views.Tools;

public sealed partial class LockMonitorPage : ToolPage
{
    public LockMonitorPage()
    {
        // The view model is assigned before InitializeComponent so the XAML's x:Bind paths find it
        // non-null.
        ViewModel = App.GetService<LockMonitorViewModel>();
        InitializeComponent();

        LocksTable.Attach(ViewModel.Rows);
        LocksTable.RowContextFlyoutOpening += LocksTable_RowContextFlyoutOpening;
        ViewModel.PropertyChanged += ViewModel_PropertyChanged;
    }

    public LockMonitorViewModel ViewModel { get; }
    public override ToolViewModelBase ToolViewModel => ViewModel;

    private void ViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only column changes are handled here, since the other properties reach the page through
        // XAML bindings.
        if (e.PropertyName != nameof(LockMonitorViewModel.Columns))
        {
            return;
        }

        // Columns bind by position, so row values must follow the header order; for example, the
        // third header shows Values[2].
        LocksTable.Columns.Clear();
        for (var i = 0; i < ViewModel.Columns.Count; i++)
        {
            LocksTable.Columns.Add(new TableViewTextColumn
            {
                Header = ViewModel.Columns[i],
                Binding = new Binding { Path = new PropertyPath($"Values[{i}]") },
            });
        }
    }

    /// <summary>
    /// The argument picks the script by index: 0 for the first, 1 for the second.
    /// </summary>
    private void CopyScript1_Click(object sender, RoutedEventArgs e) => ViewModel.CopyScriptCommand.Execute(0);
    private void CopyScript2_Click(object sender, RoutedEventArgs e) => ViewModel.CopyScriptCommand.Execute(1);

    private void LocksTable_RowContextFlyoutOpening(object? sender, TableViewRowContextFlyoutEventArgs e)
    {
        if (e.Flyout is not MenuFlyout menu)
        {
            return;
        }

        // The same flyout instance is reused, so without clearing, items would pile up on every
        // opening.
        menu.Items.Clear();
        if (ViewModel.Rows.HasSelection)
        {
            menu.Add("Copiar linhas selecionadas", "\uE8C8", () => LocksTable.CopySelected());
        }
        menu.Add("Copiar toda a lista", null, () => LocksTable.CopyAll());
        menu.AddSeparator();
        menu.Add("Informações do banco de dados", "\uE946", () => ViewModel.ShowServerInfoCommand.Execute(null));
    }
}
