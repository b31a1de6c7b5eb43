/*
 * Turns Markdig block nodes into Avalonia controls, one renderer class for each node type. Each
 * Write builds its control, pushes a container (a panel or an inline collection) onto the
 * renderer, writes the node's children into it, pops it, then hands the finished control to
 * renderer.WriteBlock. Push and Pop must pair, or later writes land in the wrong container.
 * Headings and alerts take their starting fold state from renderer.GetFoldState and report changes
 * through renderer.FoldStateRecorder. Lists set renderer.SkipNextTaskList while an item's children
 * are written. Code blocks and tables offer copying, through the clipboard or the enclosing
 * MarkdownViewer.
 */
using System.Text;
using Avalonia.Controls.Documents;
using Avalonia.Input.Platform;
using Avalonia.Controls.Primitives;
using Avalonia.LogicalTree;
using Markdig.Extensions.Alerts;
using Markdig.Extensions.Figures;
using Markdig.Extensions.Footnotes;
using Markdig.Extensions.Tables;
using Markdig.Extensions.TaskLists;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;
using MarkView.Avalonia.Parsing;

namespace MarkView.Avalonia.Rendering.Blocks;

/// <summary>
/// A heading: a text block of its level, with its slug as an anchor and a chevron that folds the
/// section under it.
/// </summary>
public sealed class HeadingRenderer : AvaloniaObjectRenderer<HeadingBlock>
{
    /// <summary>
    /// Sizes for levels 1 to 6 in order. Write clamps the level into 1..6 before indexing, so level
    /// 3 reads index 2 (20), and a level of 7 or more reads 14.
    /// </summary>
    private static readonly double[] FontSizes = [28, 24, 20, 18, 16, 14];

    protected override void Write(AvaloniaRenderer renderer, HeadingBlock obj)
    {
        var text = new MarkdownSelectableTextBlock
        {
            TextWrapping = TextWrapping.Wrap, Renderer = renderer, FontWeight = FontWeight.SemiBold,
            FontSize = FontSizes[Math.Clamp(obj.Level, 1, 6) - 1]
        };
        text.Classes.Add("markdown-heading");
        // Uses the unclamped level, so a level 7 heading gets the class markdown-h7 even though
        // its size is clamped to the level 6 size.
        text.Classes.Add($"markdown-h{obj.Level}");
        // The heading's inlines are written straight into the text block's inline collection; Pop
        // restores the outer container.
        renderer.Push(text.Inlines);
        renderer.WriteLeafInline(obj);
        renderer.Pop();

        // The slug is taken from the plain text before the toggle is inserted, so the chevron
        // container plays no part in it. The same slug becomes the control's Name and the key
        // passed to AddHeading.
        var slug = renderer.SlugGenerator.GenerateSlug(MarkdownSelectableTextBlock.ExtractPlainText(text.Inlines));
        text.Name = slug;
        var toggle = new HeadingFoldToggle { VerticalAlignment = VerticalAlignment.Center };
        // The toggle goes in at index 0, so it sits before the heading text on the same line.
        text.Inlines!.Insert(0, new InlineUIContainer(toggle));
        // The fold is tied to the heading's level. The renderer supplies the starting state for
        // this node, and the recorder it returns is handed along for state changes.
        HeadingFold.Attach(text, toggle, obj.Level, renderer.GetFoldState(obj, true), renderer.FoldStateRecorder(obj));
        AutomationProperties.SetHeadingLevel(text, obj.Level);
        renderer.AddHeading(text, slug);
        renderer.WriteBlock(text);
    }
}

/// <summary>
/// The code of a code block and its copy button.
/// </summary>
internal static class CodeBlockToolbar
{
    /// <summary>
    /// The code's lines.
    /// </summary>
    public static string GetCode(LeafBlock block) => block.Lines.ToString();

    /// <summary>
    /// The text block of the code in a rendered code block.
    /// </summary>
    public static Control? FindCode(Border border) =>
        border.GetSelfAndLogicalDescendants().OfType<TextBlock>().FirstOrDefault(text => text.Classes.Contains("markdown-code"));

    /// <summary>
    /// Two pages, the front one hollow.
    /// </summary>
    private static readonly Geometry CopyGlyph = Geometry.Parse("F0 M7,5 H19 V21 H7 Z M9,7 V19 H17 V7 Z M3,1 H14 V3 H5 V15 H3 Z");

    /// <summary>
    /// A button that copies <paramref name="code"/> to the clipboard.
    /// </summary>
    public static Button CreateCopyButton(string code)
    {
        // The icon is a filled path 14 units square, drawn with the two-page geometry above.
        var button = new Button
        {
            Content = new CopyIcon { Data = CopyGlyph, Width = 14, Height = 14 }, HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(6, 4)
        };
        button.Classes.Add("markdown-code-copy");
        ToolTip.SetTip(button, "Copy");
        AutomationProperties.SetName(button, "Copy");
        // The top level and its clipboard are looked up at click time, not at creation, because
        // the button is not yet in a visual tree when it is built. If there is no top level or
        // clipboard, the click does nothing.
        button.Click += async (_, _) =>
        {
            if (TopLevel.GetTopLevel(button)?.Clipboard is { } clipboard) await clipboard.SetValueAsync(global::Avalonia.Input.DataFormat.Text, code);
        };
        return button;
    }
}

/// <summary>
/// Fenced and indented code: the code in a monospace block with its language and a copy button.
/// </summary>
public sealed class CodeBlockRenderer : AvaloniaObjectRenderer<CodeBlock>
{
    /// <summary>
    /// Output is a bordered panel: a header row holding the copy button and the language label,
    /// above a horizontally scrolling, non-wrapping block of code.
    /// </summary>
    protected override void Write(AvaloniaRenderer renderer, CodeBlock obj)
    {
        var code = CodeBlockToolbar.GetCode(obj);
        // Only fenced blocks carry an info string. Indented code gets null, which shows an empty
        // label and adds no language class.
        var language = (obj as FencedCodeBlock)?.Info;
        var text = new SelectableTextBlock { Text = code, FontFamily = new FontFamily("monospace"), TextWrapping = TextWrapping.NoWrap };
        text.Classes.Add("markdown-code");
        var header = new DockPanel();
        header.Children.Add(CodeBlockToolbar.CreateCopyButton(code));
        // The copy button is docked right before the label is added. With the DockPanel's last
        // child filling the rest, the label takes the remaining width on the left.
        DockPanel.SetDock(header.Children[0], Dock.Right);
        header.Children.Add(new TextBlock { Text = language ?? string.Empty, Opacity = 0.7, VerticalAlignment = VerticalAlignment.Center });
        var panel = new DockPanel();
        panel.Children.Add(header);
        DockPanel.SetDock(header, Dock.Top);
        // Added last, the scroll viewer fills the space under the header, which is docked to the
        // top.
        panel.Children.Add(new ScrollViewer { Content = text, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto });
        var border = new Border { Child = panel, Padding = new Thickness(10), CornerRadius = new CornerRadius(4), Background = new SolidColorBrush(Colors.Gray, 0.12) };
        border.Classes.Add("markdown-code-block");
        // For example, a fence opened with the info string python adds the class language-python
        // to the border.
        if (!string.IsNullOrEmpty(language)) border.Classes.Add("language-" + language);
        // The whole code string is registered as the border's copy text, so a selection copy takes
        // the code, not the header label.
        MarkdownSelection.SetCopyText(border, code);
        renderer.WriteBlock(border);
    }
}

/// <summary>
/// A figure's caption (the figures extension): its text, as a paragraph.
/// </summary>
public sealed class FigureCaptionRenderer : AvaloniaObjectRenderer<FigureCaption>
{
    protected override void Write(AvaloniaRenderer renderer, FigureCaption obj)
    {
        // Writes nothing when the caption has no inline container or that container has no
        // children.
        if (obj.Inline?.FirstChild is { } first) ParagraphRenderer.Write(renderer, first);
    }
}

/// <summary>
/// A list: one grid a item, its marker (a number, a bullet or a task toggle) in column 0 and its
/// content in column 1.
/// </summary>
public sealed class ListRenderer : AvaloniaObjectRenderer<ListBlock>
{
    protected override void Write(AvaloniaRenderer renderer, ListBlock obj)
    {
        // Loose lists space their items 8 apart and tight lists 2. The same spacing is used inside
        // each item's content panel.
        var list = new StackPanel { Spacing = obj.IsLoose ? 8 : 2 };
        list.Classes.Add("markdown-list");
        if (obj.IsLoose) list.Classes.Add("markdown-list-loose");
        // An unordered list, or a start that does not parse, begins at 1. A list starting "3."
        // numbers its items 3, 4, 5.
        var number = obj.IsOrdered && int.TryParse(obj.OrderedStart, out var start) ? start : 1;
        foreach (var item in obj.OfType<ListItemBlock>())
        {
            var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*") };
            var content = new StackPanel { Spacing = obj.IsLoose ? 8 : 2 };
            Grid.SetColumn(content, 1);
            Control marker;
            // An item counts as a task only when its first block is a paragraph whose first inline
            // is the task marker.
            if ((item.FirstOrDefault() as ParagraphBlock)?.Inline?.FirstChild is TaskList task)
            {
                // The toggle passes the task node and its new checked value to
                // renderer.TaskToggled, if a handler is set.
                marker = TaskListToggle.Create(new TaskCheckGlyph(task.Checked), task.Checked, value => renderer.TaskToggled?.Invoke(task, value));
                // The flag is set only while this item's children are written, and it is cleared
                // after them, so it never carries over to the next item.
                renderer.SkipNextTaskList = true;
            }
            else
            {
                // For an ordered list, the marker is the number followed by the source delimiter,
                // e.g. "4." or "4)". Any other list uses a bullet.
                marker = new TextBlock { Text = obj.IsOrdered ? $"{number}{obj.OrderedDelimiter}" : "•" };
            }

            // Task items advance the count too, so numbering stays in step with item position.
            number++;
            marker.Margin = new Thickness(4, 0, 8, 0);
            grid.Children.Add(marker);
            grid.Children.Add(content);
            renderer.Push(content);
            renderer.WriteChildren(item);
            renderer.Pop();
            renderer.SkipNextTaskList = false;
            list.Children.Add(grid);
        }

        renderer.WriteBlock(list);
    }
}

/// <summary>
/// A table: a grid of bordered cells, the header in row 0.
/// </summary>
public sealed class TableRenderer : AvaloniaObjectRenderer<Table>
{
    protected override void Write(AvaloniaRenderer renderer, Table obj)
    {
        var grid = new Grid();
        grid.Classes.Add("markdown-table");
        // The column count is the larger of the declared columns and the widest row.
        // DefaultIfEmpty keeps Max from throwing on a table with no rows.
        var columns = Math.Max(obj.ColumnDefinitions.Count, obj.OfType<TableRow>().Select(row => row.Count).DefaultIfEmpty(0).Max());
        for (int i = 0; i < columns; i++) grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        var rowIndex = 0;
        foreach (var row in obj.OfType<TableRow>())
        {
            grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
            var column = 0;
            foreach (var cell in row.OfType<TableCell>())
            {
                var content = new StackPanel();
                var border = new Border
                {
                    Child = content, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Padding = new Thickness(6, 3),
                    Background = row.IsHeader ? new SolidColorBrush(Colors.Gray, 0.15) : null
                };
                border.Classes.Add("markdown-table-cell");
                if (row.IsHeader) border.Classes.Add("markdown-table-header");
                Grid.SetRow(border, rowIndex);
                Grid.SetColumn(border, column);
                // A span of 0 or less is treated as 1, so every cell occupies at least one column.
                Grid.SetColumnSpan(border, Math.Max(1, cell.ColumnSpan));
                renderer.Push(content);
                renderer.WriteChildren(cell);
                renderer.Pop();
                // Bold is applied after the cell's children exist, and only to TextBlocks directly
                // in the cell panel.
                if (row.IsHeader) foreach (var text in content.Children.OfType<TextBlock>()) text.FontWeight = FontWeight.SemiBold;
                grid.Children.Add(border);
                // The next cell starts after the span. A cell at column 0 spanning 2 puts the next
                // cell at column 2.
                column += Math.Max(1, cell.ColumnSpan);
            }

            rowIndex++;
        }

        var copy = new MenuItem { Header = "Copy table" };
        // The viewer is found at click time; when the grid has no MarkdownViewer ancestor, nothing
        // happens. The bool is false here and true for the Markdown item below.
        copy.Click += (_, _) => _ = grid.FindAncestorOfType<MarkdownViewer>()?.CopyTableAsync(grid, false);
        var copyMarkdown = new MenuItem { Header = "Copy table as Markdown" };
        copyMarkdown.Click += (_, _) => _ = grid.FindAncestorOfType<MarkdownViewer>()?.CopyTableAsync(grid, true);
        grid.ContextMenu = new ContextMenu { ItemsSource = new[] { copy, copyMarkdown } };
        renderer.WriteBlock(grid);
    }
}

/// <summary>
/// A GitHub alert (note, tip, important, warning, caution): a coloured bordered block with its kind
/// as title; an extended alert with a fold suffix folds, and may carry its own title.
/// </summary>
public sealed class AlertBlockRenderer : AvaloniaObjectRenderer<AlertBlock>
{
    /// <summary>
    /// Keys match case-insensitively; any kind not listed falls back to gray.
    /// </summary>
    private static readonly Dictionary<string, Color> KindColors = new(StringComparer.OrdinalIgnoreCase)
    {
        ["note"] = Color.Parse("#0969DA"), ["tip"] = Color.Parse("#1A7F37"), ["important"] = Color.Parse("#8250DF"),
        ["warning"] = Color.Parse("#9A6700"), ["caution"] = Color.Parse("#CF222E")
    };

    protected override void Write(AvaloniaRenderer renderer, AlertBlock obj)
    {
        var kind = obj.Kind.ToString().ToLowerInvariant();
        var color = KindColors.GetValueOrDefault(kind, Colors.Gray);
        // Upper-cases the first letter of the kind: "warning" becomes "Warning". An empty kind
        // becomes "Note".
        var title = kind.Length == 0 ? "Note" : char.ToUpperInvariant(kind[0]) + kind[1..];
        var chevron = new AlertChevron();
        var header = new FoldHeader { Foreground = new SolidColorBrush(color), FontWeight = FontWeight.SemiBold, TextWrapping = TextWrapping.Wrap };
        header.Classes.Add("markdown-alert-title");
        var content = new StackPanel { Spacing = 8 };
        content.Classes.Add("markdown-alert-content");
        var extended = obj as ExtendedAlertBlock;
        renderer.Push(content);
        // A custom title is used only for an extended alert flagged as titled whose first block is
        // a paragraph with at least one inline.
        if (extended?.HasTitle == true && obj.FirstOrDefault() is ParagraphBlock { Inline.FirstChild: { } first })
        {
            // The title is the first line of the alert's first paragraph; the lines after it stay in the content.
            var inline = first;
            renderer.Push(header.Inlines);
            // Writes inlines into the header until the first line break or the end of the
            // paragraph; the break itself is not written.
            for (; inline is not null and not LineBreakInline; inline = inline.NextSibling) renderer.Write(inline);
            renderer.Pop();
            // Whatever follows the break is written as a paragraph into the content panel. The
            // alert's other blocks follow it.
            if (inline?.NextSibling is { } rest) ParagraphRenderer.Write(renderer, rest);
            foreach (var block in obj.Skip(1)) renderer.Write(block);
        }
        else
        {
            // Without a custom title, all children go into the content and the header shows the
            // capitalised kind.
            renderer.WriteChildren(obj);
            header.Inlines!.Add(new Run(title));
        }

        // This Pop pairs with the Push of the content panel before the branch.
        renderer.Pop();

        var section = new StackPanel { Spacing = 6 };
        section.Children.Add(header);
        section.Children.Add(content);
        // Only the left edge gets a border, 4 wide, in the kind's colour.
        var border = new Border { Child = section, BorderBrush = new SolidColorBrush(color), BorderThickness = new Thickness(4, 0, 0, 0), Padding = new Thickness(12, 6) };
        border.Classes.Add("markdown-alert");
        border.Classes.Add("markdown-alert-" + kind);
        AutomationProperties.SetName(border, title);
        // Folding applies only to an extended alert whose Fold is not None. The chevron goes
        // before the title, and GetFoldState is given whether Fold is Expanded.
        if (extended is { Fold: not AlertFold.None })
        {
            header.Inlines.Insert(0, new InlineUIContainer(chevron));
            CollapsibleAlert.Attach(border, header, chevron, content, renderer.GetFoldState(obj, extended.Fold == AlertFold.Expanded),
                renderer.FoldStateRecorder(obj));
        }

        renderer.WriteBlock(border);
    }
}

/// <summary>
/// The footnotes at the end: a rule, then each footnote with its number, anchored as fn-N.
/// </summary>
public sealed class FootnoteGroupRenderer : AvaloniaObjectRenderer<FootnoteGroup>
{
    protected override void Write(AvaloniaRenderer renderer, FootnoteGroup obj)
    {
        var panel = new StackPanel { Spacing = 4 };
        panel.Classes.Add("markdown-footnotes");
        // The separator comes first, so the rule sits above the first footnote.
        panel.Children.Add(new Separator());
        foreach (var footnote in obj.OfType<Footnote>())
        {
            // The grid is named fn- plus the footnote's order, e.g. fn-2, and that same name is
            // registered with AddAnchor below.
            var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*"), Name = $"fn-{footnote.Order}" };
            grid.Children.Add(new TextBlock { Text = $"{footnote.Order}.", Margin = new Thickness(0, 0, 8, 0) });
            var content = new StackPanel();
            Grid.SetColumn(content, 1);
            grid.Children.Add(content);
            renderer.Push(content);
            renderer.WriteChildren(footnote);
            renderer.Pop();
            renderer.AddAnchor(grid.Name, grid);
            panel.Children.Add(grid);
        }

        renderer.WriteBlock(panel);
    }
}

/// <summary>
/// A block of HTML-aligned content (<c>&lt;div align=...&gt;</c>, <c>&lt;p align=...&gt;</c>): its text aligned.
/// </summary>
internal sealed class HtmlAlignedBlockRenderer : AvaloniaObjectRenderer<HtmlAlignedBlock>
{
    protected override void Write(AvaloniaRenderer renderer, HtmlAlignedBlock obj)
    {
        var panel = new StackPanel { Spacing = 8 };
        // Children are written first so the alignment below can be applied to the controls they
        // produce.
        renderer.Push(panel);
        renderer.WriteChildren(obj);
        renderer.Pop();
        // Left is used for any alignment other than Center, Right and Justify.
        var alignment = obj.Alignment switch
        {
            HtmlAlignment.Center => (TextAlignment.Center, HorizontalAlignment.Center),
            HtmlAlignment.Right => (TextAlignment.Right, HorizontalAlignment.Right),
            HtmlAlignment.Justify => (TextAlignment.Justify, HorizontalAlignment.Stretch),
            _ => (TextAlignment.Left, HorizontalAlignment.Left)
        };
        foreach (var child in panel.Children)
        {
            // Text blocks align their text within full width. Other controls position themselves
            // instead, and justify stretches them.
            if (child is TextBlock text) text.TextAlignment = alignment.Item1;
            else child.HorizontalAlignment = alignment.Item2;
        }

        renderer.WriteBlock(panel);
    }
}
