/*
 * Turns Markdig emphasis and link inlines into Avalonia spans, hyperlinks and image controls.
 * Emphasis and links push their span's inline collection, write their children into it, pop, and
 * pass the span to renderer.WriteInline. An image link becomes a MarkdownImage, a bordered control
 * that loads only once it nears the viewport. It tries the first loader that accepts its URL, then
 * the shared ImageCache, and finally a data URI, an HTTP(S) download or a file. Clicking an image
 * opens it in the enclosing viewer's lightbox.
 */
using Avalonia.Controls.Documents;
using Avalonia.Input;
using Avalonia.Media.Imaging;
using Markdig.Syntax;
using MarkView.Avalonia.Extensions;
using Markdig.Syntax.Inlines;

namespace MarkView.Avalonia.Rendering.Inlines;

/// <summary>
/// Emphasis: bold, italic, strikethrough, underline, sub- and superscript, marked and cited text.
/// </summary>
public sealed class EmphasisInlineRenderer : AvaloniaObjectRenderer<EmphasisInline>
{
    /// <summary>
    /// The span of an emphasis by its delimiter and how many of it.
    /// </summary>
    public static Span CreateSpan(AvaloniaRenderer renderer, char delimiter, int count)
    {
        // Cases match top-down, so the count decides between pairs: "**" or "__" gives Bold and a
        // single one Italic; "~~" strikes through while "~" subscripts.
        Span span = (delimiter, count) switch
        {
            ('*' or '_', >= 2) => new Bold(),
            ('*' or '_', _) => new Italic(),
            ('+', _) => new Underline(),
            ('~', >= 2) => new Span { TextDecorations = TextDecorations.Strikethrough },
            ('~', _) => new Span { BaselineAlignment = BaselineAlignment.Subscript, Classes = { "markdown-subscript" } },
            ('^', _) => new Span { BaselineAlignment = BaselineAlignment.Superscript, Classes = { "markdown-superscript" } },
            ('=', _) => new Span { Background = new SolidColorBrush(Colors.Yellow, 0.5), Classes = { "markdown-marked" } },
            ('"', _) => new Italic { Classes = { "markdown-citation" } },
            _ => new Span()
        };
        // Sub- and superscript spans are given a fixed font size of 10.
        if (span.Classes.Contains("markdown-subscript") || span.Classes.Contains("markdown-superscript")) span.FontSize = 10;
        return span;
    }

    protected override void Write(AvaloniaRenderer renderer, EmphasisInline obj)
    {
        var span = CreateSpan(renderer, obj.DelimiterChar, obj.DelimiterCount);
        renderer.Push(span.Inlines);
        renderer.WriteChildren(obj);
        renderer.Pop();
        renderer.WriteInline(span);
    }
}

/// <summary>
/// An image of a document: loaded by the first image loader that takes its URL, else from a data URI,
/// an HTTP URL or a file; the broken-image glyph when it fails.
/// </summary>
public sealed class MarkdownImage : Border
{
    /// <summary>
    /// One client is shared by every image for HTTP loads.
    /// </summary>
    private static readonly HttpClient Http = new();
    private readonly Image _image = new() { Stretch = Stretch.Uniform, StretchDirection = StretchDirection.DownOnly };

    public MarkdownImage(string url, string alt, IEnumerable<IImageLoader> loaders, ImageResizeMode resizeMode = ImageResizeMode.ScaleDownToFit)
    {
        (_image.Stretch, _image.StretchDirection) = resizeMode switch
        {
            ImageResizeMode.Natural => (Stretch.None, StretchDirection.Both),
            ImageResizeMode.Fill => (Stretch.Uniform, StretchDirection.Both),
            _ => (Stretch.Uniform, StretchDirection.DownOnly)
        };
        // The URL is kept in Tag, and the image's export file name is derived from it.
        Tag = url;
        ImageExport.SetFileName(_image, ImageExport.FileNameFromUrl(url));
        Child = _image;
        Cursor = ZoomCursor.Instance;
        // A tap opens the inner Image in the nearest MarkdownViewer's lightbox and is marked
        // handled.
        Tapped += (_, e) =>
        {
            this.FindAncestorOfType<MarkdownViewer>()?.OpenLightbox(_image);
            e.Handled = true;
        };
        Classes.Add("markdown-image");
        MarkdownSelection.SetCopyText(this, alt);
        AutomationProperties.SetName(this, alt);
        // Loaded once it comes near the view.
        ViewportTracking.RunWhenNearViewport(this, () => _ = Load(url, loaders.FirstOrDefault(loader => loader.CanLoad(url))));
    }

    private async Task Load(string url, IImageLoader? loader)
    {
        try
        {
            // A loader's result is shown directly and not added to the shared cache.
            if (loader is not null)
            {
                _image.Source = await loader.LoadAsync(url);
                return;
            }

            if (ImageCache.Shared.Get(url) is not { } bitmap)
            {
                // A data URI is decoded from the base64 after its first comma, and http and https
                // URLs are downloaded. Anything else is opened as a file, with a file URI turned
                // into its local path first.
                await using var stream = url.StartsWith("data:", StringComparison.Ordinal)
                    ? new MemoryStream(Convert.FromBase64String(url[(url.IndexOf(',') + 1)..]))
                    : Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.Scheme is "http" or "https"
                        ? await Http.GetStreamAsync(uri)
                        : File.OpenRead(Uri.TryCreate(url, UriKind.Absolute, out var file) && file.IsFile ? file.LocalPath : url);
                // Decoding runs on the thread pool, and the result is cached under the URL.
                bitmap = await Task.Run(() => new Bitmap(stream));
                ImageCache.Shared.Add(url, bitmap);
            }

            _image.Source = bitmap;
        }
        catch (Exception exception) when (exception is IOException or HttpRequestException or FormatException or UnauthorizedAccessException
                                              or NotSupportedException or ArgumentException or TaskCanceledException or InvalidOperationException)
        {
            // On any of the listed exceptions the control swaps its class to markdown-image-failed
            // and replaces the image with the broken-image glyph.
            Classes.Remove("markdown-image");
            Classes.Add("markdown-image-failed");
            Child = new BrokenImageGlyph();
        }
    }
}

/// <summary>
/// Links and images.
/// </summary>
public sealed class LinkInlineRenderer : AvaloniaObjectRenderer<LinkInline>
{
    protected override void Write(AvaloniaRenderer renderer, LinkInline obj)
    {
        // The URL comes from the dynamic-URL callback if one is set, then from Url, then from an
        // empty string, and then passes through renderer.ResolveUrl.
        var url = renderer.ResolveUrl(obj.GetDynamicUrl?.Invoke() ?? obj.Url ?? string.Empty);
        if (obj.IsImage)
        {
            var alt = new System.Text.StringBuilder();
            // The alt text joins every literal inline under the link, so emphasis in the alt text
            // keeps its words but drops its styling.
            foreach (var child in obj.Descendants<LiteralInline>()) alt.Append(child.Content);
            renderer.WriteInline(new MarkdownImage(url, alt.ToString(), renderer.ImageLoaders, renderer.ImageResizeMode));
            return;
        }

        // A URL starting with '#' is parsed as relative. One that fails to parse leaves
        // NavigateUri null.
        var link = new MarkdownHyperlink
        {
            NavigateUri = Uri.TryCreate(url, url.StartsWith('#') ? UriKind.Relative : UriKind.RelativeOrAbsolute, out var uri) ? uri : null,
            Title = obj.Title
        };
        link.Classes.Add("markdown-link");
        link.Foreground = Brushes.DodgerBlue;
        link.TextDecorations = TextDecorations.Underline;
        renderer.Push(link.Inlines);
        renderer.WriteChildren(obj);
        renderer.Pop();
        renderer.WriteInline(link);
    }
}
