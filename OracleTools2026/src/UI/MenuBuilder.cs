/*
 * Extension methods that append items and separators to a MenuFlyout, so a menu is built one call
 * after another.
 */
namespace OracleTools2026.UI;

/// <summary>
/// Builds <see cref="Microsoft.UI.Xaml.Controls.MenuFlyout"/>s in one fluent expression.
/// </summary>
public static class MenuBuilder
{
    /// <summary>
    /// A null glyph leaves the item without an icon; the item is returned so the caller can still
    /// change its other properties.
    /// </summary>
    public static Microsoft.UI.Xaml.Controls.MenuFlyoutItem Add(this Microsoft.UI.Xaml.Controls.MenuFlyout menu, string text, string? glyph, Action action)
    {
        var item = new Microsoft.UI.Xaml.Controls.MenuFlyoutItem { Text = text };
        if (glyph is not null) item.Icon = new Microsoft.UI.Xaml.Controls.FontIcon { Glyph = glyph };
        item.Click += (_, _) => action();
        menu.Items.Add(item);
        return item;
    }

    public static void AddSeparator(this Microsoft.UI.Xaml.Controls.MenuFlyout menu)
    {
        // No separator is added to an empty menu or right after another separator, so repeated
        // calls never stack separators.
        if (menu.Items.Count > 0 && menu.Items[^1] is not Microsoft.UI.Xaml.Controls.MenuFlyoutSeparator)
            menu.Items.Add(new Microsoft.UI.Xaml.Controls.MenuFlyoutSeparator());
    }
}
