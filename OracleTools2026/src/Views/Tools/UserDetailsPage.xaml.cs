/*
 * Code-behind for the user details page. It wires the XAML to the view model, which it takes from
 * the app's service container. It switches between the permissions panel and the locate panel, and
 * it sends Enter keys, tree expansion, tree selection and Ctrl+C to view-model commands. Tree
 * nodes load their children only when they are expanded. The right-click menu is rebuilt each time
 * it opens, based on the clicked row's node and on whether the view model is busy.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using OracleTools2026.UI;
using OracleTools2026.ViewModels;
using OracleTools2026.ViewModels.UserDetails;
using Windows.System;

namespace OracleTools2026.Views.Tools;

/// <summary>Tool page that searches a user, locates users by pattern in the directory and the database, and shows the user's privileges and structure as an expandable tree.</summary>
public sealed partial class UserDetailsPage : ToolPage
{
    public UserDetailsPage()
    {
        // ViewModel is set before InitializeComponent so the page's x:Bind expressions find it
        // when they are first evaluated.
        ViewModel = App.GetService<UserDetailsViewModel>();
        InitializeComponent();
        // After each search the whole user name is selected, so typing the next name replaces it.
        ViewModel.UserSearched += (_, _) => UserBox.SelectAll();
    }

    public UserDetailsViewModel ViewModel { get; }

    public override ToolViewModelBase? ToolViewModel => ViewModel;

    /// <summary>
    /// Called from the tree item template: muted nodes are drawn at 60% opacity, others fully
    /// opaque.
    /// </summary>
    public static double NodeOpacity(bool isMuted) => isMuted ? 0.6 : 1.0;

    private void SectionSelector_SelectionChanged(SelectorBar sender, SelectorBarSelectionChangedEventArgs args)
    {
        // Any item other than the permissions one shows the locate panel, so exactly one panel is
        // visible at a time.
        var showPermissions = sender.SelectedItem == PermissionsSection;
        PermissionsPanel.Visibility = showPermissions ? Visibility.Visible : Visibility.Collapsed;
        LocatePanel.Visibility = showPermissions ? Visibility.Collapsed : Visibility.Visible;
    }

    private void UserBox_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == VirtualKey.Enter)
        {
            e.Handled = true;
            ViewModel.SearchUserCommand.Execute(null);
        }
    }

    private void LocateBox_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == VirtualKey.Enter)
        {
            e.Handled = true;
            ViewModel.LocateUserCommand.Execute(null);
        }
    }

    private async void UserTree_Expanding(TreeView sender, TreeViewExpandingEventArgs args)
    {
        // Only lazy nodes trigger a load; nodes already loaded expand with the children they have.
        if (args.Item is UserTreeNode node && node.IsLazy)
            await ViewModel.ExpandNodeAsync(node);
    }

    private void UserTree_SelectionChanged(TreeView sender, TreeViewSelectionChangedEventArgs args)
        => ViewModel.SelectedNode = sender.SelectedItem as UserTreeNode;

    private void CopyAccelerator_Invoked(KeyboardAccelerator sender, KeyboardAcceleratorInvokedEventArgs args)
    {
        args.Handled = true;
        // No parameter is passed here, unlike the menu's copy item, which passes the clicked node.
        ViewModel.CopyNodeTextCommand.Execute(null);
    }

    // Builds the context menu on demand for the node whose row was right-clicked.
    private void NodeMenu_Opening(object sender, object e)
    {
        if (sender is not MenuFlyout flyout)
            return;

        // One shared flyout resource serves every tree row, so the items left from the previous
        // opening are removed first.
        flyout.Items.Clear();
        // Target is the row the menu opened on; with no node there, only the whole-tree items are
        // added.
        var node = (flyout.Target as FrameworkElement)?.DataContext as UserTreeNode;

        // No node action may start while an operation is running.
        if (ViewModel.IsBusy)
        {
            // A disabled item with an empty action explains why no actions are offered.
            flyout.Add("Aguarde o fim da operação em andamento", null, () => { }).IsEnabled = false;
            return;
        }

        if (node is not null)
        {
            // Right-clicking does not select a row by itself, so the tree and the view model are
            // pointed at the clicked node first.
            UserTree.SelectedItem = node;
            ViewModel.SelectedNode = node;

            if (UserDetailsViewModel.CanOpenDdl(node))
            {
                // The action captures node, so it acts on the clicked node even if the selection
                // changes before it is chosen.
                flyout.Add($"Abrir DDL de {node.Grant!.QualifiedName} no editor",
                    "\uE943",
                    () => ViewModel.OpenObjectDdlCommand.Execute(node));
                flyout.AddSeparator();
            }

            flyout.Add("Copiar texto", "\uE8C8",
                () => ViewModel.CopyNodeTextCommand.Execute(node));
        }

        // Whole-tree actions, offered once there is a tree to act on.
        if (ViewModel.RootNode is not null)
        {
            flyout.AddSeparator();
            flyout.Add("Expandir tudo", "\uE8A9",
                () => ViewModel.ExpandAllCommand.Execute(null));
            flyout.Add("Gerar relatório", "\uE9F9",
                () => ViewModel.GenerateReportCommand.Execute(null));
            flyout.Add("Extrair script do usuário", "\uE8E5",
                () => ViewModel.ExtractUserScriptCommand.Execute(null));
        }
    }
}
