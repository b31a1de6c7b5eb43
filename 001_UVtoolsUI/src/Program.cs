using Avalonia;

namespace UVtools.UI;

internal static class Program
{
    /// <summary>
    /// Starts the program; the first argument, when given, is a file to open.
    /// </summary>
    [STAThread]
    public static void Main(string[] args) => BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);

    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<App>()
        .UsePlatformDetect()
        .WithInterFont()
        .LogToTrace();
}
