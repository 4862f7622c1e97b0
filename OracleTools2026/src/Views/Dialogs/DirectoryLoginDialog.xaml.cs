/*
 * Code-behind for the sign-in dialog. It fetches the view model and seeds it with the current
 * connection before the XAML loads, then moves focus to the first empty field when the dialog
 * opens. The Connect button waits for the connection attempt and keeps the dialog open if it
 * fails. The saved-connections menu is rebuilt each time it opens. Deleting an entry keeps it in a
 * field until the confirmation flyout is confirmed or cancelled.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using OracleTools2026.Models;
using OracleTools2026.ViewModels.Dialogs;

namespace OracleTools2026.Views.Dialogs;

public sealed partial class DirectoryLoginDialog : ContentDialog
{
	/// <summary>
	/// Set only by AskRemoveSavedConnection and cleared by both flyout buttons, so one confirmation
	/// removes at most one entry.
	/// </summary>
	private SavedDirectoryConnection? _pendingRemoval;

	public DirectoryLoginDialog(DirectoryConnection? current)
	{
		ViewModel = App.GetService<DirectoryLoginViewModel>();
		ViewModel.Initialize(current);
		InitializeComponent();
	}

	public DirectoryLoginViewModel ViewModel { get; }

	private void ContentDialog_Opened(ContentDialog sender, ContentDialogOpenedEventArgs args)
	{
		// For example, a filled domain with an empty user focuses UserBox, and when both are
		// filled the password box gets focus.
		UIElement target = ViewModel.Domain.Length == 0 ? DomainBox
			: ViewModel.User.Length == 0 ? UserBox
			: (UIElement)PasswordInput;
		target.Focus(FocusState.Programmatic);
	}

	private async void ContentDialog_PrimaryButtonClick(
		ContentDialog sender,
		ContentDialogButtonClickEventArgs args)
	{
		// The deferral keeps the dialog from closing until ConnectAsync completes, and a false
		// result sets Cancel so the dialog stays open.
		ContentDialogButtonClickDeferral deferral = args.GetDeferral();

		try
		{
			args.Cancel = !await ViewModel.ConnectAsync();
		}
		finally
		{
			deferral.Complete();
		}
	}

	private void SavedConnectionsMenu_Opening(object? sender, object e)
	{
		// Rebuilt on every opening so added or removed connections show up.
		SavedConnectionsMenu.Items.Clear();

		if (ViewModel.SavedConnections.Count == 0)
		{
			SavedConnectionsMenu.Items.Add(new MenuFlyoutItem
			{
				Text = "Nenhuma conexão salva",
				IsEnabled = false,
			});
			return;
		}

		foreach (SavedDirectoryConnection connection in ViewModel.SavedConnections)
		{
			MenuFlyoutItem item = new MenuFlyoutItem { Text = connection.Alias };
			// Each foreach iteration has its own variable, so each item applies its own
			// connection.
			item.Click += (_, _) => ApplySavedConnection(connection);
			SavedConnectionsMenu.Items.Add(item);
		}

		MenuFlyoutSubItem deleteMenu = new MenuFlyoutSubItem
		{
			Text = "Excluir",
			Icon = new FontIcon { Glyph = "\uE74D" },
		};
		foreach (SavedDirectoryConnection connection in ViewModel.SavedConnections)
		{
			MenuFlyoutItem item = new MenuFlyoutItem { Text = connection.Alias };
			item.Click += (_, _) => AskRemoveSavedConnection(connection);
			deleteMenu.Items.Add(item);
		}

		SavedConnectionsMenu.Items.Add(new MenuFlyoutSeparator());
		SavedConnectionsMenu.Items.Add(deleteMenu);
	}

	private void ApplySavedConnection(SavedDirectoryConnection connection)
	{
		ViewModel.ApplySavedConnection(connection);
		// Focus moves to the password box only when the saved entry still needs a password typed
		// in.
		if (!connection.HasPassword && !connection.Connection.UsesWindowsCredentials)
			PasswordInput.Focus(FocusState.Programmatic);
	}

	private void AskRemoveSavedConnection(SavedDirectoryConnection connection)
	{
		_pendingRemoval = connection;
		ConfirmRemoveText.Text = $"Tem certeza que deseja apagar a conexão \"{connection.Alias}\"?";
		ConfirmRemoveFlyout.ShowAt(SavedConnectionsButton);
	}

	private void ConfirmRemoveButton_Click(object sender, RoutedEventArgs e)
	{
		if (_pendingRemoval is not null)
			ViewModel.RemoveSavedConnection(_pendingRemoval);

		_pendingRemoval = null;
		ConfirmRemoveFlyout.Hide();
	}

	private void CancelRemoveButton_Click(object sender, RoutedEventArgs e)
	{
		_pendingRemoval = null;
		ConfirmRemoveFlyout.Hide();
	}
}
