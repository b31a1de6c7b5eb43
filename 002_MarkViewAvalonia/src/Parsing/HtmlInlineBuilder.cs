/*
 * Turns a flat list of HTML tokens into a tree of Markdig inlines. Build makes two passes that
 * trim spaces at line edges: one from the start of the input and after each br, and one from the
 * end and before each br. It then wraps tags as HtmlInline and text as LiteralInline and hands the
 * container to Process. Process pairs start and end tags with Match, then rebuilds the children on
 * a stack of frames, so paired tags become formatting, link or plain containers and content under
 * script or style is dropped.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Markdig.Syntax.Inlines;

namespace MarkView.Avalonia.Parsing;

internal static partial class HtmlInlineBuilder
{
    /// <summary>
    /// Accepts one to five digits, optionally followed by "px" in any case, with whitespace around
    /// them; for example " 120PX " yields 120, while "50%" or "1.5" fail.
    /// </summary>
    [System.Text.RegularExpressions.GeneratedRegex("^\\s*(?<value>[0-9]{1,5})(?:px)?\\s*$", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant)]
    private static partial Regex PixelsRegex();

    public static ContainerInline? Build(IReadOnlyList<HtmlToken> tokens)
    {
        // Runs parallel to tokens; slots for tag tokens stay null, and the later loops read a slot
        // only when its token has no tag.
        var cleanedText = new string[tokens.Count];
        // Forward pass: leading spaces are dropped at the start, after a br, or after text that
        // already ended in a space; for example "a " followed by " b" becomes "a " and "b". An img
        // counts as visible content, so a space after it is kept.
        var startsLine = true;
        for (var index = 0; index < tokens.Count; index++)
        {
            var tag = tokens[index].Tag;
            if (tag is { IsEnd: false, Name: "br" })
            {
                startsLine = true;
            }
            else if (tag is { IsEnd: false, Name: "img" })
            {
                startsLine = false;
            }
            else if (tag is null)
            {
                var text = tokens[index].Text;
                if (startsLine)
                {
                    text = text.TrimStart(' ');
                }
                if (text.Length > 0)
                {
                    // Empty text leaves the state unchanged, so a blank token does not stop a
                    // later token from being trimmed.
                    startsLine = text[^1] == ' ';
                }
                cleanedText[index] = text;
            }
        }

        // Backward pass, mirroring the first: trailing spaces are dropped at the end of the input
        // and before a br.
        var endsLine = true;
        for (var index = tokens.Count - 1; index >= 0; index--)
        {
            var tag = tokens[index].Tag;
            if (tag is { IsEnd: false, Name: "br" })
            {
                endsLine = true;
            }
            else if (tag is { IsEnd: false, Name: "img" })
            {
                endsLine = false;
            }
            else if (tag is null)
            {
                if (endsLine)
                {
                    cleanedText[index] = cleanedText[index].TrimEnd(' ');
                }
                // Trimming carries back into earlier text only while tokens trim to nothing; for
                // example "a " then " " before a br become "a" and "".
                endsLine &= cleanedText[index].Length == 0;
            }
        }

        var container = new ContainerInline();
        for (var index = 0; index < tokens.Count; index++)
        {
            if (tokens[index].Tag is not null)
            {
                // Tags keep their raw source so Process can parse them again with HtmlTag.Parse.
                container.AppendChild(new HtmlInline(tokens[index].Raw));
            }
            else if (cleanedText[index].Length > 0)
            {
                container.AppendChild(new LiteralInline(cleanedText[index]));
            }
        }

        Process(container);
        // Null when only whitespace literals or empty containers are left; code spans and images
        // count as content.
        return HasContent(container) ? container : null;
    }

    public static ContainerInline? Build(string? html) =>
        Build(HtmlToken.Tokenize(html));

    /// <summary>
    /// Nested containers are processed first. A container whose own children include no HtmlInline
    /// is left untouched.
    /// </summary>
    public static void Process(ContainerInline container)
    {
        var containsHtml = false;
        for (var child = container.FirstChild; child is not null; child = child.NextSibling)
        {
            if (child is ContainerInline nested)
            {
                Process(nested);
            }
            else
            {
                containsHtml |= child is HtmlInline;
            }
        }

        if (!containsHtml)
        {
            return;
        }

        // Snapshots and detaches every child so they can be re-added under new parents; tags stays
        // null for inlines that are not HTML.
        var inlines = container.ToArray();
        var tags = new HtmlTag?[inlines.Length];
        for (var index = 0; index < inlines.Length; index++)
        {
            if (inlines[index] is HtmlInline html)
            {
                tags[index] = HtmlTag.Parse(html.Tag);
            }
            inlines[index].Remove();
        }
        var matched = Match(tags);

        var frames = new Stack<Frame>();
        // The root frame appends into the original container and never drops content.
        frames.Push(new Frame(Tag: null, Target: container, Drops: false));
        for (var index = 0; index < inlines.Length; index++)
        {
            var tag = tags[index];
            if (!matched[index])
            {
                // Unpaired start tags go through CreateVoid, so img and br become real inlines.
                // Unpaired end tags and non-HTML inlines are re-added as they were.
                Append(frames.Peek(), tag is { IsEnd: false } ? CreateVoid(tag, inlines[index]) : inlines[index]);
                continue;
            }

            if (!tag!.IsEnd)
            {
                var parent = frames.Peek();
                var target = CreateElement(tag);
                // Drops is inherited, so everything under script or style, including nested
                // elements, is discarded.
                var drops = parent.Drops || tag.Name is "script" or "style";
                frames.Push(new Frame(tag, target, drops));
            }
            else
            {
                // This end tag always pops its own start: Match removed any starts still open
                // inside the pair, so those were never pushed.
                Close(frames.Pop(), frames.Peek());
            }
        }
    }

    private static bool[] Match(HtmlTag?[] tags)
    {
        var matched = new bool[tags.Length];
        var open = new List<int>();
        for (var index = 0; index < tags.Length; index++)
        {
            var tag = tags[index];
            // Inlines that are not tags, and tags that IsElement rejects, never take part in
            // pairing.
            if (tag is null || !IsElement(tag.Name))
            {
                continue;
            }

            if (!tag.IsEnd)
            {
                if (!tag.IsSelfClosing)
                {
                    open.Add(index);
                }
                continue;
            }

            // Pairs with the nearest open start of the same name; for <b><i></b></i>, </b> pairs
            // with <b>, then <i> is discarded from the open list and </i> stays unpaired.
            var position = open.FindLastIndex(match => tags[match]!.Name == tag.Name);
            if (position >= 0)
            {
                matched[open[position]] = true;
                matched[index] = true;
                // Starts still open inside the closed pair are removed and stay unmatched, which
                // keeps the matched pairs properly nested.
                open.RemoveRange(position, open.Count - position);
            }
        }

        return matched;
    }

    private static HtmlElementKind? FormattingKind(string name) =>
        name switch
        {
            "strong" or "b" => HtmlElementKind.Bold,
            "em" or "i" => HtmlElementKind.Italic,
            "strike" or "del" or "s" => HtmlElementKind.Strikethrough,
            "ins" or "u" => HtmlElementKind.Underline,
            "mark" => HtmlElementKind.Mark,
            "sub" => HtmlElementKind.Subscript,
            "sup" => HtmlElementKind.Superscript,
            "kbd" => HtmlElementKind.Keyboard,
            _ => null
        };

    /// <summary>
    /// An img with a blank src yields null here, and Append then skips it.
    /// </summary>
    private static Inline CreateVoid(HtmlTag tag, Inline parsed) =>
        tag.Name switch
        {
            "img" => CreateImage(tag)!,
            "br" => new LineBreakInline { IsHard = true },
            _ => parsed
        };

    /// <summary>
    /// Alt text becomes the link's literal child. A size is attached as data only when width or
    /// height parses.
    /// </summary>
    private static LinkInline? CreateImage(HtmlTag tag)
    {
        if (string.IsNullOrWhiteSpace(tag.Attribute("src")))
        {
            return null;
        }

        var image = new LinkInline(tag.Attribute("src")!.Trim(), tag.Attribute("title") ?? string.Empty)
        {
            IsImage = true
        };

        var alt = tag.Attribute("alt");
        if (alt is { Length: > 0 })
        {
            image.AppendChild(new LiteralInline(alt));
        }

        var size = new HtmlImageSize(Pixels(tag.Attribute("width")), Pixels(tag.Attribute("height")));
        if (size.Width is not null || size.Height is not null)
        {
            image.SetData(typeof(HtmlImageSize), size);
        }

        return image;
    }

    /// <summary>
    /// Null for missing or non-matching values; the five-digit limit keeps int.Parse within int
    /// range.
    /// </summary>
    private static int? Pixels(string? value)
    {
        Match? match;
        return value is null
            || !(match = PixelsRegex().Match(value)).Success
                ? null
                : int.Parse(match.Groups["value"].Value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Formatting names are checked first. An a element becomes a link only with a non-blank href,
    /// and anything else becomes a plain container.
    /// </summary>
    private static ContainerInline CreateElement(HtmlTag tag)
    {
        var formatting = FormattingKind(tag.Name);
        if (formatting is { } kind)
        {
            return new HtmlElementInline(kind);
        }

        if (tag.Name == "a" && !string.IsNullOrWhiteSpace(tag.Attribute("href")))
        {
            return new LinkInline(tag.Attribute("href")!.Trim(), tag.Attribute("title") ?? string.Empty);
        }

        return new ContainerInline();
    }

    /// <summary>
    /// A code element is flattened to text in a CodeInline. Only containers of exactly the base
    /// type are unwrapped into the parent; subclasses such as links are kept whole.
    /// </summary>
    private static void Close(Frame frame, Frame parent)
    {
        if (frame.Tag!.Name == "code")
        {
            var text = new StringBuilder();
            AppendText(text, frame.Target);
            Append(parent, new CodeInline(text.ToString()));
            return;
        }

        if (frame.Target.GetType() == typeof(ContainerInline))
        {
            foreach (var inline in frame.Target.ToArray())
            {
                inline.Remove();
                Append(parent, inline);
            }
            return;
        }

        Append(parent, frame.Target);
    }

    /// <summary>
    /// Null inlines and anything under a dropping frame are discarded.
    /// </summary>
    private static void Append(Frame frame, Inline? inline)
    {
        if (inline is not null && !frame.Drops)
        {
            frame.Target.AppendChild(inline);
        }
    }

    /// <summary>
    /// Tag is null only for the root frame.
    /// </summary>
    private readonly record struct Frame(HtmlTag? Tag, ContainerInline Target, bool Drops);

    /// <summary>
    /// Line breaks become single spaces. Image alt text is included through the container branch,
    /// and raw HTML adds nothing.
    /// </summary>
    private static void AppendText(StringBuilder text, ContainerInline container)
    {
        foreach (var inline in container)
        {
            if (inline is LiteralInline literal)
            {
                text.Append(literal.Content.AsSpan());
            }
            else if (inline is HtmlEntityInline entity)
            {
                text.Append(entity.Transcoded.AsSpan());
            }
            else if (inline is CodeInline code)
            {
                text.Append(code.Content);
            }
            else if (inline is LineBreakInline)
            {
                text.Append(' ');
            }
            else if (inline is ContainerInline nested)
            {
                AppendText(text, nested);
            }
        }
    }

    /// <summary>
    /// Searches nested containers recursively and stops at the first visible item.
    /// </summary>
    private static bool HasContent(ContainerInline container)
    {
        foreach (var inline in container)
        {
            switch (inline)
            {
                case LiteralInline literal:
                    if (!literal.Content.IsEmptyOrWhitespace())
                    {
                        return true;
                    }
                    break;
                case CodeInline:
                case LinkInline { IsImage: true }:
                    return true;
                case ContainerInline nested when HasContent(nested):
                    return true;
            }
        }
        return false;
    }
}
