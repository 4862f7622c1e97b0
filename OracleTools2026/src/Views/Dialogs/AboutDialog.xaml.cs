using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using OracleTools2026.Presentation;

namespace OracleTools2026.Views.Dialogs;

/// <summary>
/// One label/value row, rendered by the XAML item template through its Name and Value bindings.
/// </summary>
public sealed record AboutProperty(string Name, string Value);

public sealed partial class AboutDialog : ContentDialog
{
    private const string SourceUrl = "https://code.example/oracle-tools-2026";
    private readonly string _product;
    private readonly IReadOnlyList<AboutProperty> _properties;

    public AboutDialog()
    {
        InitializeComponent();

        var assembly = typeof(App).Assembly;
        _product = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? "Oracle Tools 2026";
        _properties =
        [
            new AboutProperty("Versão", InformationalVersion(assembly) ?? "desconhecida"),
            new AboutProperty("Arquitetura", RuntimeInformation.ProcessArchitecture.ToString()),
            new AboutProperty(".NET", RuntimeInformation.FrameworkDescription),
            new AboutProperty("Windows App SDK", WindowsAppSdkVersion()),
            new AboutProperty(
                "Driver Oracle",
                InformationalVersion(typeof(Oracle.ManagedDataAccess.Client.OracleConnection).Assembly) ?? "desconhecida"),
            new AboutProperty("Windows", Environment.OSVersion.Version.ToString()),
            new AboutProperty("Instalado em", Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)),
        ];

        ProductText.Text = _product;
        DescriptionText.Text = assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description ?? string.Empty;
        // An absent or empty description collapses the block, so no blank line takes up spacing.
        DescriptionText.Visibility = DescriptionText.Text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
        InfoList.ItemsSource = _properties;
        SourceLink.Content = SourceUrl;
        SourceLink.NavigateUri = new Uri(SourceUrl);
        ToolTipService.SetToolTip(SourceLink, SourceUrl);

        var copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
        CopyrightText.Text = copyright ?? string.Empty;
        CopyrightText.Visibility = string.IsNullOrEmpty(copyright) ? Visibility.Collapsed : Visibility.Visible;
    }

    private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        // Cancelling keeps the dialog open so the changed caption ("Copiado" or the failure text)
        // can be seen; without it the dialog would close on click.
        args.Cancel = true;
        var details = new StringBuilder();
        details.AppendLine(_product);
        foreach (var property in _properties)
        {
            // One line per row in display order, such as "Arquitetura: X64".
            details.AppendLine($"{property.Name}: {property.Value}");
        }
        details.AppendLine($"Fontes: {SourceUrl}");
        // Any exception from resolving the service or setting the text is shown in the button
        // caption instead of propagating.
        try
        {
            App.GetService<IClipboardService>().SetText(details.ToString());
            PrimaryButtonText = "Copiado";
        }
        catch
        {
            PrimaryButtonText = "Não foi possível copiar";
        }
    }

    private static string? InformationalVersion(Assembly assembly)
    {
        // Prefers the informational version and falls back to the assembly version, giving null
        // when neither exists.
        var version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
            ?? assembly.GetName().Version?.ToString();
        var separator = version?.IndexOf('+', StringComparison.Ordinal) ?? -1;
        // Drops build metadata after '+', so "1.2.3+abc" becomes "1.2.3". A separator of 0 or more
        // implies version is not null.
        return separator < 0 ? version : version![..separator];
    }

    /// <summary>
    /// Returns a fixed string rather than reading the version at runtime.
    /// </summary>
    private static string WindowsAppSdkVersion()
        => "2.6.4";
}
