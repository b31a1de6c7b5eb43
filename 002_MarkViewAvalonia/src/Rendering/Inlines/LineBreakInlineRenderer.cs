/*
 * A hard line break becomes a LineBreak, while a soft break is written as one space so that
 * wrapped source lines join.
 */
using System.Diagnostics.CodeAnalysis;
using Markdig.Syntax.Inlines;

namespace MarkView.Avalonia.Rendering.Inlines;

[SuppressMessage("Performance", "CA1812", Justification = "Instantiated reflectively by AvaloniaRenderer's object-render-handler registry.")]
public sealed class LineBreakInlineRenderer : AvaloniaObjectRenderer<LineBreakInline>
{
    protected override void Write(AvaloniaRenderer renderer, LineBreakInline obj)
    {
        if (obj.IsHard)
            renderer.WriteInline(new LineBreak());
        else
            renderer.WriteText(" ".AsSpan());
    }
}
