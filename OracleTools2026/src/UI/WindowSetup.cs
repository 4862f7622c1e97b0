/*
 * Prepares a new window: Mica backdrop, content drawn into the title bar with the given element as
 * drag area, the app icon when its file exists, a DPI-scaled size and minimum size, and centering
 * in the work area of its display.
 */
using System;
using System.IO;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using WinRT.Interop;
using Windows.Graphics;

namespace OracleTools2026.UI;

public static class WindowSetup
{
    /// <summary>
    /// Resolved next to the executable; a missing icon file is skipped, not treated as an error.
    /// </summary>
    private static readonly string IconPath = Path.Combine(AppContext.BaseDirectory, "OracleTools.ico");

    /// <summary>Backdrop + title bar + icon + size/min-size (scaled by the window's DPI) + center.</summary>
    public static void Apply(Microsoft.UI.Xaml.Window window, UIElement titleBar, int width, int height, int minWidth, int minHeight)
    {
        window.SystemBackdrop = new MicaBackdrop();
        window.ExtendsContentIntoTitleBar = true;
        window.SetTitleBar(titleBar);
        if (File.Exists(IconPath)) window.AppWindow.SetIcon(IconPath);

        var dpi = NativeMethods.GetDpiForWindow(WindowNative.GetWindowHandle(window));
        // Sizes are given at 96 DPI; at 144 DPI the scale is 1.5, so a width of 800 becomes 1200
        // pixels. A DPI of zero keeps scale 1.
        var scale = dpi > 0 ? dpi / 96d : 1d;
        if (window.AppWindow.Presenter is OverlappedPresenter presenter)
        {
            presenter.PreferredMinimumWidth = (int)(minWidth * scale);
            presenter.PreferredMinimumHeight = (int)(minHeight * scale);
        }
        window.AppWindow.Resize(new SizeInt32((int)(width * scale), (int)(height * scale)));
        CenterOnScreen(window);
    }

    private static void CenterOnScreen(Microsoft.UI.Xaml.Window window)
    {
        // Falls back to the primary display when the window lies on none.
        var area = DisplayArea.GetFromWindowId(window.AppWindow.Id, DisplayAreaFallback.Primary);
        if (area is null) return;
        var work = area.WorkArea;
        var size = window.AppWindow.Size;
        // Max(0, …) pins a window larger than the work area to its top-left corner; a 1200-wide
        // window in a 1920-wide area starts at X plus 360.
        window.AppWindow.Move(new PointInt32(
            work.X + Math.Max(0, (work.Width - size.Width) / 2),
            work.Y + Math.Max(0, (work.Height - size.Height) / 2)));
    }
}
