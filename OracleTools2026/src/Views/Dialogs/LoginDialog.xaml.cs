/*
 * Code-behind for a login dialog whose fields bind to a LoginViewModel, with handlers that turn
 * control events into view-model calls. The selector bar's item index maps directly onto
 * ConnectionMode, so SyncModeBar must run after anything that changes the mode in the view model.
 * The primary button awaits ConnectAsync under a deferral and cancels closing when it returns
 * false. The saved-connections menu is rebuilt on every opening, and each deletion goes through a
 * confirmation flyout that holds its target in _pendingRemoval.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Windows.Storage.Pickers;
using OracleTools2026.Models;
using OracleTools2026.ViewModels.Dialogs;
using System;
using System.Linq;
using System.Threading.Tasks;

using WinRT.Interop;

namespace OracleTools2026.Views.Dialogs;

public sealed partial class LoginDialog : ContentDialog
{
  private readonly Microsoft.UI.Xaml.Window _window;
  private SavedConnection? _pendingRemoval;
  /// <summary>
  /// Limits the automatic tnsnames.ora prompt on focus to once per dialog instance, even if the
  /// user cancels the picker.
  /// </summary>
  private bool _askedForTnsNames;

  public LoginDialog(Microsoft.UI.Xaml.Window window)
  {
    _window = window;
    ViewModel = App.GetService<LoginViewModel>();
    InitializeComponent();
    // Relies on the XAML item order matching the ConnectionMode values, so a mode cast to 1
    // selects the "Direta" item.
    SyncModeBar();
  }

  public LoginViewModel ViewModel { get; }

  private void SyncModeBar()
  {
    ModeBar.SelectedItem = ModeBar.Items[(int)ViewModel.Mode];
  }

  private void ModeBar_SelectionChanged(SelectorBar sender, SelectorBarSelectionChangedEventArgs args)
  {
    // IndexOf returns -1 when nothing is selected, and the check below skips that case instead of
    // casting it to a mode.
    var index = sender.Items.IndexOf(sender.SelectedItem);
    if (index >= 0)
    {
      ViewModel.Mode = (ConnectionMode)index;
    }
  }

  private async void ContentDialog_PrimaryButtonClick(
    ContentDialog sender,
    ContentDialogButtonClickEventArgs args)
  {
    // The deferral holds the dialog open until ConnectAsync finishes, and the finally block
    // completes it even if ConnectAsync throws.
    var deferral = args.GetDeferral();
    try
    {
      args.Cancel = !await ViewModel.ConnectAsync();
    }
    finally
    {
      deferral.Complete();
    }
  }

  private void DataSourceBox_TextChanged(
    AutoSuggestBox sender,
    AutoSuggestBoxTextChangedEventArgs args)
  {
    // Only typing refilters, so programmatic text changes such as binding updates do not reopen
    // the list.
    if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
    {
      ShowSuggestions(sender.Text);
    }
  }

  private void DataSourceBox_SuggestionChosen(
    AutoSuggestBox sender,
    AutoSuggestBoxSuggestionChosenEventArgs args)
  {
    // Keeps the current value when the chosen item is not a string.
    ViewModel.DataSource = args.SelectedItem as string ?? ViewModel.DataSource;
  }

  private async void DataSourceBox_GotFocus(object sender, RoutedEventArgs e)
  {
    if (ViewModel.DataSources.Count == 0 && !ViewModel.HasTnsNames && !_askedForTnsNames)
    {
      _askedForTnsNames = true;
      await SelectTnsNamesAsync();
    }

    // An empty filter matches every alias, so focusing shows the full list.
    ShowSuggestions("");
  }

  private void ShowSuggestions(string text)
  {
    var filter = text.Trim();
    DataSourceBox.ItemsSource = ViewModel.DataSources
      .Where(d => filter.Length == 0 || d.Contains(filter, StringComparison.OrdinalIgnoreCase))
      .ToList();
    // Opening depends on the total alias count, not the filtered count, so typing "xyz" against
    // PROD and DEV leaves an open, empty list.
    DataSourceBox.IsSuggestionListOpen = ViewModel.DataSources.Count > 0;
  }

  private async void TnsNamesButton_Click(object sender, RoutedEventArgs e)
  {
    await SelectTnsNamesAsync();
  }

  private async Task SelectTnsNamesAsync()
  {
    // The "*" entry lets files without the .ora extension be chosen.
    var picker = new FileOpenPicker(_window.AppWindow.Id)
    {
      Title = "Informe o caminho do arquivo tnsnames.ora",
      FileTypeFilter = { ".ora", "*" }
    };
    var result = await picker.PickSingleFileAsync();
    // A cancelled pick returns null and leaves the current path unchanged.
    if (result != null)
    {
      ViewModel.SetTnsNamesPath(result.Path);
    }
  }

  private void SavedConnectionsMenu_Opening(object sender, object e)
  {
    // Rebuilding on each opening picks up connections added or removed since the last one.
    SavedConnectionsMenu.Items.Clear();
    if (ViewModel.SavedConnections.Count == 0)
    {
      SavedConnectionsMenu.Items.Add(new MenuFlyoutItem
      {
        Text = "Nenhuma conexão salva",
        IsEnabled = false
      });
      return;
    }

    foreach (var connection in ViewModel.SavedConnections)
    {
      var item = new MenuFlyoutItem { Text = connection.Alias };
      // Each handler captures its own connection, because foreach creates a fresh variable per
      // iteration.
      item.Click += (_, _) => ApplySavedConnection(connection);
      SavedConnectionsMenu.Items.Add(item);
    }

    var removeSubmenu = new MenuFlyoutSubItem
    {
      Text = "Excluir",
      Icon = new FontIcon { Glyph = "\uE74D" }
    };
    foreach (var connection in ViewModel.SavedConnections)
    {
      var item = new MenuFlyoutItem { Text = connection.Alias };
      item.Click += (_, _) => AskRemoveSavedConnection(connection);
      removeSubmenu.Items.Add(item);
    }

    SavedConnectionsMenu.Items.Add(new MenuFlyoutSeparator());
    SavedConnectionsMenu.Items.Add(removeSubmenu);
  }

  private void ApplySavedConnection(SavedConnection connection)
  {
    ViewModel.ApplySavedConnection(connection);
    // The bar does not follow mode changes made by the view model on its own.
    SyncModeBar();
    if (!connection.HasPassword)
    {
      // Senha ausente: foca o campo.
      PasswordInput.Focus(FocusState.Programmatic);
    }
  }

  private void AskRemoveSavedConnection(SavedConnection connection)
  {
    // The confirm handler runs later and reads the target connection from here.
    _pendingRemoval = connection;
    ConfirmRemoveText.Text =
      $"Tem certeza que deseja apagar a conexão \"{connection.Alias}\"?";
    ConfirmRemoveFlyout.ShowAt(SavedConnectionsButton);
  }

  private void ConfirmRemoveButton_Click(object sender, RoutedEventArgs e)
  {
    if (_pendingRemoval is SavedConnection connection)
    {
      ViewModel.RemoveSavedConnection(connection);
    }
    // Cleared on both confirm and cancel, so a later confirm cannot act on an old selection.
    _pendingRemoval = null;
    ConfirmRemoveFlyout.Hide();
  }

  private void CancelRemoveButton_Click(object sender, RoutedEventArgs e)
  {
    _pendingRemoval = null;
    ConfirmRemoveFlyout.Hide();
  }

  private void ContentDialog_Opened(
    ContentDialog sender,
    ContentDialogOpenedEventArgs args)
  {
    if (ViewModel.User.Length > 0)
    {
      PasswordInput.Focus(FocusState.Programmatic);
    }
    else
    {
      UserBox.Focus(FocusState.Programmatic);
    }
  }
}
