/*
 * Renders an autolink as a hyperlink whose visible text is the raw URL. Email links get a mailto:
 * prefix; other links go through the renderer's URL resolution.
 */
using Markdig.Syntax.Inlines;

namespace MarkView.Avalonia.Rendering.Inlines;

public sealed class AutolinkInlineRenderer : AvaloniaObjectRenderer<AutolinkInline>
{
    protected override void Write(AvaloniaRenderer renderer, AutolinkInline obj)
    {
        string url = obj.Url;
        string target = obj.IsEmail ? "mailto:" + url : renderer.ResolveUrl(url);
        // A target that is not a valid absolute URI leaves NavigateUri null, but the text still
        // shows.
        var link = new MarkdownHyperlink
        {
            NavigateUri = Uri.TryCreate(target, UriKind.Absolute, out Uri? uri) ? uri : null,
        };
        link.Classes.Add("markdown-link");
        link.Inlines.Add(new Run(url));
        renderer.WriteInline(link);
    }
}
