/*
 * The status line at the bottom of every tool page: the tool's status text, its progress, a cancel
 * button while it is busy, and an optional extra text such as a count. Its bindings follow the
 * ViewModel property, which pages set with x:Bind.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using OracleTools2026.ViewModels;

namespace OracleTools2026.Controls;

public sealed partial class ToolStatusBar : UserControl
{
    public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
        nameof(ViewModel), typeof(ToolViewModelBase), typeof(ToolStatusBar), new PropertyMetadata(null));

    public static readonly DependencyProperty ExtraTextProperty = DependencyProperty.Register(
        nameof(ExtraText), typeof(string), typeof(ToolStatusBar), new PropertyMetadata(""));

    public ToolStatusBar()
    {
        InitializeComponent();
    }

    public ToolViewModelBase? ViewModel
    {
        get => (ToolViewModelBase?)GetValue(ViewModelProperty);
        set => SetValue(ViewModelProperty, value);
    }

    public string ExtraText
    {
        get => (string)GetValue(ExtraTextProperty);
        set => SetValue(ExtraTextProperty, value);
    }
}
