using Markdig.Parsers;
using Markdig.Syntax;

namespace MarkView.Avalonia.Parsing;

/// <summary>
/// Opens a thinking block on a line that is one of its opening tags (<c>&lt;think&gt;</c>) and closes
/// it on the matching closing tag line; the lines between are Markdown.
/// </summary>
internal sealed class ThinkingBlockParser : BlockParser
{
    private readonly IReadOnlyList<string> _tagNames;

    public ThinkingBlockParser(IReadOnlyList<string> tagNames)
    {
        _tagNames = tagNames;
        OpeningCharacters = ['<'];
    }

    public override BlockState TryOpen(BlockProcessor processor)
    {
        if (processor.IsCodeIndent) return BlockState.None;
        var line = processor.Line.ToString().Trim();
        foreach (var name in _tagNames)
        {
            var open = $"<{name}>";
            if (!line.StartsWith(open, StringComparison.OrdinalIgnoreCase)) continue;
            var rest = line[open.Length..].Trim();
            var closes = rest.EndsWith($"</{name}>", StringComparison.OrdinalIgnoreCase);
            // Only a tag alone on its line, or opening and closing on it, starts a block.
            if (rest.Length > 0 && !closes) return BlockState.None;
            processor.NewBlocks.Push(new ThinkingBlock(this)
            {
                TagName = name,
                HasClosingTag = closes,
                ClosesBeforeNextLine = closes,
                Span = new SourceSpan(processor.Start, processor.Line.End),
                Line = processor.LineIndex,
                Column = processor.Column
            });
            return BlockState.ContinueDiscard;
        }

        return BlockState.None;
    }

    public override BlockState TryContinue(BlockProcessor processor, Block block)
    {
        var thinking = (ThinkingBlock)block;
        if (thinking.ClosesBeforeNextLine) return BlockState.Break;
        if (!processor.Line.ToString().Trim().Equals($"</{thinking.TagName}>", StringComparison.OrdinalIgnoreCase))
            return BlockState.Continue;
        thinking.HasClosingTag = true;
        block.UpdateSpanEnd(processor.Line.End);
        return BlockState.BreakDiscard;
    }
}
