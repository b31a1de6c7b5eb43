/*
 * Handles raw inline HTML by recognising only line-break tags. A trimmed tag such as "<BR />"
 * becomes a LineBreak, and every other tag, opening or closing, is dropped without output.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Markdig.Syntax.Inlines;

namespace MarkView.Avalonia.Rendering.Inlines;

[SuppressMessage("Performance", "CA1812", Justification = "Instantiated reflectively by AvaloniaRenderer's object-render-handler registry.")]
public sealed partial class HtmlInlineRenderer : AvaloniaObjectRenderer<HtmlInline>
{
    // Matches "<br>" and "<br/>" case-insensitively, with no attributes.
    [GeneratedRegex(@"^<br\s*/?\s*>$", RegexOptions.IgnoreCase)]
    private static partial Regex BrTagRegex();

    protected override void Write(AvaloniaRenderer renderer, HtmlInline obj)
    {
        string tag = obj.Tag.Trim();
        if (BrTagRegex().IsMatch(tag))
        {
            renderer.WriteInline(new LineBreak());
        }
    }
}
