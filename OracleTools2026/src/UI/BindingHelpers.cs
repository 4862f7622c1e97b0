/*
 * Static conversion functions for bindings: they negate a flag, turn a bool or a non-empty string
 * into Visible or Collapsed, and map a NoticeKind to an InfoBar severity.
 */
using OracleTools2026.Presentation;

namespace OracleTools2026.UI;

public static class BindingHelpers
{
    public static bool Not(bool value) => !value;

    public static Microsoft.UI.Xaml.Visibility VisibleWhen(bool value) =>
        value ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;

    public static Microsoft.UI.Xaml.Visibility CollapsedWhen(bool value) =>
        value ? Microsoft.UI.Xaml.Visibility.Collapsed : Microsoft.UI.Xaml.Visibility.Visible;

    /// <summary>
    /// Both null and an empty string collapse the element; whitespace-only text still counts as
    /// content and stays visible.
    /// </summary>
    public static Microsoft.UI.Xaml.Visibility VisibleWhenNotEmpty(string value) =>
        string.IsNullOrEmpty(value) ? Microsoft.UI.Xaml.Visibility.Collapsed : Microsoft.UI.Xaml.Visibility.Visible;

    /// <summary>
    /// Any NoticeKind value not listed here falls through to Informational.
    /// </summary>
    public static Microsoft.UI.Xaml.Controls.InfoBarSeverity Severity(NoticeKind kind) => kind switch
    {
        NoticeKind.Warning => Microsoft.UI.Xaml.Controls.InfoBarSeverity.Warning,
        NoticeKind.Success => Microsoft.UI.Xaml.Controls.InfoBarSeverity.Success,
        NoticeKind.Error => Microsoft.UI.Xaml.Controls.InfoBarSeverity.Error,
        _ => Microsoft.UI.Xaml.Controls.InfoBarSeverity.Informational,
    };
}
