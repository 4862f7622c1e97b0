/*
 * Shows database properties grouped by their Group value and copies them to the clipboard as text.
 * The constructor builds the groups the grouped list view shows. The Copy handler regroups either
 * the selected rows or every property into plain text.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using OracleTools2026.Models;
using OracleTools2026.Presentation;

namespace OracleTools2026.Views.Dialogs;

public sealed partial class DatabaseInfoDialog : ContentDialog
{
    private readonly IReadOnlyList<DatabaseProperty> _properties;

    public DatabaseInfoDialog(IReadOnlyList<DatabaseProperty> properties)
    {
        _properties = properties;
        InitializeComponent();

        // GroupBy keeps groups in the order each Group first appears, and each group becomes a
        // list with a Name for its header.
        GroupedProperties.Source = properties
            .GroupBy(p => p.Group)
            .Select(g => new DatabasePropertyGroup(g.Key, g))
            .ToList();
    }

    private void ContentDialog_PrimaryButtonClick(
        ContentDialog sender,
        ContentDialogButtonClickEventArgs args)
    {
        // Cancelling keeps the dialog open after Copy, so only Close dismisses it.
        args.Cancel = true;

        var selected = PropertiesList.SelectedItems.OfType<DatabaseProperty>().ToList();
        IReadOnlyList<DatabaseProperty> toCopy = selected.Count > 0 ? selected : _properties;

        var sb = new StringBuilder();
        foreach (var group in toCopy.GroupBy(p => p.Group))
        {
            // A blank line separates groups, but none goes before the first, e.g. "A\nx:
            // 1\n\nB\ny: 2\n".
            if (sb.Length > 0)
            {
                sb.AppendLine();
            }

            sb.AppendLine(group.Key);
            foreach (var p in group)
            {
                sb.AppendLine($"{p.Name}: {p.Value}");
            }
        }

        // The text is empty only when there are no properties, so the clipboard is left alone.
        if (sb.Length > 0)
        {
            App.GetService<IClipboardService>().SetText(sb.ToString());
        }
    }
}

public sealed class DatabasePropertyGroup : List<DatabaseProperty>
{
    public DatabasePropertyGroup(string name, IEnumerable<DatabaseProperty> properties)
        : base(properties)
    {
        Name = name;
    }

    public string Name { get; }
}
