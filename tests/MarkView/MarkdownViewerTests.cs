/*
 * Checks that markdown constructs render as Avalonia controls tagged with style classes. These
 * cover the default pipeline and the optional alert, figure, thinking and HTML-subset ones. Fence
 * renderers are checked both from the process-wide defaults and per viewer, and an edited text is
 * checked to reuse earlier blocks. The last check parses at the Markdig syntax level with no
 * control involved. Single finds the one control carrying a class, and Text concatenates every run
 * under a control.
 */
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using Avalonia.VisualTree;
using Markdig;
using Markdig.Extensions.Alerts;
using Markdig.Syntax;
using MarkView.Avalonia;
using MarkView.Avalonia.Extensions;

namespace UVtools.Tests.MarkView;

public class MarkdownViewerTests
{
    /// <summary>
    /// A viewer showing <paramref name="markdown"/> in a window.
    /// </summary>
    private static MarkdownViewer Show(string markdown, Action<MarkdownViewer>? setup = null)
    {
        var viewer = new MarkdownViewer();
        // The setup runs before Markdown is set, so the first render already uses the chosen
        // pipeline.
        setup?.Invoke(viewer);
        viewer.Markdown = markdown;
        new Window { Content = viewer, Width = 600, Height = 800 }.Show();
        return viewer;
    }

    private static List<Control> Controls(MarkdownViewer viewer) => viewer.Document!.GetSelfAndVisualDescendants().OfType<Control>().ToList();

    /// <summary>
    /// Assert.Single fails when no control or more than one carries the class.
    /// </summary>
    private static Control Single(MarkdownViewer viewer, string @class) => Assert.Single(Controls(viewer), control => control.Classes.Contains(@class));

    private static string Text(Control control) => string.Concat(control.GetSelfAndVisualDescendants().OfType<TextBlock>()
        .Select(text => text.Inlines is { Count: > 0 } ? string.Concat(Flatten(text.Inlines).Select(run => run.Text)) : text.Text));

    /// <summary>
    /// Spans are walked recursively, so runs nested in bold, italic or links count; other inlines
    /// add nothing.
    /// </summary>
    private static IEnumerable<Run> Flatten(InlineCollection inlines) =>
        inlines.SelectMany(inline => inline switch { Run run => [run], Span span => Flatten(span.Inlines), _ => Enumerable.Empty<Run>() });

    [AvaloniaFact]
    public void The_GitHub_pipeline_renders_every_construct()
    {
        var viewer = Show("""
            # Title

            Some *it* **bold** ~~gone~~ `code`[^1] and [a link](https://example.com).

            - one
            - [x] done

            | A | B |
            |---|---|
            | 1 | 2 |

            ```csharp
            var x = 1;
            ```

            > [!TIP]
            > A tip.

            <details>
            <summary>More</summary>

            Hidden.

            </details>

            [^1]: The note.
            """);

        Assert.Equal("Title", Text(Single(viewer, "markdown-h1")).Trim());
        var paragraph = (TextBlock)Controls(viewer).First(control => control.Classes.Contains("markdown-paragraph"));
        var spans = paragraph.Inlines!.OfType<Span>().ToList();
        Assert.Contains(spans, span => span is Italic);
        Assert.Contains(spans, span => span is Bold);
        Assert.Contains(spans, span => span.TextDecorations?.Any(decoration => decoration.Location == TextDecorationLocation.Strikethrough) == true);
        Assert.Contains(spans, span => span.Classes.Contains("markdown-link"));

        var list = (Panel)Single(viewer, "markdown-list");
        Assert.Equal(2, list.Children.Count);
        // The second item is a task, so its row Grid starts with a ToggleButton.
        Assert.IsType<ToggleButton>(((Grid)list.Children[1]).Children[0]);
        var table = (Grid)Single(viewer, "markdown-table");
        // A 2 by 2 table gives four cell children, header row included.
        Assert.Equal(4, table.Children.Count);
        Assert.Contains("language-csharp", Single(viewer, "markdown-code-block").Classes);
        Assert.Contains("A tip.", Text(Single(viewer, "markdown-alert-tip")));
        Assert.Contains("Hidden.", Text(Single(viewer, "markdown-details")));
        // The footnote renders as a control named fn-1, the name its anchor uses.
        Assert.Single(Controls(viewer), control => control.Name == "fn-1");
    }

    [AvaloniaFact]
    public void The_extra_pipelines_render_their_constructs()
    {
        // The "-" after the alert kind folds it, so its content starts hidden.
        var alerts = Show("> [!WARNING]- Careful\n> Folded text.", viewer => viewer.UseAlertBlocks());
        var warning = Single(alerts, "markdown-alert-warning");
        Assert.Equal("Careful", Text(Single(alerts, "markdown-alert-title"))); // the title line only
        Assert.Equal("Folded text.", Text(Single(alerts, "markdown-alert-content")));
        Assert.False(Single(alerts, "markdown-alert-content").IsVisible);

        var figure = Show("^^^\nA picture.\n^^^ The caption text", viewer => viewer.UseFigures());
        Assert.Contains("The caption text", Text(figure.Document!));

        var thinking = Show("<think>\nPondering.\n</think>\n\nAnswer.", viewer => viewer.UseThinkingBlocks());
        Assert.Contains("Pondering.", Text(Single(thinking, "markdown-thinking")));

        var subset = Show("Press <kbd>Ctrl</kbd> for <b>bold</b> and <sub>low</sub>.", viewer => viewer.Pipeline =
            new MarkdownPipelineBuilder().UseHtmlSubset().Build());
        // The HTML subset turns kbd, b and sub tags into classed controls and spans.
        Assert.Single(Controls(subset), control => control.Classes.Contains("markdown-html-kbd"));
        var text = (TextBlock)Single(subset, "markdown-paragraph");
        Assert.Contains(text.Inlines!.OfType<Span>(), span => span is Bold);
        Assert.Contains(text.Inlines!.OfType<Span>(), span => span.Classes.Contains("markdown-subscript"));
    }

    [AvaloniaFact]
    public void Fence_renderers_come_from_the_defaults_and_from_one_viewer()
    {
        // The defaults registry is shared by every viewer, so finally clears it for the other
        // checks.
        MarkdownViewerDefaults.Extensions.AddFenceRenderer("demo", (code, _) => new TextBlock { Text = "default " + code });
        try
        {
            var markdown = "```demo\nhello\n```";
            var viewer = Show(markdown);
            Assert.Equal("default hello", Text(Single(viewer, "markdown-fence-demo")));

            // The per-viewer renderer matches "demo" despite the different case and replaces the
            // default at once.
            viewer.UseFenceRenderer("DEMO", (code, _) => new TextBlock { Text = "own " + code });
            Assert.Equal("own hello", Text(Single(viewer, "markdown-fence-demo")));
            // A selection that takes part of the text before it copies the fence as its source.
            viewer.Markdown = "Intro.\n\n" + markdown;
            viewer.SelectAll();
            // Offset 2 starts inside "Intro.", yet the fence is copied whole as its source.
            viewer.Select(2, viewer.Selection!.Value.End);
            Assert.Equal("tro.\n\n" + markdown, viewer.GetSelectedMarkdown());
            // A new viewer still gets the default, so the override stayed on one viewer.
            Assert.Equal("default hello", Text(Single(Show(markdown), "markdown-fence-demo")));

            // Another language stays code.
            Assert.Single(Controls(Show("```other\nx\n```")), control => control.Classes.Contains("markdown-code-block"));
        }
        finally
        {
            MarkdownViewerDefaults.Extensions.Clear();
        }
    }

    [AvaloniaFact]
    public void A_changed_text_keeps_the_blocks_before_the_change()
    {
        var viewer = Show("# Kept\n\nfirst\n\nsecond");
        var kept = viewer.Document!.Children[0];
        viewer.Markdown = "# Kept\n\nfirst\n\nchanged";
        // The heading before the change stays the same control instance.
        Assert.Same(kept, viewer.Document!.Children[0]);
        Assert.Equal("changed", Text(viewer.Document.Children[^1]));
    }

    [Fact]
    public void The_parsers_group_details_alerts_thinking_and_strikethrough()
    {
        var pipeline = new MarkdownPipelineBuilder().UseGitHubExtensions().UseExtendedAlertBlocks().UseThinkingBlocks().Build();
        var document = Markdig.Markdown.Parse("""
            <details open>
            <summary>Sum</summary>

            Inside.

            </details>

            > [!NOTE]+ Title
            > Body.

            <think>
            Thought.
            </think>

            ~single~ ~~double~~
            """, pipeline);

        var types = document.Select(block => block.GetType().Name).ToList();
        // Each construct parses as one top-level block, in source order.
        Assert.Equal(["DetailsBlock", "ExtendedAlertBlock", "ThinkingBlock", "ParagraphBlock"], types);
        // dynamic reads Summary, StartsExpanded and HasClosingTag without a cast to the block
        // types.
        Assert.Equal("Sum", ((dynamic)document[0]).Summary);
        Assert.True(((dynamic)document[0]).StartsExpanded);
        Assert.True(((dynamic)document[2]).HasClosingTag);
        // GitHub strikes through with one tilde as with two.
        var emphasis = ((ParagraphBlock)document[3]).Inline!.Descendants<Markdig.Syntax.Inlines.EmphasisInline>().ToList();
        // Both emphasis inlines report a count of 2, so one tilde and two look the same to a
        // renderer.
        Assert.Equal([('~', 2), ('~', 2)], emphasis.Select(inline => (inline.DelimiterChar, (int)inline.DelimiterCount)));
    }
}
