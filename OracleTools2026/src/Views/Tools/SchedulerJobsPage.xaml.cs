/*
 * Code-behind for a page that lists scheduler jobs in a TableView fed by the view model's job
 * list. The constructor wires the table to that list and hooks two events. Both events, the
 * double-tap and the context menu, forward to view-model commands. Three predicates drive the
 * conditional cell styles by comparing each row's health value.
 */
using Microsoft.UI.Xaml.Controls;
using OracleTools2026.Models;
using OracleTools2026.UI;
using OracleTools2026.ViewModels;
using OracleTools2026.ViewModels.SchedulerJobs;
using WinUI.TableView;

namespace OracleTools2026.Views.Tools;

/// <summary>
/// Página do DBMS_SCHEDULER mostrando a lista via TableView.
/// </summary>
public sealed partial class SchedulerJobsPage : ToolPage
{
    public SchedulerJobsPage()
    {
        // ViewModel is get-only and the markup binds to it, so it is resolved here, before
        // InitializeComponent.
        ViewModel = App.GetService<SchedulerJobsViewModel>();
        InitializeComponent();
        // JobsTable exists only after InitializeComponent, so attaching must come after it.
        JobsTable.Attach(ViewModel.Jobs);
        JobsTable.RowContextFlyoutOpening += JobsTable_RowContextFlyoutOpening;
        JobsTable.CellDoubleTapped += JobsTable_CellDoubleTapped;
    }

    public SchedulerJobsViewModel ViewModel { get; }

    public override ToolViewModelBase ToolViewModel => ViewModel;

    /// <summary>
    /// Destaque dos jobs desabilitados.
    /// </summary>
    public System.Predicate<TableViewConditionalCellStyleContext> IsDisabled { get; }
        = HasHealth(SchedulerJobHealth.Disabled);

    /// <summary>
    /// Cor dos jobs atrasados.
    /// </summary>
    public System.Predicate<TableViewConditionalCellStyleContext> IsOverdue { get; }
        = HasHealth(SchedulerJobHealth.Overdue);

    /// <summary>
    /// Cor dos jobs executando há muito tempo.
    /// </summary>
    public System.Predicate<TableViewConditionalCellStyleContext> IsLongRunning { get; }
        = HasHealth(SchedulerJobHealth.LongRunning);

    /// <summary>
    /// Builds one predicate per health value; a row that is not a SchedulerJobItem never matches. A
    /// job whose Health is Overdue matches only IsOverdue.
    /// </summary>
    private static System.Predicate<TableViewConditionalCellStyleContext> HasHealth(SchedulerJobHealth health)
        => context => context.DataItem is SchedulerJobItem item && item.Health == health;

    /// <summary>
    /// Duplo clique abre o editor com a ação do job.
    /// </summary>
    private void JobsTable_CellDoubleTapped(object sender, TableViewCellDoubleTappedEventArgs e)
    {
        // Only a job row opens its action, and only while the view model reports IsIdle; otherwise
        // the event is left unhandled.
        if (e.Item is SchedulerJobItem job && ViewModel.IsIdle)
        {
            e.Handled = true;
            ViewModel.OpenActionCommand.Execute(job);
        }
    }

    /// <summary>
    /// Ação do job, copiar e informações do banco.
    /// </summary>
    private void JobsTable_RowContextFlyoutOpening(object sender, TableViewRowContextFlyoutEventArgs e)
    {
        // While busy, or when the flyout is not a MenuFlyout, no items are built and the event is
        // marked handled.
        if (ViewModel.IsBusy || e.Flyout is not MenuFlyout flyout)
        {
            e.Handled = true;
            return;
        }

        // Items are rebuilt on every opening so they follow the current selection instead of
        // piling up.
        flyout.Items.Clear();

        // The per-job entries use the single selected item, while row copying below depends on
        // HasSelection.
        var job = ViewModel.Jobs.SelectedItem;
        if (job is not null)
        {
            flyout.Add($"Abrir ação de {job.Job.QualifiedName} no editor", "\uE8E5", () => ViewModel.OpenActionCommand.Execute(job));
            flyout.Add($"Copiar ação de {job.Job.QualifiedName}", "\uE8C8", () => ViewModel.CopyActionCommand.Execute(job));
            flyout.AddSeparator();
        }

        if (ViewModel.Jobs.HasSelection)
        {
            flyout.Add("Copiar linhas selecionadas", "\uE8C8", () => JobsTable.CopySelected());
        }

        // Copying the whole list is always offered, with no icon.
        flyout.Add("Copiar toda a lista", null, () => JobsTable.CopyAll());
        flyout.AddSeparator();
        flyout.Add("Informações do banco de dados", "\uE946", () => ViewModel.ShowServerInfoCommand.Execute(null));
    }
}
