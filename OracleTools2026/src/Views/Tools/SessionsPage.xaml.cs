/*
 * Code-behind for the sessions page: it takes its view model from the app's service container,
 * attaches the sessions table to its Sessions list and rebuilds the row context menu on each
 * opening. IsDifferentPerson is a per-cell predicate that is true only for SessionItem rows
 * flagged as a different person. Kills run through the view model's KillCommand, from both a
 * keyboard accelerator and the menu.
 */
using OracleTools2026.UI;
using OracleTools2026.ViewModels;
using OracleTools2026.ViewModels.Sessions;
using WinUI.TableView;

namespace OracleTools2026.Views.Tools
{
    public sealed partial class SessionsPage : ToolPage
    {
        public System.Predicate<TableViewConditionalCellStyleContext> IsDifferentPerson { get; } = (context) =>
        {
            if (context.DataItem is SessionItem item)
            {
                return item.IsDifferentPerson;
            }
            return false;
        };

        public SessionsPage()
        {
            // The view model is assigned before InitializeComponent so the XAML's bindings find it
            // non-null.
            ViewModel = App.GetService<SessionsViewModel>();
            InitializeComponent();
            SessionsTable.Attach(ViewModel.Sessions);
            SessionsTable.RowContextFlyoutOpening += SessionsTable_RowContextFlyoutOpening;
        }

        public SessionsViewModel ViewModel { get; }

        public override ToolViewModelBase ToolViewModel => ViewModel;

        private void DeleteAccelerator_Invoked(Microsoft.UI.Xaml.Input.KeyboardAccelerator sender, Microsoft.UI.Xaml.Input.KeyboardAcceleratorInvokedEventArgs args)
        {
            // The key press is marked handled even when the command cannot run, so it goes no
            // further.
            args.Handled = true;
            if (ViewModel.KillCommand.CanExecute(null))
            {
                ViewModel.KillCommand.Execute(null);
            }
        }

        private void SessionsTable_RowContextFlyoutOpening(object sender, TableViewRowContextFlyoutEventArgs e)
        {
            // While the view model is busy, or when the flyout is not a MenuFlyout, marking the
            // event handled keeps the menu from showing.
            if (ViewModel.IsBusy || e.Flyout is not Microsoft.UI.Xaml.Controls.MenuFlyout menu)
            {
                e.Handled = true;
                return;
            }
            menu.Items.Clear();

            var targets = ViewModel.KillTargets;
            if (targets.Count > 0)
            {
                // One target gives the singular label, and three give "Matar as 3 sessões
                // selecionadas".
                var label = targets.Count == 1
                    ? "Matar a sessão selecionada"
                    : $"Matar as {targets.Count} sessões selecionadas";
                menu.Add(label, "\uE74D", () =>
                {
                    ViewModel.KillCommand.Execute(null);
                });
                menu.AddSeparator();
            }

            if (ViewModel.Sessions.HasSelection)
            {
                menu.Add("Copiar linhas selecionadas", "\uE8C8", () =>
                {
                    SessionsTable.CopySelected();
                });
            }

            menu.Add("Copiar toda a lista", null, () =>
            {
                SessionsTable.CopyAll();
            });

            menu.AddSeparator();
            menu.Add("Informações do banco de dados", "\uE946", () =>
            {
                ViewModel.ShowServerInfoCommand.Execute(null);
            });
        }
    }
}
