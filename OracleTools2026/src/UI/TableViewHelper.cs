/*
 * Copies TableView rows to the clipboard as tab-separated text and keeps an ItemList's Selected in
 * step with the table. Attach hooks SelectionChanged and the table's own copy event; that event,
 * CopySelected and CopyAll all end in CopyRows, which picks the visible bound columns, has
 * TabularText.Build format header and cells, and hands the text to the registered
 * IClipboardService.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using OracleTools2026.Formatting;
using OracleTools2026.Presentation;
using OracleTools2026.ViewModels;
using WinUI.TableView;

namespace OracleTools2026.UI;

/// <summary>
/// Wires a <see cref="TableView"/> to an <see cref="ItemList{T}"/>: the selection is kept in sync and Ctrl+C copies the
/// selected rows as tab-separated text with a header line, the same rule as <see cref="CopyRows"/>.
/// </summary>
public static class TableViewHelper
{
    public static void Attach<T>(this TableView table, ItemList<T> list) where T : class
    {
        // A click selects the whole row; the default CellOrRow selects a cell and leaves SelectedItems empty.
        table.SelectionUnit = TableViewSelectionUnit.Row;
        // Selected is replaced with a new list on every change; selected items not of type T are
        // dropped.
        table.SelectionChanged += (_, _) => list.Selected = table.SelectedItems.OfType<T>().ToList();
        table.CopyToClipboard += (_, e) =>
        {
            // Marking the event handled replaces the table's built-in copy with CopyRows.
            e.Handled = true;
            CopyRows(table, table.SelectedItems.Cast<object>());
        };
    }

    /// <summary>Copies the selected rows as tab-separated text with one header line.</summary>
    public static void CopySelected(this TableView table) => CopyRows(table, table.SelectedItems.Cast<object>());

    public static void CopyAll(this TableView table) => CopyRows(table, table.Items.Cast<object>());

    public static void CopyRows(TableView table, IEnumerable<object> items)
    {
        var rows = items.ToList();
        // With no rows the clipboard is left as it was, not even given a header line.
        if (rows.Count == 0) return;  // nothing to copy

        // Check-box and hidden columns are left out; columns without an Order go last, and the
        // stable OrderBy keeps equal orders in column sequence.
        var columns = table.Columns.OfType<TableViewBoundColumn>()
            .Where(c => c is not TableViewCheckBoxColumn && c.Visibility == Visibility.Visible)
            .OrderBy(c => c.Order ?? int.MaxValue)
            .ToList();
        // A null header or cell value becomes an empty string, so every row has one field per
        // column.
        var text = TabularText.Build(
            columns.Select(c => c.Header?.ToString() ?? string.Empty),
            rows.Select(item => columns.Select(c => c.GetCellContent(item)?.ToString() ?? string.Empty)));
        App.GetService<IClipboardService>().SetText(text);
    }
}
