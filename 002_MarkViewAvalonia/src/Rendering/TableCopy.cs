using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.LogicalTree;
using MarkView.Avalonia.Rendering.Inlines;

namespace MarkView.Avalonia.Rendering;

/// <summary>
/// Recognition and serialization of rendered markdown tables, the whole-block
/// equivalent of a code block's copy button.
/// </summary>
internal static class TableCopy
{
    public static bool IsTable(Control control) =>
        control is Grid { Classes: var classes } && classes.Contains("markdown-table");

    /// <summary>
    /// The table at <paramref name="position"/> in the coordinate space of
    /// <paramref name="relativeTo"/>: the last visible table in logical order
    /// whose bounds contain the position.
    /// </summary>
    public static Grid? TableAt(Panel root, Visual relativeTo, Point position)
    {
        Grid? table = null;
        foreach (var candidate in root
            .GetLogicalDescendants()
            .OfType<Grid>()
            .Where(IsTable))
        {
            if (!candidate.IsEffectivelyVisible)
            {
                continue;
            }

            if (candidate.TranslatePoint(default, relativeTo) is not { } origin)
            {
                continue;
            }

            var bounds = new Rect(
                origin,
                candidate.Bounds.Size);
            if (bounds.Contains(position))
            {
                // The loop keeps overwriting with each match, so for nested or overlapping tables
                // the one latest in logical order wins.
                table = candidate;
            }
        }

        return table;
    }

    public static Grid? TableOf(MarkdownHyperlink link) =>
        link.GetLogicalAncestors().OfType<Grid>().FirstOrDefault(IsTable);

    /// <summary>
    /// Columns are separated by tabs and rows by line feeds, so tabs and line
    /// breaks within a cell become spaces.
    /// </summary>
    public static string ToTabSeparatedValues(Grid table, DocumentSelectionLayer layer)
    {
        // Only the first entry for each element is kept.
        var entries = new Dictionary<Control, IndexEntry>();
        foreach (var entry in layer.Entries)
        {
            entries.TryAdd(entry.Element, entry);
        }

        var cells = table.Children.OfType<Border>().ToList();
        // The row width is the farthest column any cell reaches, counting its span, so every row
        // gets the same number of fields. This throws if the grid has no Border children.
        var columns = cells.Max(c => Grid.GetColumn(c) + Grid.GetColumnSpan(c));
        var rows = new List<string>();
        foreach (var row in cells
            .GroupBy(Grid.GetRow)
            .OrderBy(r => r.Key))
        {
            var line = new string[columns];
            foreach (var cell in row)
            {
                var text =
                    MarkdownViewer.FindFirstTextBlock(cell) is { } textBlock &&
                    entries.TryGetValue(textBlock, out var entry)
                        ? EntryText(entry)
                        : string.Empty;
                // Tabs and line breaks inside a cell are collapsed to single spaces so they cannot
                // be read as column or row separators.
                line[Grid.GetColumn(cell)] = string.Join(
                    ' ',
                    text.Split(['\t', '\r', '\n'], StringSplitOptions.RemoveEmptyEntries));
            }

            // Columns a row has no cell in, such as ones covered by a span, become empty fields.
            rows.Add(string.Join('\t', line.Select(t => t ?? string.Empty)));
        }

        return string.Join('\n', rows);
    }

    /// <summary>
    /// The entry's plain text with each embedded text in place of the
    /// character at its index.
    /// </summary>
    private static string EntryText(IndexEntry entry)
    {
        if (entry.EmbeddedText is not { } embedded)
        {
            return entry.PlainText;
        }

        var builder = new System.Text.StringBuilder();
        for (var i = 0; i < entry.PlainText.Length; i++)
        {
            if (embedded.TryGetValue(i, out var text))
            {
                builder.Append(text);
            }
            else
            {
                builder.Append(entry.PlainText[i]);
            }
        }

        return builder.ToString();
    }
}
