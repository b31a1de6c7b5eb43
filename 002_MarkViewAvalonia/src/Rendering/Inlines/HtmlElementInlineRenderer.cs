/*
 * Renders parsed inline HTML elements. A keyboard element becomes a bordered key box around a
 * TextBlock. Every other kind reuses the emphasis span by mapping it to a delimiter character and
 * count, and any unlisted kind falls to the caret with count 1. In both paths the children are
 * rendered into a pushed inline collection, which is popped before the finished container is
 * written at the outer level.
 */
using Markdig.Syntax.Inlines;
using MarkView.Avalonia.Parsing;

namespace MarkView.Avalonia.Rendering.Inlines;

internal sealed class HtmlElementInlineRenderer : AvaloniaObjectRenderer<HtmlElementInline>
{
    protected override void Write(AvaloniaRenderer renderer, HtmlElementInline obj)
    {
        if (obj.Kind == HtmlElementKind.Keyboard)
        {
            WriteKey(renderer, obj);
            return;
        }

        Span span = obj.Kind switch
        {
            HtmlElementKind.Bold => EmphasisInlineRenderer.CreateSpan(renderer, '*', 2),
            HtmlElementKind.Italic => EmphasisInlineRenderer.CreateSpan(renderer, '*', 1),
            HtmlElementKind.Strikethrough => EmphasisInlineRenderer.CreateSpan(renderer, '~', 2),
            HtmlElementKind.Underline => EmphasisInlineRenderer.CreateSpan(renderer, '+', 2),
            HtmlElementKind.Mark => EmphasisInlineRenderer.CreateSpan(renderer, '=', 2),
            HtmlElementKind.Subscript => EmphasisInlineRenderer.CreateSpan(renderer, '~', 1),
            _ => EmphasisInlineRenderer.CreateSpan(renderer, '^', 1),
        };
        // Pop must come before WriteInline, or the span would be written into its own inline
        // collection.
        renderer.Push(span.Inlines);
        renderer.WriteChildren(obj);
        renderer.Pop();
        renderer.WriteInline(span);
    }

    private static void WriteKey(AvaloniaRenderer renderer, HtmlElementInline obj)
    {
        var content = new TextBlock();
        renderer.Push(content.Inlines);
        renderer.WriteChildren(obj);
        renderer.Pop();

        var key = new HtmlKeyboardKey { Child = content };
        key.Classes.Add("markdown-html-kbd");
        renderer.ApplyTheme(key, "MarkdownKbdTheme");
        renderer.ApplyTheme(content, "MarkdownKbdTextTheme");

        // The label comes from the rendered children, so the copy text and the accessible name
        // match what is displayed.
        string label = MarkdownSelectableTextBlock.ExtractPlainText(content.Inlines);
        MarkdownSelection.SetCopyText(key, label);
        AutomationRoles.Set(key, global::Avalonia.Automation.Peers.AutomationControlType.Text);
        AutomationProperties.SetName(key, label);
        // The inner TextBlock is hidden from automation, so only the key element carries the name.
        AutomationRoles.Hide(content);
        renderer.WriteInline(key);
    }
}

internal sealed class HtmlKeyboardKey : Border
{
    /// <summary>
    /// Styled as a plain Border.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(Border);

    protected override Size MeasureOverride(Size availableSize)
    {
        Size measured = base.MeasureOverride(availableSize);
        if (Child is TextBlock child)
        {
            // The baseline is the top margin, border and padding plus the text's own baseline,
            // which lets the inline box line up with surrounding text.
            TextBlock.SetBaselineOffset(this, Margin.Top + BorderThickness.Top + Padding.Top + child.TextLayout.Baseline);
        }
        return measured;
    }
}
