/*
 * Adds GitHub-style alert markers that carry a fold suffix or a title to the Markdig pipeline by
 * swapping the stock alert inline parser for a subclass. When a blockquote's first paragraph opens
 * with such a marker, the parser swaps that quote for an ExtendedAlertBlock, both in the block
 * tree and on the processor's open-container stack, and moves the slice past the marker. Markers
 * with neither suffix nor title go to the base parser, so they stay plain AlertBlocks.
 */
using Markdig;
using Markdig.Extensions.Alerts;
using Markdig.Helpers;
using Markdig.Parsers;
using Markdig.Parsers.Inlines;
using Markdig.Renderers;
using Markdig.Renderers.Html;
using Markdig.Syntax;

namespace MarkView.Avalonia.Parsing;

sealed class ExtendedAlertExtension : IMarkdownExtension
{
    public void Setup(MarkdownPipelineBuilder pipeline)
    {
        // Copying AllowNestedAlerts keeps the setting of the parser being replaced; with no alert
        // parser present, the new one goes ahead of LinkInlineParser so it sees the '[' first.
        var parser = pipeline.InlineParsers.Find<AlertInlineParser>();
        if (parser is null)
        {
            pipeline.InlineParsers.InsertBefore<LinkInlineParser>(new ExtendedAlertInlineParser());
            return;
        }

        pipeline.InlineParsers.Replace<AlertInlineParser>(new ExtendedAlertInlineParser
        {
            AllowNestedAlerts = parser.AllowNestedAlerts,
        });
    }

    public void Setup(MarkdownPipeline pipeline, IMarkdownRenderer renderer) { }
}

sealed class ExtendedAlertInlineParser : AlertInlineParser
{
    public override bool Match(InlineProcessor processor, ref StringSlice slice)
    {
        if (slice.PeekChar() != '!') return false;

        var text = slice.Text;
        var end = slice.End;
        // Skips the current character and the '!'; for "[!NOTE]- Later" the letters give kind
        // NOTE, '-' gives Collapsed, and the title starts at 'L'.
        var kindStart = slice.Start + 2;
        var kindEnd = kindStart;
        while (kindEnd <= end && char.IsAsciiLetter(text[kindEnd])) kindEnd++;
        if (kindEnd == kindStart || kindEnd > end || text[kindEnd] != ']') return false;

        var kind = new StringSlice(text, kindStart, kindEnd - 1);
        kindEnd++;

        var fold = AlertFold.None;
        if (kindEnd <= end && (text[kindEnd] == '+' || text[kindEnd] == '-'))
        {
            fold = text[kindEnd] == '-' ? AlertFold.Collapsed : AlertFold.Expanded;
            kindEnd++;
        }

        var trailingStart = kindEnd;
        while (trailingStart <= end && (text[trailingStart] == '\t' || text[trailingStart] == ' '))
            trailingStart++;
        var hasTitle = trailingStart <= end && text[trailingStart] != '\n' && text[trailingStart] != '\r';

        if (fold == AlertFold.None && !hasTitle) return base.Match(processor, ref slice);
        // A title must be separated from the marker by whitespace, so "[!NOTE]x" is rejected.
        if (hasTitle && trailingStart == kindEnd) return false;

        var block = processor.Block;
        // The marker must be the first inline of a paragraph sitting directly in a quote that is
        // not already an alert or inside one; when nesting is off, the quote must also be
        // top-level.
        if (block is not ParagraphBlock || block.Parent is not QuoteBlock quoteBlock
            || block.Inline?.FirstChild is not null
            || quoteBlock is AlertBlock
            || IsInsideAlertBlock(quoteBlock)
            || (!AllowNestedAlerts && quoteBlock.Parent is not MarkdownDocument))
        {
            return false;
        }

        var alertBlock = new ExtendedAlertBlock(kind)
        {
            Span = quoteBlock.Span,
            Line = quoteBlock.Line,
            Column = quoteBlock.Column,
            Fold = fold,
            HasTitle = hasTitle,
        };
        var attributes = alertBlock.GetAttributes();
        attributes.AddClass("markdown-alert");
        attributes.AddClass($"markdown-alert-{kind.ToString().ToLowerInvariant()}");

        quoteBlock.ReplaceBy(alertBlock);
        processor.ReplaceParentContainer(quoteBlock, alertBlock);

        // With a title, parsing resumes at the title text so it becomes the paragraph's inlines;
        // otherwise one CRLF or LF after the marker is skipped.
        if (hasTitle)
        {
            slice.Start = trailingStart;
        }
        else
        {
            var lineStart = trailingStart;
            if (lineStart <= end && text[lineStart] == '\r') lineStart++;
            if (lineStart <= end && text[lineStart] == '\n') lineStart++;
            slice.Start = lineStart;
        }
        return true;
    }

    static bool IsInsideAlertBlock(Block block)
    {
        for (var parent = block.Parent; parent is not null; parent = parent.Parent)
            if (parent is AlertBlock) return true;
        return false;
    }
}
