/*
 * Writes an HTML entity as its already-decoded text through the normal text path. For example,
 * &amp; is emitted as a single ampersand.
 */
using System.Diagnostics.CodeAnalysis;
using Markdig.Syntax.Inlines;

namespace MarkView.Avalonia.Rendering.Inlines;

[SuppressMessage("Performance", "CA1812", Justification = "Instantiated reflectively by AvaloniaRenderer's object-render-handler registry.")]
public sealed class HtmlEntityInlineRenderer : AvaloniaObjectRenderer<HtmlEntityInline>
{
    protected override void Write(AvaloniaRenderer renderer, HtmlEntityInline obj)
        => renderer.WriteText(obj.Transcoded.AsSpan());
}
