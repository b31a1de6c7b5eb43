/*
 * Turns a small subset of raw HTML in a parsed Markdig document into ordinary blocks. Process
 * first walks every container, converting HTML inside leaf inlines and details summaries. It then
 * regroups each container: block-level HTML is split into tokens, and div tags are paired across
 * the whole container. The container is rebuilt so that paired divs with align or dir become
 * HtmlAlignedBlock wrappers, p and h1 to h6 become paragraphs and headings, and hr becomes a
 * thematic break. Remaining markup and text collect as inline content; HtmlTag and HtmlToken
 * supply the regex tokenizing.
 */
using global::Avalonia.Media;
using Markdig.Parsers;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;
using MarkView.Avalonia.Rendering;
using MarkView.Avalonia.Rendering.Blocks;

namespace MarkView.Avalonia.Parsing;

internal static class HtmlSubsetGrouper
{
    public static void Process(MarkdownDocument document)
    {
        ProcessInlines(document);
        ProcessBlocks(document);
    }

    private static void ProcessInlines(ContainerBlock container)
    {
        // A details block keeps its summary as raw HTML, which is built into inlines here,
        // separately from its child blocks.
        if (container is DetailsBlock details && details.SummaryHtml is { } rawSummary)
            details.SummaryInline = HtmlInlineBuilder.Build(rawSummary);

        foreach (var block in container)
        {
            if (block is LeafBlock { Inline: { } inlines })
            {
                HtmlInlineBuilder.Process(inlines);
            }
            else if (block is ContainerBlock child)
            {
                ProcessInlines(child);
            }
        }
    }

    private static void ProcessBlocks(ContainerBlock container)
    {
        // Grouping runs before the loop, so the recursion visits the rebuilt children, including
        // any new aligned wrappers.
        Group(container);
        foreach (var block in container)
        {
            if (block is ContainerBlock child)
                ProcessBlocks(child);
        }
    }

    /// <summary>
    /// Only HTML blocks of these two Markdig types are regrouped; other HTML block kinds stay as
    /// they are.
    /// </summary>
    private static bool IsSubsetHtml(Block block) =>
        block is HtmlBlock { Type: HtmlBlockType.InterruptingBlock or HtmlBlockType.NonInterruptingBlock };

    private static void Group(ContainerBlock container)
    {
        // Containers without such HTML keep their children and skip the clear-and-rebuild below.
        if (!container.Any(IsSubsetHtml))
            return;

        var tokens = new List<Token>();
        foreach (var block in container)
        {
            if (IsSubsetHtml(block))
                Tokenize((HtmlBlock)block, tokens);
            else
                tokens.Add(new Token(TokenKind.Block, block));
        }

        // Pairing runs over the whole container's token list, so a div opened in one HTML block
        // and closed in a later one wraps the Markdown blocks between them.
        var matched = MatchDivs(tokens);
        // Every original child is now held in tokens and is re-added below in its original order.
        container.Clear();

        var stack = new Stack<Frame>();
        stack.Push(new Frame(container, null));
        var content = new List<HtmlToken>();
        // Tag of the p or heading currently open; pending inline tokens become that kind of block
        // when flushed.
        HtmlTag? leaf = null;

        for (var index = 0; index < tokens.Count; index++)
        {
            var token = tokens[index];
            if (token.Kind == TokenKind.Inline)
            {
                content.Add(token.Html);
                continue;
            }

            // Any token but a stray leaf end closes the pending run. In '<h2>Hi</p></h2>' the </p>
            // flushes nothing and is then dropped, while </h2> flushes 'Hi' as a level-2 heading.
            // End tokens also flush, so text never runs across separate HTML blocks.
            if (token.Kind != TokenKind.LeafEnd || token.Html.Tag!.Name == leaf?.Name)
            {
                Flush(stack.Peek().Target, token.Block, leaf, content);
                leaf = null;
            }

            switch (token.Kind)
            {
                case TokenKind.Block:
                {
                    stack.Peek().Target.Add(token.Block);
                    break;
                }
                // Unpaired div tags match no case and are dropped. A paired div without a
                // recognised align or dir pushes a frame that keeps the current target, so popping
                // it only removes the frame.
                case TokenKind.DivStart when matched[index]:
                {
                    var tag = token.Html.Tag!;
                    var aligned = Alignment(tag) is not null || Direction(tag) is not null
                        ? Add(stack.Peek().Target, Directed(new HtmlAlignedBlock(Alignment(tag)), tag), token.Block)
                        : null;
                    stack.Push(new Frame(aligned ?? stack.Peek().Target, aligned));
                    break;
                }
                case TokenKind.DivEnd when matched[index]:
                {
                    // The wrapper's span is widened to end at the HTML block holding the closing
                    // tag.
                    var aligned = stack.Pop().Aligned;
                    if (aligned is not null)
                        aligned.Span = new SourceSpan(aligned.Span.Start, token.Block.Span.End);
                    break;
                }
                // Content seen before this tag has already been flushed above, under the previous
                // leaf if one was open.
                case TokenKind.LeafStart:
                    leaf = token.Html.Tag;
                    break;
                case TokenKind.Rule:
                    Add(stack.Peek().Target, new ThematicBreakBlock(null), token.Block);
                    break;
            }
        }
    }

    private static void Tokenize(HtmlBlock html, List<Token> tokens)
    {
        foreach (var token in HtmlToken.Tokenize(html.Lines.ToString()))
        {
            var kind = token.Tag switch
            {
                { Name: "div", IsEnd: false } => TokenKind.DivStart,
                { Name: "div", IsEnd: true } => TokenKind.DivEnd,
                { IsEnd: false } tag when IsLeaf(tag) => TokenKind.LeafStart,
                { IsEnd: true } tag when IsLeaf(tag) => TokenKind.LeafEnd,
                { Name: "hr", IsEnd: false } => TokenKind.Rule,
                _ => TokenKind.Inline
            };
            tokens.Add(new Token(kind, html, token));
        }

        // End marks the boundary of each HTML block so Group flushes pending text there.
        tokens.Add(new Token(TokenKind.End, html));
    }

    private static bool IsLeaf(HtmlTag tag) => tag.Name == "p" || HeadingLevel(tag) > 0;

    /// <summary>
    /// Only two-character names of 'h' plus 1 to 6 count: 'h3' gives 3, while 'h7' and 'hr' give 0.
    /// </summary>
    private static int HeadingLevel(HtmlTag tag) => tag.Name is [ 'h', var digit ] && digit is >= '1' and <= '6' ? digit - '0' : 0;

    /// <summary>
    /// Case and surrounding spaces are ignored, so ' Center ' gives Center; a missing or
    /// unrecognised value gives null.
    /// </summary>
    private static HtmlAlignment? Alignment(HtmlTag tag) => tag.Attribute("align")?.Trim().ToLowerInvariant() switch
    {
        "left" => HtmlAlignment.Left,
        "center" => HtmlAlignment.Center,
        "right" => HtmlAlignment.Right,
        "justify" => HtmlAlignment.Justify,
        _ => null
    };

    private static FlowDirection? Direction(HtmlTag tag) => tag.Attribute("dir")?.Trim().ToLowerInvariant() switch
    {
        "ltr" => FlowDirection.LeftToRight,
        "rtl" => FlowDirection.RightToLeft,
        _ => null
    };

    private static T Directed<T>(T block, HtmlTag tag) where T : Block
    {
        // Direction is stored as block data only when dir is ltr or rtl.
        if (Direction(tag) is { } direction)
            block.SetData(TextDirection.ExplicitKey, direction);
        return block;
    }

    /// <summary>
    /// Pairs div tags with a stack: each end claims the nearest unclaimed start, so kinds start,
    /// start, end give [false, true, true]. Ends with no open start and leftover starts stay false.
    /// </summary>
    private static bool[] MatchDivs(List<Token> tokens)
    {
        var result = new bool[tokens.Count];
        var divs = new Stack<int>();
        for (var index = 0; index < tokens.Count; index++)
        {
            if (tokens[index].Kind == TokenKind.DivStart)
                divs.Push(index);
            else if (tokens[index].Kind == TokenKind.DivEnd && divs.TryPop(out var start))
                result[start] = result[index] = true;
        }

        return result;
    }

    private static void Flush(ContainerBlock target, Block source, HtmlTag? leaf, List<HtmlToken> pending)
    {
        // Pending is cleared even when nothing is built, so the next run starts empty.
        var inlines = HtmlInlineBuilder.Build(pending);
        pending.Clear();
        if (inlines is null)
            return;

        // Text with no open leaf, or under p, becomes a paragraph.
        LeafBlock block = leaf is not null && HeadingLevel(leaf) is > 0 and var level
            ? new HeadingBlock(null) { Level = level, HeaderChar = '#' }
            : new ParagraphBlock();
        block.Inline = inlines;
        if (leaf is not null)
        {
            // Alignment on the leaf wraps it in its own aligned block, while dir goes on the
            // paragraph or heading itself.
            if (Alignment(leaf) is { } alignment)
                target = Add(target, new HtmlAlignedBlock(alignment), source);
            Directed(block, leaf);
        }
        Add(target, block, source);
    }

    private static T Add<T>(ContainerBlock target, T block, Block source) where T : Block
    {
        // Positions are copied from the originating block so synthesized blocks map back to the
        // source text.
        block.Span = source.Span;
        block.Line = source.Line;
        block.Column = source.Column;
        target.Add(block);
        return block;
    }

    /// <summary>
    /// Block is the original block or the HTML block a tag came from; Html is left default for
    /// Block and End tokens.
    /// </summary>
    private readonly record struct Token(TokenKind Kind, Block Block, HtmlToken Html = default);

    /// <summary>
    /// Target receives new children; Aligned is the wrapper this div created, or null when it
    /// created none.
    /// </summary>
    private readonly record struct Frame(ContainerBlock Target, HtmlAlignedBlock? Aligned);

    private enum TokenKind
    {
        Block,
        Inline,
        DivStart,
        DivEnd,
        LeafStart,
        LeafEnd,
        Rule,
        End
    }
}

internal sealed partial class HtmlTag
{
    /// <summary>
    /// Attributes outside this list are discarded during parsing.
    /// </summary>
    private static readonly string[] AllowedAttributes = ["href", "src", "alt", "title", "width", "height", "align", "dir"];

    internal const string Pattern = @"<(?<end>/)?(?<name>[a-zA-Z][a-zA-Z0-9-]*)(?<attributes>(?:\s+[^\s""'>/=]+(?:\s*=\s*(?:""[^""]*""|'[^']*'|[^\s""'=<>`]+))?)*)\s*(?<self>/)?>";
    private readonly Dictionary<string, string> _attributes;

    [System.Text.RegularExpressions.GeneratedRegex($"^{Pattern}$", System.Text.RegularExpressions.RegexOptions.CultureInvariant)]
    private static partial System.Text.RegularExpressions.Regex TagRegex();

    [System.Text.RegularExpressions.GeneratedRegex(@"(?<name>[^\s""'>/=]+)(?:\s*=\s*(?:""(?<value>[^""]*)""|'(?<value>[^']*)'|(?<value>[^\s""'=<>`]+)))?", System.Text.RegularExpressions.RegexOptions.CultureInvariant)]
    private static partial System.Text.RegularExpressions.Regex AttributeRegex();

    private HtmlTag(string name, bool isEnd, bool isSelfClosing, Dictionary<string, string> attributes)
    {
        Name = name;
        IsEnd = isEnd;
        IsSelfClosing = isSelfClosing;
        _attributes = attributes;
    }

    public string Name { get; }
    public bool IsEnd { get; }
    public bool IsSelfClosing { get; }

    /// <summary>
    /// Returns null when the attribute was absent or filtered out.
    /// </summary>
    public string? Attribute(string name) => _attributes.GetValueOrDefault(name);

    public static HtmlTag? Parse(string tag)
    {
        var match = TagRegex().Match(tag);
        // The anchored regex accepts only a string that is exactly one tag.
        return match is { Success: true } ? FromMatch(match) : null;
    }

    internal static HtmlTag FromMatch(System.Text.RegularExpressions.Match match)
    {
        var attributes = new Dictionary<string, string>(StringComparer.Ordinal);
        // Names are lowercased and values HTML-decoded; a valueless attribute is stored as empty,
        // and for duplicates the first occurrence wins.
        foreach (System.Text.RegularExpressions.Match attribute in AttributeRegex().Matches(match.Groups["attributes"].Value))
        {
            var name = attribute.Groups["name"].Value.ToLowerInvariant();
            if (AllowedAttributes.Contains(name))
                attributes.TryAdd(name, System.Net.WebUtility.HtmlDecode(attribute.Groups["value"].Value));
        }

        return new HtmlTag(match.Groups["name"].Value.ToLowerInvariant(), match.Groups["end"].Success, match.Groups["self"].Success, attributes);
    }
}

internal readonly partial record struct HtmlToken(string Raw, HtmlTag? Tag)
{
    /// <summary>
    /// Comments are matched so Tokenize can skip them; Singleline lets a comment span lines.
    /// </summary>
    [System.Text.RegularExpressions.GeneratedRegex(@"<!--.*?-->|<(?<end>/)?(?<name>[a-zA-Z][a-zA-Z0-9-]*)(?<attributes>(?:\s+[^\s""'>/=]+(?:\s*=\s*(?:""[^""]*""|'[^']*'|[^\s""'=<>`]+))?)*)\s*(?<self>/)?>", System.Text.RegularExpressions.RegexOptions.CultureInvariant | System.Text.RegularExpressions.RegexOptions.Singleline)]
    private static partial System.Text.RegularExpressions.Regex MarkupRegex();

    [System.Text.RegularExpressions.GeneratedRegex(@"[ \t\r\n\f]+")]
    private static partial System.Text.RegularExpressions.Regex WhitespaceRegex();

    /// <summary>
    /// Runs of HTML whitespace collapse to one space before decoding, so "a\n  b&amp;amp;c" gives
    /// "a b&amp;c".
    /// </summary>
    public string Text => System.Net.WebUtility.HtmlDecode(WhitespaceRegex().Replace(Raw, " "));

    public static List<HtmlToken> Tokenize(string html)
    {
        var tokens = new List<HtmlToken>();
        var position = 0;

        foreach (System.Text.RegularExpressions.Match match in MarkupRegex().Matches(html))
        {
            // Text between markup matches becomes a tag-less token.
            if (match.Index > position)
                tokens.Add(new HtmlToken(html[position..match.Index], null));

            position = match.Index + match.Length;
            // Comment matches have no name group, so they advance the position but add no token.
            if (match.Groups["name"].Success)
                tokens.Add(new HtmlToken(match.Value, HtmlTag.FromMatch(match)));
        }

        if (position < html.Length)
            tokens.Add(new HtmlToken(html[position..], null));

        return tokens;
    }
}
