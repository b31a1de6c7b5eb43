using Avalonia.Media;
using Avalonia.Media.TextFormatting.Unicode;
using Markdig.Extensions.Tables;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;
using MarkView.Avalonia.Parsing;

namespace MarkView.Avalonia.Rendering;

/// <summary>
/// Resolves the reading direction of blocks and the text they contain.
/// </summary>
internal static class TextDirection
{
    /// <summary>
    /// Key under which a block's explicit direction is stored.
    /// </summary>
    public static readonly object ExplicitKey = typeof(TextDirection);

    /// <summary>
    /// The direction stated by the renderer for a block, if any.
    /// </summary>
    public static FlowDirection? Explicit(Block block) =>
        block.GetData(ExplicitKey) as FlowDirection?;

    /// <summary>
    /// The direction of a block's own content: none for a code block, the
    /// first strong directional character of a leaf block's inlines or a
    /// details block's summary, else the first child without an explicit
    /// direction whose content has one.
    /// </summary>
    public static FlowDirection? Detect(Block block) => block switch
    {
        CodeBlock => null,
        LeafBlock { Inline: { } inline } => Detect(inline),
        DetailsBlock details when
            (details.SummaryInline is { } summary ? Detect(summary) : Detect(details.Summary)) is { } direction
            => direction,
        ContainerBlock container => container
            .Where(child => !Explicit(child).HasValue)
            .Select(child => Detect(child))
            .FirstOrDefault(direction => direction.HasValue),
        _ => null,
    };

    /// <summary>
    /// The direction of an inline's own content.
    /// </summary>
    public static FlowDirection? Detect(Inline? inline)
    {
        while (inline is not null)
        {
            var direction = inline switch
            {
                LiteralInline { Content: var content } => Detect(content.AsSpan()),
                HtmlEntityInline { Transcoded: var transcoded } => Detect(transcoded.AsSpan()),
                LinkInline { IsImage: true } => null,
                ContainerInline container => Detect(container.FirstChild),
                _ => null,
            };
            if (direction is not null)
            {
                return direction;
            }

            inline = inline.NextSibling;
        }

        return null;
    }

    /// <summary>
    /// The direction of a text: the level of its first character of strong
    /// directionality, following the bidirectional algorithm's rules P2 and P3,
    /// with isolates skipped.
    /// </summary>
    public static FlowDirection? Detect(ReadOnlySpan<char> text)
    {
        var isolateDepth = 0;
        for (var i = 0; i < text.Length;)
        {
            var codepoint = Codepoint.ReadAt(text, i, out var charsConsumed);
            i += charsConsumed;

            switch (codepoint.BiDiClass)
            {
                case BidiClass.LeftToRightIsolate:
                case BidiClass.RightToLeftIsolate:
                case BidiClass.FirstStrongIsolate:
                    // Text inside an isolate is skipped for direction. The depth counts nesting so
                    // that only characters at the outer level decide.
                    isolateDepth++;
                    break;

                case BidiClass.PopDirectionalIsolate:
                    // A pop with no isolate open to match it is ignored, so the depth never goes
                    // below zero.
                    if (isolateDepth > 0)
                    {
                        isolateDepth--;
                    }
                    break;

                case BidiClass.LeftToRight when isolateDepth == 0:
                    return FlowDirection.LeftToRight;

                // Arabic letters are a separate bidirectional class, but they count as strongly
                // right-to-left.
                case BidiClass.RightToLeft or BidiClass.ArabicLetter when isolateDepth == 0:
                    return FlowDirection.RightToLeft;
            }
        }

        return null;
    }

    /// <summary>
    /// Whether the text contains any strong right-to-left character.
    /// </summary>
    public static bool HasRightToLeft(ReadOnlySpan<char> text)
    {
        for (var i = 0; i < text.Length;)
        {
            var codepoint = Codepoint.ReadAt(text, i, out var charsConsumed);
            i += charsConsumed;

            if (codepoint.BiDiClass is BidiClass.RightToLeft or BidiClass.ArabicLetter)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The direction of a block's own box: a code block is inherently
    /// left-to-right, everything else resolves from its parsed text when
    /// <paramref name="detect"/> is set.
    /// </summary>
    public static FlowDirection? Of(Block block, bool detect) =>
        Explicit(block) ??
        (block is CodeBlock ? FlowDirection.LeftToRight : (FlowDirection?)null) ??
        (detect ? Detect(block) : null);

    /// <summary>
    /// The direction of the nearest block, starting at <paramref name="block"/>
    /// and going up to the document, that has one; list items, table rows and
    /// table cells are skipped.
    /// </summary>
    public static FlowDirection? Resolve(Block block, bool detect)
    {
        // The walk stops before the document itself, so the document never supplies a direction.
        for (var container = block; container is not null and not MarkdownDocument; container = container.Parent)
        {
            // List items and table parts are passed over and never supply a direction; the walk
            // goes on up to their list or table.
            if (container is ListItemBlock or TableRow or TableCell)
            {
                continue;
            }

            if (Of(container, detect) is { } direction)
            {
                return direction;
            }
        }

        return null;
    }

    /// <summary>
    /// The direction a block inside a list item or a table cell is laid out in:
    /// the resolved direction of its list, or of its table when the cell's
    /// column has no explicit alignment.
    /// </summary>
    public static FlowDirection? OfLayout(Block block, bool detect)
    {
        switch (block.Parent)
        {
            case ListItemBlock { Parent: ListBlock list }:
                return Resolve(list, detect);

            case TableCell { Parent: TableRow { Parent: Table table } row } cell:
                var column = Column(row, cell);

                // A cell whose column has an explicit alignment gets no layout direction, so the
                // alignment stays in control. A cell past the declared columns counts as
                // unaligned.
                return column >= table.ColumnDefinitions.Count ||
                    table.ColumnDefinitions[column].Alignment is null
                        ? Resolve(table, detect)
                        : null;
        }

        return null;
    }

    private static int Column(TableRow row, TableCell cell)
    {
        var column = 0;
        foreach (var other in row)
        {
            if (ReferenceEquals(other, cell))
            {
                break;
            }

            // Spans are added together, so the index is the grid column where the cell starts, not
            // its position in the row.
            column += ((TableCell)other).ColumnSpan;
        }

        return column;
    }

    private static FlowDirection? Detect(string? text) =>
        text is null ? null : Detect(text.AsSpan());
}
