/*
 * The program's parameters as editable cards, reloaded from the settings each time the page is
 * shown; Gravar writes the edited ones back.
 */
using Microsoft.UI.Xaml.Controls;
using OracleTools2026.ViewModels.Preferences;

namespace OracleTools2026.Views;

public sealed partial class SettingsPage : Page
{
    public SettingsPage()
    {
        ViewModel = App.GetService<SettingsViewModel>();
        InitializeComponent();
        Loaded += (_, _) => ViewModel.ReloadCommand.Execute(null);
    }

    public SettingsViewModel ViewModel { get; }
}
