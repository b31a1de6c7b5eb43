using Avalonia.Media.Imaging;

namespace MarkView.Avalonia;

/// <summary>
/// Decoded images by URL, shared by every viewer, up to <see cref="Capacity"/> bytes: the least
/// recently used go first.
/// </summary>
public sealed class ImageCache
{
    private readonly LinkedList<(string Url, Bitmap Image, long Size)> _images = new();

    public static ImageCache Shared { get; } = new();

    /// <summary>
    /// In bytes of decoded pixels.
    /// </summary>
    public long Capacity
    {
        get;
        set
        {
            field = value;
            Trim();
        }
    } = 64L * 1024 * 1024;

    public Bitmap? Get(string url)
    {
        lock (_images)
        {
            for (var node = _images.First; node is not null; node = node.Next)
            {
                if (node.Value.Url != url) continue;
                _images.Remove(node);
                _images.AddFirst(node);
                return node.Value.Image;
            }

            return null;
        }
    }

    public void Add(string url, Bitmap image)
    {
        lock (_images)
        {
            _images.AddFirst((url, image, (long)image.PixelSize.Width * image.PixelSize.Height * 4));
            Trim();
        }
    }

    public void Clear()
    {
        lock (_images) _images.Clear();
    }

    private void Trim()
    {
        lock (_images)
        {
            while (_images.Count > 0 && _images.Sum(image => image.Size) > Capacity) _images.RemoveLast();
        }
    }
}

/// <summary>
/// How the lightbox shows an image: whether it enlarges it to fit, and what it draws behind it.
/// </summary>
public static class ImageZoom
{
    public static readonly AttachedProperty<bool> EnlargeToFitProperty =
        AvaloniaProperty.RegisterAttached<Image, bool>("EnlargeToFit", typeof(ImageZoom));

    public static readonly AttachedProperty<IBrush?> BackgroundProperty =
        AvaloniaProperty.RegisterAttached<Image, IBrush?>("Background", typeof(ImageZoom));

    public static bool GetEnlargeToFit(Image image) => image.GetValue(EnlargeToFitProperty);

    public static void SetEnlargeToFit(Image image, bool value) => image.SetValue(EnlargeToFitProperty, value);

    public static IBrush? GetBackground(Image image) => image.GetValue(BackgroundProperty);

    public static void SetBackground(Image image, IBrush? value) => image.SetValue(BackgroundProperty, value);
}
