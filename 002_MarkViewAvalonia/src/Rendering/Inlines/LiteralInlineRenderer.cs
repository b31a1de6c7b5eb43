using Avalonia.Controls.Documents;
using Markdig.Syntax.Inlines;

namespace MarkView.Avalonia.Rendering.Inlines;

/// <summary>
/// Renders a LiteralInline into an Avalonia Run element.
/// </summary>
public sealed class LiteralInlineRenderer : AvaloniaObjectRenderer<LiteralInline>
{
    protected override void Write(AvaloniaRenderer renderer, LiteralInline obj)
    {
        // Empty literals are skipped so no empty run is appended.
        if (obj.Content.IsEmpty)
            return;

        renderer.WriteText(obj.Content.AsSpan());
    }
}
