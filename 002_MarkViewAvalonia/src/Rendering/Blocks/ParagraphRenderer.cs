/*
 * Turns Markdig paragraph content into a wrapping, selectable Avalonia text block. Both entry
 * points follow the same order: build and theme the block, mark the renderer as writing a
 * paragraph, push the block's inline collection so rendered inlines land there, pop, restore the
 * flag, and only then emit the block.
 */
using Avalonia.Media;
using Markdig.Extensions.Alerts;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;

#pragma warning disable MA0048 // Rendering class names end in "Renderer" by Markdig's established convention.

namespace MarkView.Avalonia.Rendering.Blocks;

public sealed class ParagraphRenderer : AvaloniaObjectRenderer<ParagraphBlock>
{
    protected override void Write(AvaloniaRenderer renderer, ParagraphBlock obj)
    {
        var textBlock = CreateTextBlock(renderer, obj);
        // The previous flag value is restored afterwards instead of being reset to false, so a
        // nested write cannot clear the state of an enclosing paragraph.
        var wasWritingParagraph = renderer.IsWritingParagraph;
        renderer.IsWritingParagraph = true;
        renderer.Push(textBlock.Inlines);
        renderer.WriteLeafInline(obj);
        renderer.Pop();
        renderer.IsWritingParagraph = wasWritingParagraph;
        renderer.WriteBlock(textBlock);
    }

    internal static void Write(AvaloniaRenderer renderer, Inline first)
    {
        // Climbs to the outermost inline container so its ParentBlock supplies the theme context.
        // If first has no parent, root stays null and ThemeKey falls back to
        // MarkdownParagraphTheme.
        var root = first.Parent;
        while (root?.Parent is not null)
        {
            root = root.Parent;
        }

        var textBlock = CreateTextBlock(renderer, root?.ParentBlock);
        var wasWritingParagraph = renderer.IsWritingParagraph;
        renderer.IsWritingParagraph = true;
        renderer.Push(textBlock.Inlines);

        // Render the given inline and every sibling that follows it.
        for (var inline = first; inline is not null; inline = inline.NextSibling)
        {
            renderer.Write(inline);
        }

        renderer.Pop();
        renderer.IsWritingParagraph = wasWritingParagraph;
        renderer.WriteBlock(textBlock);
    }

    private static MarkdownSelectableTextBlock CreateTextBlock(AvaloniaRenderer renderer, Block? paragraph)
    {
        var textBlock = new MarkdownSelectableTextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            Renderer = renderer
        };
        textBlock.Classes.Add("markdown-paragraph");
        renderer.ApplyTheme(textBlock, ThemeKey(paragraph));
        return textBlock;
    }

    /// <summary>
    /// Picks the theme for a paragraph from its container context (table, quote, list item…).
    /// A paragraph anywhere inside an alert uses the alert's own paragraph theme.
    /// </summary>
    private static string ThemeKey(Block? paragraph)
    {
        var inTable = false;
        var inQuote = false;
        var inList = false;
        // Every ancestor is checked. An alert wins at once; otherwise table beats quote and quote
        // beats list, whatever the nesting order. For example, a paragraph in a list inside a
        // quote gets the quote theme.
        for (var parent = paragraph?.Parent; parent is not null; parent = parent.Parent)
        {
            if (parent is AlertBlock)
            {
                return "MarkdownAlertParagraphTheme";
            }

            inTable |= parent is Markdig.Extensions.Tables.Table;
            inQuote |= parent is QuoteBlock;
            inList |= parent is ListBlock;
        }

        if (inTable)
        {
            return "MarkdownTableParagraphTheme";
        }

        return inQuote ? "MarkdownQuoteParagraphTheme"
            : inList ? "MarkdownListParagraphTheme"
            : "MarkdownParagraphTheme";
    }
}
