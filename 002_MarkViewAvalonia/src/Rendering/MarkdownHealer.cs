using System.Collections.Generic;
using System.Linq;
using System.Text;
using Markdig;
using Markdig.Extensions.Mathematics;
using Markdig.Helpers;
using Markdig.Syntax;

namespace MarkView.Avalonia.Rendering;

/// <summary>
/// Appends closers for the syntax still open at the end of a streamed tail slice, so that the
/// slice parses the way it will once it is finished. It closes inline code spans, emphasis,
/// strikethrough, bracket-math groups, and inline link destinations and titles. Link labels,
/// dollar math, and autolinks or raw tags whose '>' has not arrived get no closer.
/// </summary>
internal static class MarkdownHealer
{
    /// <summary>
    /// Matched by full type name rather than by type, so renaming or moving that extension silently
    /// stops bracket math from being healed.
    /// </summary>
    private const string BracketMathExtensionName = "MarkView.Avalonia.Math.Parsing.BracketMathExtension";

    /// <param name="text">The whole source; everything before <paramref name="tailStart"/> is stable.</param>
    /// <param name="tailStart">Where the independently parsed tail begins, on a block boundary.</param>
    /// <returns>
    /// The text with its closers inserted after its last non-whitespace character, or
    /// <paramref name="text"/> itself when nothing is open.
    /// </returns>
    internal static string Heal(string text, int tailStart, HealingOptions options)
    {
        System.ArgumentOutOfRangeException.ThrowIfNegative(tailStart);

        // Closers go before any trailing whitespace, so they stay on the last line.
        int end = text.Length;
        while (end > tailStart && IsWhitespace(text[end - 1])) end--;

        // A last line such as "***" or "- __" may still become a thematic break, list item or
        // setext underline. Closing it would change which block it parses as.
        if (EndsWithDelimiterOnlyLine(text, tailStart, end))
        {
            return text;
        }

        // A tail that ends in an odd run of backslashes ends in an escape and is left alone.
        if ((end - RunStart(text, tailStart, end, '\\')) % 2 == 1)
        {
            return text;
        }

        // The stack of open syntax, innermost last. Count means delimiters to append: zero for
        // '[', the open parenthesis depth for ')', and 1 or 2 for '\\' to pick ')' or ']'.
        var open = new List<(char Token, int Count)>();
        for (int i = tailStart; i < end;)
        {
            char c = text[i];
            if (options.BracketMath && c == '\\' && (text[i + 1] == '(' || text[i + 1] == '[') && i + 2 < end)
            {
                // A \( or \[ group that has no closer yet is closed, and the scan ends there.
                bool display = text[i + 1] == '(';
                int found = BracketMathEnd(text, i + 2, end, display ? ')' : ']');
                if (found == -1)
                {
                    // Count 1 writes "\)" and count 2 writes "\]"; see WriteClosers.
                    open.Add(('\\', display ? 1 : 2));
                    break;
                }

                i = found;
            }
            else if (c == '\\')
            {
                // An escape: the backslash and the character it escapes are skipped together.
                i += 2;
            }
            else if (c == '`')
            {
                // Only a later run of the same width closes an inline code span.
                int after = RunEnd(text, i, end, '`');
                // Example: "a *b `c" opens '*' then this one-wide span, so it heals to "a *b
                // `c`*". The closers come out innermost first.
                int width = after - i;
                if (ClosingRunEnd(text, after, end, '`', width) is int close)
                {
                    i = close;
                }
                else if (text[end - 1] == '`')
                {
                    // The tail ends in a backtick run, which may still grow; nothing is closed.
                    i = after;
                }
                else
                {
                    // The span is closed with a run of its own width and the scan ends.
                    open.Add(('`', width));
                    break;
                }
            }
            else if (c == '$'
                && options.Math)
            {
                // A run of one or two dollars skips to the matching run when there is one;
                // otherwise the run is passed over and gets no closer.
                int after = RunEnd(text, i, end, '$');
                // Runs of three or more dollars are never searched for a match; they are stepped
                // over.
                bool couplet = after - i <= 2;
                i = couplet && ClosingRunEnd(text, after, end, '$', after - i) is int close
                    ? close
                    : after;
            }
            else if (c is '*' or '_' or '~')
            {
                int after = RunEnd(text, i, end, c);
                int length = after - i;
                // A single '~' or a run of three or more tildes is not strikethrough here and is
                // treated as plain text.
                if (c != '~' || length == 2)
                {
                    // Matched before opened, so one run can close earlier openers and reopen with
                    // its leftover length.
                    var (opens, closes) = Flanking(text, i, after, end, c);
                    if (closes)
                    {
                        length = Close(open, c, length);
                    }

                    if (opens && length > 0)
                    {
                        open.Add((c, length));
                    }
                }

                i = after;
            }
            else if (c == '<' && i + 1 < end && IsTagStart(text[i + 1]))
            {
                // An autolink or raw tag is skipped whole once its '>' has arrived; until then
                // the scan ends here.
                int close = text.IndexOf('>', i + 1, end - i - 1);
                // Nothing after an unfinished '<' is scanned, so openers after it get no closers.
                if (close == -1)
                {
                    break;
                }

                i = close + 1;
            }
            else if (c == '[')
            {
                // A link label opener; it appends no closer of its own.
                open.Add(('[', 0));
                i++;
            }
            else if (c == ']')
            {
                int opened = open.FindLastIndex(entry => entry.Token == '[');
                // A ']' with no open label is plain text.
                if (opened == -1)
                {
                    i++;
                }
                else if (i + 1 < end && text[i + 1] == '(')
                {
                    // An inline link: whatever was opened inside the label is dropped, and an
                    // unfinished destination is closed with its parentheses and, when a title
                    // is still open, that title's quote.
                    open.RemoveRange(opened, open.Count - opened);
                    int stop = AddressEnd(text, i + 2, end, out int depth, out char quote);
                    if (stop == -1)
                    {
                        // Example: "[a](b(c" is still two deep and gets "))".
                        open.Add((')', depth));
                        if (quote == '\0')
                        {
                            break;
                        }

                        // A title is still open.
                        open.Add((quote, 1));
                        break;
                    }

                    i = stop;
                }
                else
                {
                    // Only the label opener goes. Emphasis opened inside the brackets stays open
                    // and is still closed.
                    open.RemoveAt(opened);
                    i++;
                }
            }
            else
            {
                i++;
            }
        }

        var closers = new StringBuilder();
        WriteClosers(closers, open);

        // Inserting at the trimmed end keeps trailing newlines after the closers, so the block
        // structure is unchanged.
        return closers.Length == 0 ? text : text.Insert(end, closers.ToString());
    }

    /// <summary>
    /// The healing a pipeline calls for: dollar math when it holds the mathematics extension,
    /// bracket math when it holds the bracket-math extension.
    /// </summary>
    internal static HealingOptions OptionsFor(MarkdownPipeline pipeline)
    {
        return new HealingOptions(
            pipeline.Extensions.Contains<MathExtension>(),
            pipeline.Extensions.Any(extension => extension.GetType().FullName == BracketMathExtensionName));
    }

    /// <summary>
    /// The innermost last block of the document, or null when the document is empty or more than
    /// whitespace and a single line break follow that block in <paramref name="text"/>.
    /// </summary>
    internal static Block? TailBlock(MarkdownDocument document, string text)
    {
        Block? last = null;
        foreach (Block block in document)
        {
            // With ">=", the later of two blocks that end at the same position wins.
            if (last == null || block.Span.End >= last.Span.End)
            {
                last = block;
            }
        }

        if (last == null)
        {
            return null;
        }

        // Descending to the last child lets a list item's paragraph or a quote's inner block be
        // returned instead of the container.
        while (last is ContainerBlock container && container.LastChild is Block child)
        {
            last = child;
        }

        int lineBreaks = 0;
        // Markdig span ends are inclusive, hence the + 1.
        for (int i = EndOf(last) + 1; i < text.Length; i++)
        {
            char c = text[i];
            if (!IsWhitespace(c))
            {
                return null;
            }

            // A "\r\n" pair counts as one line break.
            if (c == '\n' || (c == '\r' && (i + 1 == text.Length || text[i + 1] != '\n')))
            {
                // A second line break means a blank line follows the block, so the block is
                // already ended.
                if (++lineBreaks > 1)
                {
                    return null;
                }
            }
        }

        return last;
    }

    private static int EndOf(Block block)
    {
        if (block is LeafBlock leaf && leaf.Lines.Count > 0)
        {
            StringLineGroup lines = leaf.Lines;
            // Takes the later of the span end and the last line's end, so text on the final line
            // is not mistaken for trailing content.
            return System.Math.Max(block.Span.End, lines.Lines[lines.Count - 1].Slice.End);
        }

        return block.Span.End;
    }

    private static void WriteClosers(StringBuilder closers, List<(char Token, int Count)> open)
    {
        // Written in reverse so that the innermost construct closes first.
        for (int i = open.Count - 1; i >= 0; i--)
        {
            var (token, count) = open[i];
            if (token == '\\')
            {
                closers.Append('\\').Append(count == 1 ? ')' : ']');
                continue;
            }

            // Link label openers have a count of zero and append nothing.
            closers.Append(token, count);
        }
    }

    /// <summary>
    /// True when the last line of the tail holds, after its container markers (blockquote arrows,
    /// a list marker), nothing but spaces and emphasis delimiters. Such a line may still turn into
    /// a block marker, so no closers are added to it.
    /// </summary>
    private static bool EndsWithDelimiterOnlyLine(string text, int start, int end)
    {
        int lineStart = end;
        while (lineStart > start && text[lineStart - 1] is not ('\n' or '\r'))
            lineStart--;

        int cursor = lineStart;
        while (cursor < end)
        {
            char c = text[cursor];
            // Leading spaces, tabs and '>' quote markers are all stepped over.
            if (c is not (' ' or '\t') and not '>')
                break;

            cursor++;
        }

        int content = cursor;
        if (content < end && text[content] is '+' or '-')
        {
            content++;
        }
        else
        {
            int digits = content;
            while (digits < end && char.IsAsciiDigit(text[digits])) digits++;
            if (digits > content && digits < end && text[digits] is ')' or '.')
                content = digits + 1;
        }

        // A list marker counts only when a space or tab follows it, so "-*" is content, not a
        // marker.
        if (content > cursor && content < end && text[content] is '\t' or ' ')
            cursor = content;

        // A line made only of container markers is not delimiter-only.
        if (cursor == end)
            return false;

        while (cursor < end && text[cursor] is '\t' or ' ' or '*' or '_' or '~')
            cursor++;

        return cursor == end;
    }

    private static int RunEnd(string text, int start, int end, char c)
    {
        int i = start;
        while (i < end && text[i] == c) i++;
        return i;
    }

    /// <summary>
    /// The end of the first run of exactly <paramref name="length"/> <paramref name="c"/>
    /// characters from <paramref name="start"/> on, with runs of other widths stepped over, or
    /// null when there is none.
    /// </summary>
    private static int? ClosingRunEnd(string text, int start, int end, char c, int length)
    {
        int i = start;
        while (i < end)
        {
            if (text[i] != c)
            {
                i++;
                continue;
            }

            int after = RunEnd(text, i, end, c);
            // Only an exact width matches, so "``" is not closed by a lone "`" or by "```".
            if (after - i == length)
                return after;

            i = after;
        }

        return null;
    }

    /// <summary>
    /// The end of the `\)` or `\]` that closes a bracket-math group, or -1 when it has not been
    /// typed yet. A backslash always takes the character after it.
    /// </summary>
    private static int BracketMathEnd(string text, int start, int end, char closer)
    {
        int i = start;
        while (i + 1 < end)
        {
            if (text[i] != '\\')
            {
                i++;
                continue;
            }

            if (text[i + 1] == closer)
                return i + 2;

            // An escaped backslash cannot start the closer, so "\\)" does not end the group.
            i += 2;
        }

        return -1;
    }

    /// <summary>
    /// The end of the `)` that closes an inline link's destination, or -1 when it has not been
    /// typed yet. The scan starts after the `](`. <paramref name="depth"/> is the number of
    /// parentheses still open, and <paramref name="quote"/> the quote of a title that is still
    /// open, or '\0'. A quote opens a title only after whitespace.
    /// </summary>
    private static int AddressEnd(string text, int start, int end, out int depth, out char quote)
    {
        depth = 1;
        quote = '\0';
        int i = start;
        while (i < end)
        {
            char c = text[i];
            if (c == '\\')
            {
                i += 2;
                continue;
            }

            if (quote != '\0')
            {
                if (c == quote)
                    quote = '\0';
            }
            else if (c is '"' or '\'' && IsWhitespace(text[i - 1]))
            {
                quote = c;
            }
            else if (c == '(')
            {
                depth++;
            }
            else if (c == ')')
            {
                depth--;
                if (depth == 0)
                    return i + 1;
            }

            i++;
        }

        return -1;
    }

    private static bool IsTagStart(char c) => char.IsAsciiLetter(c) || c is '/' or '?' or '!';

    /// <summary>
    /// Whether the delimiter run spanning <paramref name="start"/>..<paramref name="runEnd"/>
    /// can open a span (left-flanking) and close one (right-flanking). An underscore run that
    /// flanks both ways only opens after punctuation and only closes before it.
    /// </summary>
    private static (bool Opens, bool Closes) Flanking(string text, int start, int runEnd, int end, char c)
    {
        // The start of the text and the end of the tail count as whitespace, so a run at the very
        // end of the tail is never left-flanking and never opens.
        char before = start > 0 ? text[start - 1] : ' ';
        char after = runEnd < end ? text[runEnd] : ' ';
        bool beforeSpace = char.IsWhiteSpace(before);
        bool afterSpace = char.IsWhiteSpace(after);
        bool beforePunct = IsPunctuation(before);
        bool afterPunct = IsPunctuation(after);
        bool leftFlanking = !afterSpace && (!afterPunct || beforeSpace || beforePunct);
        bool rightFlanking = !beforeSpace && (!beforePunct || afterSpace || afterPunct);

        if (c != '_')
        {
            return (leftFlanking, rightFlanking);
        }

        // Keeps intraword underscores such as snake_case from opening or closing emphasis.
        return (leftFlanking && (!rightFlanking || beforePunct), rightFlanking && (!leftFlanking || afterPunct));
    }

    /// <summary>
    /// Closes the nearest openers of <paramref name="c"/> with up to <paramref name="count"/>
    /// delimiters, dropping every entry opened after them, and returns how many delimiters are
    /// left over.
    /// </summary>
    private static int Close(List<(char Token, int Count)> open, char c, int count)
    {
        int match;
        // Example: with openers ('*',1) then ('_',2), a "***" run closes the '*', drops the '_'
        // and returns 2. That leftover can then reopen as "**".
        while ((match = open.FindLastIndex(entry => entry.Token == c)) != -1 && count > 0)
        {
            int closing = System.Math.Min(open[match].Count, count);
            count -= closing;
            int remaining = open[match].Count - closing;
            // Entries opened after the matched opener cannot outlive it and are discarded rather
            // than closed.
            open.RemoveRange(match + 1, open.Count - match - 1);

            if (remaining == 0)
            {
                open.RemoveAt(match);
            }
            else
            {
                open[match] = (c, remaining);
            }
        }

        return count;
    }

    private static bool IsPunctuation(char c) => char.IsPunctuation(c) || char.IsSymbol(c);

    private static int RunStart(string text, int start, int end, char c)
    {
        int i = end;
        while (i > start && text[i - 1] == c) i--;
        return i;
    }

    private static bool IsWhitespace(char c) => c is ' ' or '\t' or '\n' or '\r';
}
