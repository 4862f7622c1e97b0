/*
 * Holds candidate items in an observable collection with the user's current selection, and for
 * checkable items keeps the checked count and select-all state in step with the view. Reset swaps
 * the contents, calling OnItemRemoved for each old item, OnItemAdded for each new one, then
 * OnItemsReset. CheckableItemList uses these hooks to follow each item's IsChecked changes.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace OracleTools2026.ViewModels;

/// <summary>
/// An item with a checked state.
/// </summary>
public abstract partial class CheckableItem : ObservableObject
{
    [ObservableProperty]
    private bool _isChecked;
}

/// <summary>
/// A list of checkable items that can check or uncheck them all at once.
/// </summary>
public sealed class CheckableItemList<T> : ItemList<T>
    where T : CheckableItem
{
    /// <summary>
    /// Set only while the AllChecked setter loops, so per-item changes raise no notifications of
    /// their own.
    /// </summary>
    private bool _updatingAll;

    /// <summary>The number of checked items.</summary>
    public int CheckedCount => Items.Count(i => i.IsChecked);

    /// <summary>The checked items.</summary>
    public IReadOnlyList<T> CheckedItems => Items.Where(i => i.IsChecked).ToList();

    /// <summary>Whether every item is checked; null when only some are.</summary>
    public bool? AllChecked
    {
        get
        {
            int checkedCount = CheckedCount;
            // Zero is tested first, so an empty list reads as false, not true; with 3 items and 1
            // checked the result is null.
            if (checkedCount == 0)
            {
                return false;
            }

            if (checkedCount == Items.Count)
            {
                return true;
            }

            return null;
        }
        set
        {
            // A null from the view unchecks everything.
            bool isChecked = value ?? false;
            _updatingAll = true;
            try
            {
                foreach (var item in Items)
                {
                    item.IsChecked = isChecked;
                }
            }
            finally
            {
                // Cleared in finally so a throwing handler cannot leave item notifications muted.
                _updatingAll = false;
            }

            // One notification covers the whole loop instead of one per item.
            NotifyCheckedChanged();
        }
    }

    protected override void OnItemAdded(T item)
    {
        item.PropertyChanged += Item_PropertyChanged;
    }

    protected override void OnItemRemoved(T item)
    {
        item.PropertyChanged -= Item_PropertyChanged;
    }

    protected override void OnItemsReset()
    {
        NotifyCheckedChanged();
    }

    private void Item_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Other property changes are ignored.
        if (!_updatingAll && e.PropertyName == nameof(CheckableItem.IsChecked))
        {
            NotifyCheckedChanged();
        }
    }

    private void NotifyCheckedChanged()
    {
        OnPropertyChanged(nameof(CheckedCount));
        OnPropertyChanged(nameof(AllChecked));
    }
}

/// <summary>
/// The items a view model lists, with the user's selection.
/// </summary>
public class ItemList<T> : ObservableObject
    where T : class
{
    /// <summary>The listed items.</summary>
    public ObservableCollection<T> Items { get; } = new();

    /// <summary>The items selected in the view.</summary>
    public IReadOnlyList<T> Selected
    {
        get => _selected;
        set
        {
            // SelectedItem and HasSelection are derived from this list, so all three are raised.
            _selected = value;
            OnPropertyChanged(nameof(Selected));
            OnPropertyChanged(nameof(SelectedItem));
            OnPropertyChanged(nameof(HasSelection));
        }
    }

    private IReadOnlyList<T> _selected = Array.Empty<T>();

    /// <summary>The selected item when exactly one is selected.</summary>
    public T? SelectedItem => _selected.Count == 1 ? _selected[0] : null;

    /// <summary>The number of items.</summary>
    public int Count => Items.Count;

    /// <summary>Whether any item is selected.</summary>
    public bool HasSelection => _selected.Count > 0;

    /// <summary>Replaces the items.</summary>
    public virtual void Reset(IEnumerable<T> items)
    {
        // Old items are unhooked before Clear so they stop raising notifications here.
        foreach (var item in Items)
        {
            OnItemRemoved(item);
        }

        Items.Clear();
        foreach (var item in items)
        {
            Items.Add(item);
            OnItemAdded(item);
        }

        // The selection is emptied because it may point at items no longer in the list.
        Selected = Array.Empty<T>();
        OnPropertyChanged(nameof(Count));
        // Called last, after every new item is added and hooked.
        OnItemsReset();
    }

    /// <summary>Removes every item.</summary>
    public void Clear() => Reset(Array.Empty<T>());

    protected virtual void OnItemAdded(T item)
    {
    }

    protected virtual void OnItemRemoved(T item)
    {
    }

    protected virtual void OnItemsReset()
    {
    }
}
