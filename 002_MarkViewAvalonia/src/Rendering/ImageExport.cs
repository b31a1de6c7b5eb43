using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;

namespace MarkView.Avalonia.Rendering;

internal static class ImageExport
{
    // The suggested name for an image that has no better one (an inline data URL).
    internal const string DefaultFileName = "image";

    // The file name to suggest for the image, or null if the image can't be saved.
    internal static string? GetFileName(Image image) => image.GetValue(FileNameProperty);

    // Sets the file name to suggest for the image.
    internal static void SetFileName(Image image, string value) => image.SetValue(FileNameProperty, value);

    /// <summary>
    /// Records the SVG source for a picture rendered from it, so it can later be saved as SVG
    /// rather than PNG.
    /// </summary>
    internal static void SetSvg(IImage picture, byte[] svg) => SvgDocuments.AddOrUpdate(picture, svg);

    internal static byte[]? GetSvg(IImage picture) => SvgDocuments.TryGetValue(picture, out var svg) ? svg : null;

    /// <summary>
    /// An image is saveable only when it has a source and a suggested file name was set.
    /// </summary>
    internal static bool CanSave(Image image) => image.Source is not null && GetFileName(image) is not null;

    // The formats an image can be written out as, preferred first.
    internal static IReadOnlyList<MarkdownImageFormat> GetFormats(IImage picture) =>
        GetSvg(picture) is not null ? [MarkdownImageFormat.Svg, MarkdownImageFormat.Png] : [MarkdownImageFormat.Png];

    /// <summary>
    /// Every format other than SVG is written as PNG.
    /// </summary>
    internal static string GetExtension(MarkdownImageFormat format) => format == MarkdownImageFormat.Svg ? "svg" : "png";

    internal static string GetMimeType(MarkdownImageFormat format) =>
        format == MarkdownImageFormat.Svg ? "image/svg+xml" : "image/png";

    // The scale factor applied when an image is rasterized for export, and the cap on its larger side.
    internal const double VectorScale = 2;
    internal const int MaxPixelSize = 8192;

    // Writes the image to the stream. An SVG is written as its source document. A bitmap
    // is saved as PNG as is; any other picture is rendered onto the control's background
    // and saved as PNG.
    internal static async Task WriteAsync(IImage picture, IBrush? background, MarkdownImageFormat format, Stream stream)
    {
        if (format == MarkdownImageFormat.Svg)
        {
            var svg = GetSvg(picture)
                ?? throw new InvalidOperationException("The picture has no SVG document.");
            await stream.WriteAsync(svg);
            return;
        }

        // The PNG is encoded synchronously into memory first, then copied to the target stream
        // asynchronously.
        var buffer = new MemoryStream();
        try
        {
            // A decoded bitmap is already pixels - save it as is, without rendering it again.
            if (picture is Bitmap bitmap)
                bitmap.Save(buffer, PngBitmapEncoderOptions.Default);
            else
            {
                using var rendered = Render(picture, background);
                rendered.Save(buffer, PngBitmapEncoderOptions.Default);
            }
            // Rewinds after encoding; otherwise the copy would start at the end and write nothing.
            buffer.Position = 0;
            await buffer.CopyToAsync(stream);
        }
        finally
        {
            buffer.Dispose();
        }
    }

    // Renders the picture at up to twice its size, capped at 8192 pixels on the larger
    // side, onto the given background. The background is omitted when there is none,
    // which leaves the image transparent.
    internal static RenderTargetBitmap Render(IImage picture, IBrush? background)
    {
        var size = picture.Size;
        var extent = Math.Max(size.Width, size.Height);
        // A zero extent would divide the cap by zero and yield no pixels.
        if (extent <= 0)
            throw new InvalidOperationException("The picture has no size.");

        // Caps the scale so the larger side stays within the limit: a 6000-pixel-wide picture gets
        // 8192 / 6000 ≈ 1.37 rather than 2.
        var scale = Math.Min(VectorScale, MaxPixelSize / extent);
        // Sizes are rounded up and kept at least one pixel, so a very thin picture still gets a
        // bitmap. The DPI grows with the scale, so drawing in device-independent units fills the
        // larger bitmap.
        var bitmap = new RenderTargetBitmap(
            new PixelSize(
                Math.Max(1, (int)Math.Ceiling(size.Width * scale)),
                Math.Max(1, (int)Math.Ceiling(size.Height * scale))),
            new Vector(96 * scale, 96 * scale));
        using var context = bitmap.CreateDrawingContext();
        // Bounds are in the picture's own units; the raised DPI maps them onto the scaled pixels.
        var bounds = new Rect(size);
        if (background is not null)
            context.FillRectangle(background, bounds);
        context.DrawImage(picture, bounds);
        return bitmap;
    }

    // The file name (without extension) to suggest for an image, taken from its URL or path.
    internal static string FileNameFromUrl(string url)
    {
        if (url.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
            return DefaultFileName;

        // Strip any query string or fragment, keeping the rest of the URL's path.
        var path = url.Split('?', '#')[0];
        // A relative path or file path keeps the split text; a web URL uses its decoded-path
        // component instead.
        if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && !uri.IsFile)
            path = uri.AbsolutePath;

        // Decode percent escapes (e.g. "%2D") and ignore a trailing slash.
        var name = Uri.UnescapeDataString(path.TrimEnd('/', '\\'));
        // Takes the last path segment; with no separator, the index is -1 and the whole name is
        // kept.
        name = name[(name.LastIndexOfAny(['/', '\\']) + 1)..];

        // Drop the extension.
        var dot = name.LastIndexOf('.');
        // A leading dot, as in ".hidden", is not treated as an extension, so the name stays whole.
        if (dot > 0)
            name = name[..dot];

        // Strip characters that aren't valid in a file name.
        name = new string(name.Where(c => !char.IsControl(c) && Array.IndexOf(InvalidFileNameChars, c) < 0).ToArray()).Trim();
        // Names that end up empty after stripping fall back to the default.
        return name.Length > 0 ? name : DefaultFileName;
    }

    private static readonly char[] InvalidFileNameChars = ['\\', '/', ':', '*', '?', '"', '<', '>', '|'];

    // SVG documents keyed by picture, held weakly so they go away with the picture.
    private static readonly ConditionalWeakTable<IImage, byte[]> SvgDocuments = [];

    // The file name to suggest for an image.
    internal static readonly AttachedProperty<string?> FileNameProperty =
        AvaloniaProperty.RegisterAttached<Image, string?>("FileName", typeof(ImageExport));
}
