using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media.Imaging;
using Avalonia.Threading;

namespace UVtools.UI.Extensions;

public static class WindowExtensions
{
    /// <summary>
    /// Shows a message with an OK button over the window, and ends when it closes (at once when the window is hidden).
    /// </summary>
    public static Task MessageBoxWaring(this Window owner, string message, string title)
    {
        var ok = new Button { Content = "OK", HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
        var box = new Window
        {
            Title = title,
            SizeToContent = SizeToContent.WidthAndHeight,
            MaxWidth = 600,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Content = new StackPanel
            {
                Margin = new Avalonia.Thickness(20),
                Spacing = 20,
                Children = { new TextBlock { Text = message, TextWrapping = Avalonia.Media.TextWrapping.Wrap }, ok }
            }
        };
        ok.Click += (_, _) => box.Close();
        if (owner.IsVisible) return box.ShowDialog(owner);
        box.Show();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Disposes the bitmap once the frames that may still draw it are done.
    /// </summary>
    public static void DisposeDeferred(this Bitmap? bitmap)
    {
        if (bitmap is null) return;
        Dispatcher.UIThread.Post(bitmap.Dispose, DispatcherPriority.Background);
    }
}
