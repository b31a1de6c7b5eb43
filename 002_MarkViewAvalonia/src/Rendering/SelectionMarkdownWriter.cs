/*
 * Turns the current selection of a rendered Markdown document back into Markdown text by walking
 * the Avalonia controls and the selection layer's index entries, each of which maps one control to
 * an absolute span of plain-text positions. The static entry points build a writer over a position
 * range, and every helper tests entries against that range and clips text to it. Fully covered
 * top-level blocks can be copied from the original source through a callback, and partly covered
 * ones are rebuilt control by control into fences, lists, tables, quotes and inline markup.
 * Results are joined with blank lines and normalized to "\n" line endings.
 */
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.LogicalTree;
using Avalonia.Media;
using MarkView.Avalonia.Rendering.Blocks;
using MarkView.Avalonia.Rendering.Inlines;

namespace MarkView.Avalonia.Rendering;

internal sealed partial class SelectionMarkdownWriter
{
    private readonly DocumentSelectionLayer _layer;
    private readonly int _start;
    private readonly int _end;
    /// <summary>
    /// Maps each control to its index entry for the control-based IsSelected; TryAdd keeps the
    /// first entry when two entries share one element.
    /// </summary>
    private readonly Dictionary<Control, IndexEntry> _entries = [];

    private SelectionMarkdownWriter(DocumentSelectionLayer layer, int start, int end)
    {
        _layer = layer;
        _start = start;
        _end = end;
        foreach (var entry in layer.Entries) _entries.TryAdd(entry.Element, entry);
    }

    /// <summary>
    /// Returns an empty string when nothing is selected; the source callback receives the first and
    /// last of a run of fully selected top-level blocks.
    /// </summary>
    public static string Write(DocumentSelectionLayer layer, Panel root,
        Func<Markdig.Syntax.Block, Markdig.Syntax.Block, string>? source = null, string? wholeSource = null)
    {
        if (layer.SelectedRange is not { } range) return string.Empty;
        return new SelectionMarkdownWriter(layer, range.Start, range.End)
            .Write(root, source, wholeSource).ReplaceLineEndings("\n");
    }

    /// <summary>
    /// Copies a whole table: the range runs from the AbsStart of the first entry found inside the
    /// grid to the AbsEnd of the last one, so every visible cell counts as selected.
    /// </summary>
    public static string WriteTable(DocumentSelectionLayer layer, Grid table)
    {
        var entries = layer.Entries.Where(e => e.Element.GetLogicalAncestors().Contains(table)).ToList();
        return entries.Count == 0 ? string.Empty : new SelectionMarkdownWriter(layer, entries[0].AbsStart, entries[^1].AbsEnd).WriteTable(table).ReplaceLineEndings("\n");
    }

    private string Write(Panel root, Func<Markdig.Syntax.Block, Markdig.Syntax.Block, string>? source, string? wholeSource)
    {
        // Only groups with at least one selected entry are written; unselected groups are only
        // consulted by the whole-document shortcut below.
        var groups = Groups(_layer.Entries);
        var selected = groups.Where(g => g.Entries.Any(IsSelected)).ToList();
        if (selected.Count == 0) return string.Empty;
        // When every group, selected or not, is fully covered, the untouched document source is
        // returned with trailing line breaks removed.
        if (wholeSource != null && groups.All(IsWhole)) return wholeSource.TrimEnd('\r', '\n');
        var entries = selected.SelectMany(g => g.Entries).Where(IsSelected).ToList();
        // A lone selected entry gives just its clipped text with no block syntax, so a selection
        // inside one paragraph or heading copies no "#" prefix; with a source callback, a fully
        // covered single block still goes through the loop.
        if (entries.Count == 1 && (source == null || !IsWhole(selected[0]))) return WriteEntryText(entries[0]);
        var parts = new List<string>(); Markdig.Syntax.Block? first = null; Markdig.Syntax.Block? last = null;
        // Adjacent fully covered groups are merged into one first..last span for the source
        // callback; any partly covered group flushes that span and is rebuilt from its top-level
        // controls instead.
        foreach (var group in selected)
            if (source != null && IsWhole(group)) { first ??= group.Block; last = group.Block; }
            else { if (first != null) { parts.Add(source!(first, last!)); last = null; first = null; }
                // Groups with no top-level block are matched by the root children that are, or
                // contain, one of their entries' elements.
                parts.Add(WriteBlocks(root.Children.Where(c => group.Block is { } b ? AvaloniaRenderer.GetTopLevelBlock(c) == b : ContainsAny(c, group.Entries)))); }
        if (first != null) parts.Add(source!(first, last!));
        return string.Join("\n\n", parts.Where(p => p.Length > 0));
    }

    /// <summary>
    /// Only consecutive entries that share a non-null top-level block are merged, so each entry
    /// without a block becomes a group of its own.
    /// </summary>
    private static List<Group> Groups(IReadOnlyList<IndexEntry> entries)
    {
        var groups = new List<Group>();
        foreach (var entry in entries)
            if (groups.Count > 0 && groups[^1].Block is { } last && last == entry.TopLevelBlock) groups[^1].Entries.Add(entry);
            else groups.Add(new Group(entry.TopLevelBlock, [entry]));
        return groups;
    }

    /// <summary>
    /// A group is whole only when it has a block and the range covers its first entry's start
    /// through its last entry's end.
    /// </summary>
    private bool IsWhole(Group group) => group.Block is { } && _start <= group.Entries[0].AbsStart && _end >= group.Entries[^1].AbsEnd;

    private static bool ContainsAny(Control control, List<IndexEntry> entries) =>
        entries.Any(e => e.Element == control || e.Element.GetLogicalAncestors().Contains(control));

    /// <summary>
    /// Ranges are half-open, and an empty entry counts as one position wide so it can still be
    /// selected: an entry at 10..10 is selected when _start &lt;= 10 &lt; _end. Entries the layer
    /// reports hidden never count.
    /// </summary>
    private bool IsSelected(IndexEntry entry) => entry.AbsStart < _end && Math.Max(entry.AbsEnd, entry.AbsStart + 1) > _start && !_layer.IsHidden(entry);
    private bool IsSelected(Control control, out IndexEntry entry) => _entries.TryGetValue(control, out entry!) && IsSelected(entry);
    /// <summary>
    /// Clips the selection to the entry's own offsets: with _start 5, _end 20 and an entry at 12 of
    /// length 4, the result is (0, 4); the same range over an entry at 0 of length 10 gives (5,
    /// 10).
    /// </summary>
    private (int Start, int End) LocalRange(IndexEntry entry) => (Math.Max(_start - entry.AbsStart, 0), Math.Min(_end - entry.AbsStart, entry.PlainText.Length));
    /// <summary>
    /// Entries without a text block stand for a whole embedded control and yield its copy text from
    /// key 0; code text stays raw and marker entries write nothing.
    /// </summary>
    private string WriteEntryText(IndexEntry entry)
    {
        var (start, end) = LocalRange(entry);
        if (entry.TextBlock == null) return entry.EmbeddedText?[0] ?? string.Empty;
        if (IsCode(entry.TextBlock)) return RawText(entry, start, end);
        if (entry.IsMarker) return string.Empty;
        return EscapeLineStarts(WriteEntryInlines(entry, start, end));
    }

    /// <summary>
    /// Positions that hold embedded controls take their stored copy text instead of the single
    /// placeholder character in PlainText.
    /// </summary>
    internal static string RawText(IndexEntry entry, int start, int end)
    {
        var sb = new StringBuilder();
        for (var i = start; i < end; i++)
            if (entry.EmbeddedText?.TryGetValue(i, out var text) == true) sb.Append(text);
            else sb.Append(entry.PlainText[i]);
        return sb.ToString();
    }

    /// <summary>
    /// Only the nearest Border ancestor is checked, so text whose closest Border is not the
    /// code-block border is not treated as code.
    /// </summary>
    private static bool IsCode(TextBlock textBlock) =>
        textBlock.FindLogicalAncestorOfType<Border>() is { } border && border.Classes.Contains("markdown-code-block");

    private string WriteEntryInlines(IndexEntry entry, int start, int end)
    {
        var sb = new StringBuilder(); var position = 0;
        // Re-join a cell's paragraphs with spaces so selected rows stay one table-row line.
        if (entry.TextBlock is { } textBlock &&
            textBlock.FindLogicalAncestorOfType<Border>() is { } cell && cell.Classes.Contains("markdown-table-cell") &&
            cell.Child is Panel panel) WritePanelInlines(sb, panel, ref position, start, end);
        else if (entry.TextBlock?.Inlines is { } inlines) WriteInlines(sb, inlines, ref position, start, end);
        else sb.Append(Escape(entry.PlainText[start..end]));
        return sb.ToString();
    }

    private void WritePanelInlines(StringBuilder sb, Panel panel, ref int position, int start, int end)
    {
        foreach (var child in panel.Children)
        {
            if (child is MarkdownSelectableTextBlock { } paragraph)
            {
                if (string.IsNullOrEmpty(MarkdownSelectableTextBlock.ExtractPlainText(paragraph.Inlines))) continue;
                // The gap between two non-empty paragraphs takes one position; a space is written
                // only when that position lies inside the range, and the first paragraph gets no
                // gap.
                if (position > 0) { if (position >= start && position < end) sb.Append(' '); position++; }
                WriteInlines(sb, paragraph.Inlines, ref position, start, end);
            }
            else if (child is Panel nested) WritePanelInlines(sb, nested, ref position, start, end);
        }
    }

    /// <summary>
    /// position is the running plain-text offset shared with the caller; every inline must advance
    /// it by exactly the characters it occupies in PlainText, or every later clip shifts.
    /// </summary>
    private static void WriteInlines(StringBuilder sb, InlineCollection inlines, ref int position, int start, int end)
    {
        foreach (var inline in inlines)
        {
            switch (inline)
            {
                // Isolate text is counted in the position but never written.
                case DirectionIsolate isolate: position += isolate.Text.Length; break;
                case Run run:
                {
                    var text = run.Text ?? string.Empty;
                    // Clamps the range into the run: a run at position 10 with text "hello" and
                    // range 12..20 gives 2..5, writing "llo".
                    var localStart = Math.Clamp(start - position, 0, text.Length);
                    var localEnd = Math.Clamp(end - position, 0, text.Length);
                    if (localEnd > localStart)
                    {
                        var part = text[localStart..localEnd];
                        if (run.Classes.Contains("markdown-code-inline")) sb.Append(CodeSpan(part));
                        else if (run.Classes.Contains("markdown-task-list")) sb.Append(TaskMarker(part));
                        else sb.Append(Escape(part));
                    }
                    position += text.Length; break;
                }
                // A hard break inside the range becomes a backslash line break and advances by the
                // platform newline length.
                case LineBreak: if (position >= start && position < end) sb.Append("\\\n"); position += Environment.NewLine.Length; break;
                case Span span:
                {
                    var children = new StringBuilder();
                    WriteInlines(children, span.Inlines, ref position, start, end);
                    // Children go into a separate builder so that wrapping is added only around
                    // text actually selected, e.g. half of a bold span still becomes **half**.
                    if (children.Length > 0) sb.Append(Wrap(span, children.ToString()));
                    break;
                }
                // An embedded control occupies one position and is written only when that position
                // is inside the range.
                case InlineUIContainer { Child: { } child } when position >= start && position < end:
                    sb.Append(EmbeddedControl(child)); position++; break;
                case InlineUIContainer: position++; break;
            }
        }
    }

    /// <summary>
    /// Pattern cases come first; a hyperlink without NavigateUri falls through to the class and
    /// decoration checks, and spans with no recognized style return their content bare.
    /// </summary>
    private static string Wrap(Span span, string content)
    {
        switch (span)
        {
            case Bold: return "**" + content + "**";
            case Italic: return "*" + content + "*";
            case Underline: return "<ins>" + content + "</ins>";
            case MarkdownHyperlink footnote when footnote.Classes.Contains("markdown-footnote-ref"):
                return content;
            case MarkdownHyperlink { NavigateUri: { } uri }:
            {
                var url = uri.OriginalString;
                // The autolink form <url> is used only when the visible text equals the escaped
                // URL and the URI is absolute; otherwise an inline link is written.
                return content == Escape(url) && uri.IsAbsoluteUri ? "<" + url + ">" : $"[{content}]({LinkDestination(url)})";
            }
        }
        if (span.Classes.Contains("markdown-subscript")) return "<sub>" + content + "</sub>";
        if (span.Classes.Contains("markdown-superscript")) return "<sup>" + content + "</sup>";
        if (span.Classes.Contains("markdown-marked")) return "<mark>" + content + "</mark>";
        if (span.Classes.Contains("markdown-citation")) return "<cite>" + content + "</cite>";
        if (span.TextDecorations is { } decs && decs.Any(d => d.Location == TextDecorationLocation.Strikethrough))
            return "~~" + content + "~~";
        return content;
    }

    /// <summary>
    /// Inline math keeps its copy text unescaped, keyboard text is HTML-encoded inside kbd tags,
    /// and image controls become image syntax with the copy text as alt text.
    /// </summary>
    private static string EmbeddedControl(Control child)
    {
        var text = MarkdownSelection.GetCopyText(child) ?? string.Empty;
        if (child.Classes.Contains("markdown-math-inline")) return text;
        if (child.Classes.Contains("markdown-html-kbd")) return "<kbd>" + WebUtility.HtmlEncode(text) + "</kbd>";
        return FindImageUrl(child) is { } url ? $"![{Escape(text)}]({LinkDestination(url)})" : Escape(text);
    }

    /// <summary>
    /// The control itself is checked before its logical descendants; the first image-classed
    /// control whose Tag is a string supplies the URL.
    /// </summary>
    private static string? FindImageUrl(Control control)
    {
        foreach (var candidate in control.GetLogicalDescendants().OfType<Control>().Prepend(control))
            if ((candidate.Classes.Contains("markdown-image") ||
                 candidate.Classes.Contains("markdown-image-failed")) &&
                candidate.Tag is string url)
                return url;
        return null;
    }

    /// <summary>
    /// A destination containing a space, parenthesis or angle bracket, or an empty one, is written
    /// in angle brackets with &lt; and &gt; percent-encoded: "a b.png" becomes "&lt;a b.png&gt;".
    /// </summary>
    private static string LinkDestination(string url) =>
        url.Length != 0 && !url.Any(c => c is ' ' or '(' or ')' or '<' or '>')
            ? url
            : "<" + url.Replace("<", "%3C").Replace(">", "%3E") + ">";

    private static string TaskMarker(string glyph) =>
        glyph switch { "☑" => "[x]", "☐" => "[ ]", _ => Escape(glyph) };

    /// <summary>
    /// The fence is one backtick longer than the longest backtick run inside, so "a``b" is written
    /// as ```a``b```.
    /// </summary>
    private static string CodeSpan(string code)
    {
        var fence = new string('`', LongestRun(code, '`') + 1);
        // Padding is added when the code touches a backtick or both ends are spaces, because
        // CommonMark strips one space from each end of such a span; "`x" becomes `` `x ``.
        var space = code.StartsWith('`') || code.EndsWith('`') || (code.Length > 1 && code[0] == ' ' && code[^1] == ' ') ? " " : "";
        return fence + space + code + space + fence;
    }

    private static int LongestRun(string text, char c)
    {
        int max = 0, current = 0;
        foreach (var ch in text) { current = ch == c ? current + 1 : 0; max = Math.Max(max, current); }
        return max;
    }

    /// <summary>
    /// Backslashes each character that could otherwise open emphasis, links, HTML, code or
    /// strikethrough; block-start characters are handled separately by EscapeLineStarts.
    /// </summary>
    private static string Escape(string text)
    {
        var sb = new StringBuilder(text.Length);
        foreach (var c in text)
        {
            if (c is '*' or '[' or ']' or '<' or '\\' or '_' or '`' or '~') sb.Append('\\');
            sb.Append(c);
        }
        return sb.ToString();
    }

    /// <summary>
    /// On each line, matches one to six "#", or "&gt;", "+" or "-", followed by whitespace or end
    /// of line, or up to nine digits followed by "." or ")"; group c captures the marker itself.
    /// </summary>
    [GeneratedRegex(@"^(?:(?<c>#{1,6}|[>+-])(?=\s|$)|\d{1,9}(?<c>[.)])(?=\s|$))", RegexOptions.Multiline)]
    private static partial Regex BlockStartRegex();

    /// <summary>
    /// Inserts the backslash just before the captured marker: "# Title" becomes "\# Title" and "12)
    /// x" becomes "12\) x".
    /// </summary>
    private static string EscapeLineStarts(string text) => BlockStartRegex().Replace(text, m =>
        m.Value.Insert(m.Groups["c"].Index - m.Index, "\\"));

    private string WriteBlocks(IEnumerable<Control> controls, string separator = "\n\n") =>
        string.Join(separator, controls.Select(WriteBlock).Where(b => b.Length > 0));

    /// <summary>
    /// Case order matters: the code-block case precedes the copy-text case, and headings are tested
    /// before the container cases. A text block outside the range falls to the default and writes
    /// nothing.
    /// </summary>
    private string WriteBlock(Control control)
    {
        switch (control)
        {
            // A code block, though it keeps its code as copy text, is written as its fence.
            case Border border when border.Classes.Contains("markdown-code-block"):
                return CodeBlockToolbar.FindCode(border) is { } code && IsSelected(code, out var source)
                    ? CodeFence(border, source)
                    : string.Empty;
            // Controls carrying copy text are written whole from their entry's embedded text,
            // never clipped.
            case { } when MarkdownSelection.GetCopyText(control) is not null:
                return IsSelected(control, out var raw) ? raw.EmbeddedText?[0] ?? string.Empty : string.Empty;
            // This case covers every selected text block; HeadingPrefix is empty for non-heading
            // paragraphs.
            case MarkdownSelectableTextBlock heading when IsSelected(heading, out var entry):
                return HeadingPrefix(heading) + WriteTextBlock(entry);
            case Panel list when list.Classes.Contains("markdown-list"):
                return WriteList(list);
            case Grid grid when grid.Classes.Contains("markdown-table"):
                return WriteTable(grid);
            // Only children of the alert-content panels are written, and an alert with nothing
            // selected writes nothing instead of a bare [!KIND] line.
            case Border { Child: Panel container } border when border.Classes.Contains("markdown-alert"):
            {
                var content = WriteBlocks(container.Children
                    .OfType<Panel>().Where(c => c.Classes.Contains("markdown-alert-content"))
                    .SelectMany(p => p.Children));
                return content.Length == 0 ? content : Quote("[!" + AlertKind(border) + "]\n" + content);
            }
            case Border { Child: Panel container } border when border.Classes.Contains("markdown-blockquote"):
                return Quote(WriteBlocks(container.Children));
            case Border { Child: Panel container }: return WriteBlocks(container.Children);
            case Panel container: return WriteBlocks(container.Children);
            default: return string.Empty;
        }
    }

    private string WriteTextBlock(IndexEntry entry)
    {
        var (start, end) = LocalRange(entry);
        return EscapeLineStarts(WriteEntryInlines(entry, start, end));
    }

    /// <summary>
    /// Checks levels 1 to 6 and uses the first class found, e.g. markdown-h3 gives "### ".
    /// </summary>
    private static string HeadingPrefix(TextBlock textBlock)
    {
        for (var level = 1; level <= 6; level++) if (textBlock.Classes.Contains($"markdown-h{level}")) return new string('#', level) + " ";
        return string.Empty;
    }

    /// <summary>
    /// The language comes from the first "language-" class, and the fence is at least three
    /// backticks and longer than any backtick run in the content, so a run of four inside gives a
    /// fence of five.
    /// </summary>
    private string CodeFence(Border border, IndexEntry entry)
    {
        var (start, end) = LocalRange(entry);
        var content = RawText(entry, start, end).ReplaceLineEndings("\n");
        var language = border.Classes.FirstOrDefault(c => c.StartsWith("language-", StringComparison.Ordinal))?["language-".Length..];
        var fence = new string('`', Math.Max(3, LongestRun(content, '`') + 1));
        return $"{fence}{language}\n{content}\n{fence}";
    }

    /// <summary>
    /// The first recognized kind class is uppercased; a border with none of them is written as
    /// NOTE.
    /// </summary>
    private static string AlertKind(Border border) => border.Classes
        .Select(c => c.StartsWith("markdown-alert-", StringComparison.Ordinal) ? c["markdown-alert-".Length..] : null)
        .FirstOrDefault(k => k is "note" or "tip" or "important" or "warning" or "caution")?.ToUpperInvariant() ?? "NOTE";

    /// <summary>
    /// Empty lines become a bare "&gt;" so blank lines stay inside the quote.
    /// </summary>
    private static string Quote(string content) => string.Join('\n', content.Split('\n').Select(
        line => line.Length == 0 ? ">" : "> " + line));

    /// <summary>
    /// The first line is left as is because it follows the marker, and empty lines stay empty.
    /// </summary>
    private static string Indent(string content, int width) =>
        string.Join('\n', content.Split('\n').Select((line, i) =>
            i == 0 || line.Length == 0 ? line : new string(' ', width) + line));

    /// <summary>
    /// Items are Grids whose column-1 Panel holds the content; items without such a panel, or whose
    /// content writes nothing, are skipped. Loose lists separate both items and their blocks with
    /// blank lines.
    /// </summary>
    private string WriteList(Panel list)
    {
        var separator = list.Classes.Contains("markdown-list-loose") ? "\n\n" : "\n";
        var markers = new List<string>();
        foreach (var item in list.Children.OfType<Grid>())
        {
            if (item.Children.OfType<Panel>().FirstOrDefault(p => Grid.GetColumn(p) == 1) is not { } content) continue;
            var itemText = WriteBlocks(content.Children, separator);
            if (itemText.Length == 0) continue;
            // A list item starts with its marker; continuation lines align with the text after the
            // list marker (a task box is part of that text).
            var marker = ListMarker(item);
            // The indent is the first word of the marker plus one, so "- [x]" indents by 2 and
            // "10." by 4.
            markers.Add(marker + " " + Indent(itemText, marker.Split(' ')[0].Length + 1));
        }
        return string.Join(separator, markers);
    }

    /// <summary>
    /// Reads the column-0 glyph from a toggle button's text block or a plain text block; checkbox
    /// glyphs become task markers, ordered markers such as "3." or "3)" are kept, and any other
    /// glyph, or none, becomes "-".
    /// </summary>
    private static string ListMarker(Grid item) =>
        item.Children.FirstOrDefault(c => Grid.GetColumn(c) == 0) is
            { } indicator &&
        (indicator is ToggleButton button ? (button.Content as TextBlock)?.Text :
            indicator is TextBlock text ? text.Text : null) is { } glyph
            ? glyph switch
            {
                "☑" => "- [x]",
                "☐" => "- [ ]",
                { Length: > 1 } marker when char.IsAsciiDigit(marker[0]) && marker[^1] is ')' or '.' => marker,
                _ => "-"
            }
            : "-";

    /// <summary>
    /// Cell positions come from Grid attached row and column values; a row is written only if at
    /// least one of its cells has selected text.
    /// </summary>
    private string WriteTable(Grid table)
    {
        var cells = table.Children.OfType<Border>().ToList();
        if (cells.Count == 0) return string.Empty;
        // The column count is taken from the largest column index, so columns missing from a row
        // are left null and written as empty cells by Row.
        var columns = cells.Max(Grid.GetColumn) + 1;
        var rows = new List<string>(); var headerSelected = false;
        foreach (var row in cells.GroupBy(Grid.GetRow).OrderBy(r => r.Key))
        {
            var values = new string[columns];
            var rowSelected = false;
            foreach (var cell in row)
            {
                var text = string.Empty;
                if (MarkdownViewer.FindFirstTextBlock(cell) is { } textBlock && IsSelected(textBlock, out var entry))
                {
                    var (start, end) = LocalRange(entry);
                    text = WriteEntryInlines(entry, start, end); rowSelected = true;
                }
                // Pipes are escaped, hard breaks become <br> and other newlines become spaces,
                // keeping each row on one line.
                values[Grid.GetColumn(cell)] = text.Replace("|", "\\|").Replace("\\\n", "<br>").Replace("\n", " ");
            }
            // Rows are visited in ascending row order, so when row 0 is selected it is already the
            // first entry of rows.
            if (rowSelected) { if (row.Key == 0) headerSelected = true; rows.Add(Row(values)); }
        }
        if (rows.Count == 0) return string.Empty;
        var separator = Row(Enumerable.Repeat("---", columns));
        // With the header selected, the separator goes right after it; otherwise a full header is
        // rebuilt from row 0's plain text so the table stays valid Markdown.
        if (headerSelected) rows.Insert(1, separator);
        else
        {
            var header = new string[columns];
            foreach (var cell in cells.Where(c => Grid.GetRow(c) == 0))
                header[Grid.GetColumn(cell)] = Escape(MarkdownViewer.FindFirstTextBlock(cell)?.Inlines is { } inlines
                    ? MarkdownSelectableTextBlock.ExtractPlainText(inlines)
                    : string.Empty).Replace("|", "\\|");
            rows.Insert(0, Row(header)); rows.Insert(1, separator);
        }
        return string.Join('\n', rows);
    }

    /// <summary>
    /// Null cells are written as empty strings.
    /// </summary>
    private static string Row(IEnumerable<string> cells) => "| " + string.Join(" | ", cells.Select(c => c ?? "")) + " |";

    /// <summary>
    /// Block is null for entries that have no top-level block; Entries keeps the entries in index
    /// order.
    /// </summary>
    private sealed record Group(Markdig.Syntax.Block? Block, List<IndexEntry> Entries);
}
