/*
 * Starts the desktop app: it loads the user settings, shows the main window, opens a file given on
 * the command line, and saves the settings on exit.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using UVtools.Core.FileFormats;

namespace UVtools.UI;

public partial class App : Application
{
    /// <summary>
    /// The program's main window.
    /// </summary>
    public static MainWindow MainWindow { get; set; } = null!;

    /// <summary>
    /// The open file, or null when none is open.
    /// </summary>
    public static FileFormat? SlicerFile { get; set; }

    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // Settings load before the window, because opening a file shows a layer with the
            // preview settings.
            UserSettings.Load();
            MainWindow = new MainWindow();
            desktop.MainWindow = MainWindow;
            desktop.Exit += (_, _) => UserSettings.Save();
            // Only the first argument is opened; with no arguments nothing opens.
            if (desktop.Args is [var filePath, ..]) MainWindow.OpenFile(filePath);
        }

        base.OnFrameworkInitializationCompleted();
    }
}
