/*
 * Renders a footnote reference as a hyperlink labelled with its order in brackets. For example,
 * order 3 shows "[3]" and points to the relative URI "#fn-3".
 */
using System.Diagnostics.CodeAnalysis;
using Markdig.Extensions.Footnotes;

namespace MarkView.Avalonia.Rendering.Inlines;

[SuppressMessage("Performance", "CA1812", Justification = "Instantiated reflectively by AvaloniaRenderer's object-render-handler registry.")]
public sealed class FootnoteLinkRenderer : AvaloniaObjectRenderer<FootnoteLink>
{
    protected override void Write(AvaloniaRenderer renderer, FootnoteLink obj)
    {
        // Back links produce no output at all.
        if (obj.IsBackLink)
            return;

        var link = new MarkdownHyperlink
        {
            NavigateUri = new Uri($"#fn-{obj.Footnote.Order}", UriKind.Relative),
        };
        link.Inlines.Add(new Run { Text = $"[{obj.Footnote.Order}]" });
        link.Classes.Add("markdown-footnote-ref");
        renderer.WriteInline(link);
    }
}
