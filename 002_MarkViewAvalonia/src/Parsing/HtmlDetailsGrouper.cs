using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Markdig.Helpers;
using Markdig.Parsers;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;

namespace MarkView.Avalonia.Parsing;

/// <summary>
/// GitHub renders the raw HTML blocks that frame a <c>&lt;details&gt;</c> element as part of
/// the disclosure rather than as spurious document content. Markdig parses those frames as
/// stray blocks. This pass folds them into <see cref="DetailsBlock"/> containers; only
/// <see cref="HtmlBlock"/> instances of type 6 or 7 are split.
/// </summary>
internal static partial class HtmlDetailsGrouper
{
    [GeneratedRegex(
        @"<!--.*?-->|<details(?<attributes>\s[^>]*)?>|</details\s*>|" +
        @"<summary(?:\s[^>]*)?>(?<summary>.*?)</summary\s*>",
        RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex TagRegex();

    [GeneratedRegex("(?<name>[^\\s\"'>/=]+)(?:\\s*=\\s*(?:\"[^\"]*\"|'[^']*'|[^\\s\"'=<>`]+))?")]
    private static partial Regex AttributeRegex();

    [GeneratedRegex("<br\\s*/?>", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex LineBreakRegex();

    [GeneratedRegex("<!--.*?-->|</?[a-zA-Z][^>]*>", RegexOptions.Singleline)]
    private static partial Regex MarkupRegex();

    [GeneratedRegex("[ \\t\\r\\n\\f]+")]
    private static partial Regex WhitespaceRegex();

    /// <summary>
    /// Runs the pass, turning the literal content of each disclosure into paragraphs.
    /// </summary>
    public static void Process(MarkdownDocument document) => Process(document, keepHtml: false);

    /// <summary>
    /// Runs the pass over a document or container. When <paramref name="keepHtml"/> is set, the
    /// literal content of each disclosure is kept as HTML blocks rather than turned into paragraphs.
    /// </summary>
    public static void Process(MarkdownDocument document, bool keepHtml) =>
        Process((ContainerBlock)document, keepHtml);

    private static void Process(ContainerBlock container, bool keepHtml)
    {
        Group(container, keepHtml);

        foreach (var child in container)
        {
            if (child is ContainerBlock nested)
            {
                Process(nested, keepHtml);
            }
        }
    }

    private static void Group(ContainerBlock container, bool keepHtml)
    {
        // Containers that produce no HTML block (paragraphs, headings, quotes without a
        // <details>, …) are left untouched. List items do lifting for their own children, which
        // lets a disclosure inside a list keep its block content.
        if (!HasHtmlBlock(container))
        {
            return;
        }

        var children = container.ToArray();
        var tokens = new List<Token>();
        var childTokens = new (int Start, int End)[children.Length];

        for (var index = 0; index < children.Length; index++)
        {
            var start = tokens.Count;
            // Only raw-tag blocks of these two kinds are tokenized; every other child, including
            // other HTML block types, becomes a single Block token, so a tag inside it never pairs
            // with one outside.
            if (children[index] is HtmlBlock { Type: HtmlBlockType.InterruptingBlock or HtmlBlockType.NonInterruptingBlock } block)
            {
                Tokenize(block.Lines.ToString(), tokens);
            }
            else
            {
                tokens.Add(new Token(TokenKind.Block));
            }

            // Each child remembers its token range, so the rebuild can find which tokens came from
            // which block; a child with no tokens gets an empty range.
            childTokens[index] = (start, tokens.Count);
        }

        // Tags are paired across all children of this container, so an opening tag in one HTML
        // block can close in a later block with Markdown between them.
        var isDetailsTag = Match(tokens);
        // With no balanced pair the container is left exactly as parsed.
        if (isDetailsTag is null)
        {
            return;
        }

        // The children are added back one by one; an HTML block holding a disclosure boundary
        // is split at its tags.
        container.Clear();
        var stack = new Stack<ContainerBlock>();
        stack.Push(container);

        for (var index = 0; index < children.Length; index++)
        {
            var (start, end) = childTokens[index];
            // A block with no balanced tag, and no summary while inside a disclosure, is
            // reattached whole to the innermost open container.
            if (!IsSplit(tokens, isDetailsTag, start, end, stack.Count > 1))
            {
                stack.Peek().Add(children[index]);
                continue;
            }

            var html = (HtmlBlock)children[index];
            var pending = new StringBuilder();
            for (var token = start; token < end; token++)
            {
                switch (tokens[token])
                {
                    // Text gathered before the tag is flushed first so it lands in the outer
                    // container, not in the new disclosure.
                    case { Kind: TokenKind.Open } open when isDetailsTag[token]:
                        Flush(stack.Peek(), html, pending, keepHtml);
                        var details = new DetailsBlock
                        {
                            StartsExpanded = open.Expanded,
                            Span = html.Span,
                            Line = html.Line,
                            Column = html.Column,
                        };

                        stack.Peek().Add(details);
                        stack.Push(details);
                        break;

                    case { Kind: TokenKind.Close } when isDetailsTag[token]:
                        Flush(stack.Peek(), html, pending, keepHtml);
                        // Matching guarantees this pop never removes the root container, since
                        // every marked close follows its marked open.
                        var detailsBlock = stack.Pop();
                        // The disclosure's span is stretched from its opening block to the end of
                        // the block holding its closing tag.
                        detailsBlock.Span = new SourceSpan(detailsBlock.Span.Start, html.Span.End);
                        break;

                    // Only the first summary of a disclosure becomes its title; later ones, or one
                    // outside any disclosure, fall through as literal text.
                    case { Kind: TokenKind.Summary } summary when stack.Peek() is DetailsBlock { Summary: null } currentBlock:
                        Flush(currentBlock, html, pending, keepHtml);
                        currentBlock.Summary = ToPlainText(summary.Value);
                        currentBlock.SummaryHtml = summary.Value;
                        break;

                    default:
                        // Comments, unmatched tags and plain text are kept as raw text for the
                        // next flush.
                        pending.Append(tokens[token].Raw);
                        break;
                }
            }

            // Text after the last tag in the block goes to whatever container is innermost once
            // the block ends.
            Flush(stack.Peek(), html, pending, keepHtml);
        }
    }

    /// <summary>
    /// Whether the container holds any HTML block. Only such containers are rewritten.
    /// </summary>
    private static bool HasHtmlBlock(ContainerBlock container)
    {
        foreach (var child in container)
        {
            if (child is HtmlBlock)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Splits one HTML block into tokens, one per comment, <c>&lt;details&gt;</c> or
    /// <c>&lt;summary&gt;</c> tag and one per run of text between them.
    /// </summary>
    private static void Tokenize(string html, List<Token> tokens)
    {
        var position = 0;
        foreach (Match tag in TagRegex().Matches(html))
        {
            if (tag.Index > position)
            {
                // Text between tags becomes its own token, so two adjacent tags give no empty
                // token.
                tokens.Add(new Token(TokenKind.Text, html[position..tag.Index]));
            }

            position = tag.Index + tag.Length;

            var raw = tag.Value;
            if (raw.StartsWith("<!--", StringComparison.Ordinal))
            {
                // Comments are matched by the tag pattern only so a tag inside a comment is not
                // seen; the comment itself stays text.
                tokens.Add(new Token(TokenKind.Text, raw));
            }
            else if (raw[1] == '/')
            {
                tokens.Add(new Token(TokenKind.Close, raw));
            }
            else if (tag.Groups["summary"].Success)
            {
                tokens.Add(new Token(TokenKind.Summary, raw, tag.Groups["summary"].Value));
            }
            else
            {
                tokens.Add(new Token(TokenKind.Open, raw, Expanded: HasOpenAttribute(tag.Groups["attributes"].Value)));
            }
        }

        if (position < html.Length)
        {
            tokens.Add(new Token(TokenKind.Text, html[position..]));
        }
    }

    /// <summary>
    /// Whether an opening tag carries the boolean <c>open</c> attribute, starting the disclosure
    /// expanded just like a bare <c>&lt;details open&gt;</c>. An attribute whose value happens
    /// to be <c>open</c> does not count.
    /// </summary>
    private static bool HasOpenAttribute(string attributes)
    {
        foreach (Match attribute in AttributeRegex().Matches(attributes))
        {
            // Only attribute names are compared, case-insensitively; in open="no" the name is
            // still open, so it counts as expanded.
            if (attribute.Groups["name"].Value.Equals("open", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Marks every <c>&lt;details&gt;</c> open or close tag that balances within the container,
    /// or returns <see langword="null"/> when none does. Unmatched tags stay literal.
    /// </summary>
    private static bool[]? Match(List<Token> tokens)
    {
        bool[]? matched = null;
        var stack = new Stack<int>();

        for (var index = 0; index < tokens.Count; index++)
        {
            switch (tokens[index].Kind)
            {
                case TokenKind.Open:
                    stack.Push(index);
                    break;

                // A close with no pending open is skipped and stays unmarked; opens still on the
                // stack at the end stay unmarked too.
                case TokenKind.Close when stack.TryPop(out var open):
                    // The array is made only on the first pair, so a null result means no pair at
                    // all.
                    matched ??= new bool[tokens.Count];
                    matched[open] = matched[index] = true;
                    break;
            }
        }

        return matched;
    }

    /// <summary>
    /// Whether a block has to be split: it holds a balanced <c>&lt;details&gt;</c> or
    /// <c>&lt;/details&gt;</c> tag, or a summary while a disclosure is open.
    /// </summary>
    private static bool IsSplit(List<Token> tokens, bool[] matched, int start, int end, bool insideDetails)
    {
        for (var index = start; index < end; index++)
        {
            if (matched[index])
            {
                return true;
            }

            if (insideDetails && tokens[index].Kind == TokenKind.Summary)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Appends the accumulated literal text to the current target and resets it. In plain-text
    /// mode the text becomes a paragraph; in keep-HTML mode it is re-emitted as an HTML block.
    /// </summary>
    private static void Flush(ContainerBlock target, HtmlBlock html, StringBuilder pending, bool keepHtml)
    {
        var text = pending.ToString();
        pending.Clear();
        // Text that is only whitespace, such as line endings between tags, produces no block.
        if (string.IsNullOrWhiteSpace(text))
        {
            return;
        }

        // Text outside any disclosure, or any text in keep-HTML mode, is re-emitted as an HTML
        // block of the original type.
        if (target is DetailsBlock && !keepHtml)
        {
            // GitHub renders the HTML content as Markdown, so plain text becomes a paragraph,
            // with line breaks kept as intended.
            if (ToParagraph(text) is { } paragraph)
            {
                paragraph.Span = html.Span;
                paragraph.Line = html.Line;
                paragraph.Column = html.Column;
                target.Add(paragraph);
            }

            return;
        }

        target.Add(new HtmlBlock(null!)
        {
            Type = html.Type,
            Lines = new StringLineGroup(text.Trim('\r', '\n')),
            Span = html.Span,
            Line = html.Line,
            Column = html.Column,
        });
    }

    /// <summary>
    /// Builds a paragraph from HTML content, keeping line breaks, or <see langword="null"/> when
    /// the text is empty. GitHub renders <c>&lt;br&gt;</c> as a line break rather than text.
    /// </summary>
    private static ParagraphBlock? ToParagraph(string html)
    {
        // Each line-break tag splits a line; "a<br>b<br/>" gives parts "a", "b" and an empty
        // string.
        var parts = LineBreakRegex().Split(html).Select(ToPlainText).ToList();

        var first = parts.FindIndex(line => line.Length > 0);
        if (first < 0)
        {
            return null;
        }

        var last = parts.FindLastIndex(line => line.Length > 0);
        var inline = new ContainerInline();
        // Empty parts at either end are dropped, but empty parts in the middle still add a break,
        // so "a<br><br>b" keeps two breaks.
        for (var index = first; index <= last; index++)
        {
            if (index > first)
            {
                inline.AppendChild(new LineBreakInline { IsHard = true });
            }

            if (parts[index].Length > 0)
            {
                inline.AppendChild(new LiteralInline(parts[index]));
            }
        }

        return new ParagraphBlock { Inline = inline };
    }

    /// <summary>
    /// Removes the tags, collapses whitespace and resolves character references.
    /// </summary>
    private static string ToPlainText(string html) =>
        WebUtility.HtmlDecode(WhitespaceRegex().Replace(MarkupRegex().Replace(html, string.Empty), " ").Trim(' '));

    private readonly record struct Token(TokenKind Kind, string Raw = "", string Value = "", bool Expanded = false);

    private enum TokenKind { Block, Open, Close, Summary, Text }
}
