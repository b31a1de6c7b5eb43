/*
 * Writes a delimiter inline back as its literal characters and then renders its child inlines, so
 * the markers appear as plain text before them.
 */
using System.Diagnostics.CodeAnalysis;
using Markdig.Syntax.Inlines;

namespace MarkView.Avalonia.Rendering.Inlines;

[SuppressMessage("Performance", "CA1812", Justification = "Instantiated reflectively by AvaloniaRenderer's object-render-handler registry.")]
public sealed class DelimiterInlineRenderer : AvaloniaObjectRenderer<DelimiterInline>
{
    protected override void Write(AvaloniaRenderer renderer, DelimiterInline obj)
    {
        renderer.WriteText(obj.ToLiteral().AsSpan());
        renderer.WriteChildren(obj);
    }
}
