using Avalonia.Controls.Documents;
using Markdig.Renderers;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;
using MarkView.Avalonia.Extensions;
using MarkView.Avalonia.Parsing;
using MarkView.Avalonia.Rendering.Blocks;
using MarkView.Avalonia.Rendering.Containers;
using MarkView.Avalonia.Rendering.Inlines;
using Inline = Avalonia.Controls.Documents.Inline;

namespace MarkView.Avalonia.Rendering;

/// <summary>
/// Renders a Markdown document into Avalonia controls: blocks into panels, inlines into the
/// inlines of text blocks.
/// </summary>
public class AvaloniaRenderer : RendererBase
{
    #region Members

    private static readonly AttachedProperty<Block?> TopLevelBlockProperty =
        AvaloniaProperty.RegisterAttached<Control, Block?>("TopLevelBlock", typeof(AvaloniaRenderer));

    private readonly Stack<IContainer> _containers = new();
    private readonly ThemeLookup _themes = ThemeLookup.ForApplication();
    private readonly List<Control> _headings = new();
    private readonly List<(string Id, Control Target)> _anchors = new();
    private readonly Dictionary<int, DateTime> _thinkingStarts = new();

    #endregion

    #region Properties

    /// <summary>
    /// The panel the document's top-level blocks go into.
    /// </summary>
    public StackPanel RootPanel { get; private set; } = new();

    public SlugGenerator SlugGenerator { get; } = new();

    public int HeadingCount => _headings.Count;

    /// <summary>
    /// The heading controls, in document order.
    /// </summary>
    public IReadOnlyList<Control> Headings => _headings;

    public int AnchorCount => _anchors.Count;

    /// <summary>
    /// The anchors (heading slugs, footnotes) and the controls they point at.
    /// </summary>
    public IReadOnlyList<(string Id, Control Target)> Anchors => _anchors;

    /// <summary>
    /// Whether a paragraph's inlines are being written.
    /// </summary>
    public bool IsWritingParagraph { get; set; }

    /// <summary>
    /// Set by a list item that draws its own task toggle, so the task glyph inline is skipped once.
    /// </summary>
    public bool SkipNextTaskList { get; set; }

    /// <summary>
    /// Whether the text is still arriving.
    /// </summary>
    public bool IsStreaming { get; set; }

    /// <summary>
    /// The URL relative links resolve against, or null.
    /// </summary>
    public Uri? BaseUrl { get; set; }

    /// <summary>
    /// The factories that render fenced code of a language, by language, ignoring case.
    /// </summary>
    public IDictionary<string, FenceRendererFactory> FenceRenderers { get; } = new Dictionary<string, FenceRendererFactory>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The fold states the user gave blocks, by block kind and start; a viewer keeps them across renderers.
    /// </summary>
    internal Dictionary<(Type, int), bool> FoldStates { get; init; } = new();

    /// <summary>
    /// How images fit the width of the document.
    /// </summary>
    public ImageResizeMode ImageResizeMode { get; set; }

    /// <summary>
    /// The loaders images try first.
    /// </summary>
    public IEnumerable<IImageLoader> ImageLoaders { get; set; } = [];

    /// <summary>
    /// Called when a task list item is toggled, with its task inline and the new state.
    /// </summary>
    public Action<Markdig.Extensions.TaskLists.TaskList, bool>? TaskToggled { get; set; }

    #endregion

    #region Constructor

    public AvaloniaRenderer()
    {
        // Order matters: custom fences before code blocks, alerts before quotes.
        ObjectRenderers.AddRange([
            new CustomFenceRenderer(), new CodeBlockRenderer(), new HeadingRenderer(), new ParagraphRenderer(),
            new AlertBlockRenderer(), new QuoteBlockRenderer(), new ListRenderer(), new TableRenderer(),
            new ThematicBreakRenderer(), new FooterBlockRenderer(), new CustomContainerRenderer(), new DefinitionListRenderer(),
            new DetailsBlockRenderer(), new ThinkingBlockRenderer(), new YamlFrontMatterBlockRenderer(), new FootnoteGroupRenderer(),
            new HtmlAlignedBlockRenderer(), new FigureCaptionRenderer(),
            new LiteralInlineRenderer(), new EmphasisInlineRenderer(), new LinkInlineRenderer(), new CodeInlineRenderer(),
            new AutolinkInlineRenderer(), new LineBreakInlineRenderer(), new HtmlInlineRenderer(), new HtmlEntityInlineRenderer(),
            new HtmlElementInlineRenderer(), new DelimiterInlineRenderer(), new FootnoteLinkRenderer(), new AbbreviationInlineRenderer(),
            new SmartyPantInlineRenderer(), new TaskListRenderer()
        ]);
        BeginDocument();
    }

    #endregion

    #region Document

    public override object Render(MarkdownObject markdownObject)
    {
        Write(markdownObject);
        return RootPanel;
    }

    /// <summary>
    /// Starts a new document in a new root panel.
    /// </summary>
    public void BeginDocument()
    {
        RootPanel = new StackPanel { Spacing = 12 };
        RootPanel.Classes.Add("markdown-document");
        _containers.Clear();
        _containers.Push(new BlockContainer(RootPanel));
        _headings.Clear();
        _anchors.Clear();
        SlugGenerator.Reset();
    }

    /// <summary>
    /// Writes a top-level block into the root panel, tagging each control it adds with it.
    /// </summary>
    public void WriteTopLevel(Block block)
    {
        var first = RootPanel.Children.Count;
        Write(block);
        var direction = TextDirection.OfLayout(block, true);
        for (var i = first; i < RootPanel.Children.Count; i++)
        {
            RootPanel.Children[i].SetValue(TopLevelBlockProperty, block);
            // Text of a right-to-left script lays out from the right.
            if (direction is { } flow) RootPanel.Children[i].FlowDirection = flow;
        }
    }

    public static Block? GetTopLevelBlock(Control control) => control.GetValue(TopLevelBlockProperty);

    public void TruncateHeadings(int count) => _headings.RemoveRange(count, _headings.Count - count);

    public void TruncateAnchors(int count) => _anchors.RemoveRange(count, _anchors.Count - count);

    /// <summary>
    /// Records a heading, and its slug as an anchor.
    /// </summary>
    internal void AddHeading(Control heading, string slug)
    {
        _headings.Add(heading);
        AddAnchor(slug, heading);
    }

    internal void AddAnchor(string id, Control target) => _anchors.Add((id, target));

    /// <summary>
    /// Folds away what follows each folded heading, in every panel that holds headings.
    /// </summary>
    public void ApplyHeadingFolds()
    {
        foreach (var panel in _headings.Select(heading => heading.Parent).OfType<Panel>().Distinct()) HeadingFold.Apply(panel);
    }

    /// <summary>
    /// Whether the block was rendered from text that may still change: the open tail while streaming.
    /// </summary>
    public bool IsProvisional(Block block) => IsStreaming && block.IsOpen;

    #endregion

    #region Containers

    public void Push(Panel panel) => _containers.Push(new BlockContainer(panel));

    public void Push(InlineCollection? inlines) => _containers.Push(new InlineContainer(inlines ?? new InlineCollection()));

    public void Pop() => _containers.Pop();

    public void WriteBlock(Control control) => _containers.Peek().Add(control);

    /// <summary>
    /// Writes an inline into the current text; outside of one, into a new text block.
    /// </summary>
    public void WriteInline(Inline inline)
    {
        if (_containers.Peek() is InlineContainer inlines)
        {
            inlines.Add(inline);
            return;
        }

        var textBlock = new MarkdownSelectableTextBlock { TextWrapping = TextWrapping.Wrap, Renderer = this };
        textBlock.Inlines!.Add(inline);
        WriteBlock(textBlock);
    }

    public void WriteInline(Control control) => _containers.Peek().Add(control);

    /// <summary>
    /// Writes text, joined to the text just written.
    /// </summary>
    public void WriteText(ReadOnlySpan<char> text)
    {
        if (_containers.Peek() is InlineContainer inlines) inlines.AddText(text);
        else WriteInline(new Run(text.ToString()));
    }

    /// <summary>
    /// Writes the inlines of a leaf block.
    /// </summary>
    public void WriteLeafInline(LeafBlock leaf)
    {
        for (var inline = leaf.Inline?.FirstChild; inline is not null; inline = inline.NextSibling) Write(inline);
    }

    #endregion

    #region Look and state

    public void ApplyTheme(StyledElement element, string key) => element.Theme = _themes.Get(key);

    /// <summary>
    /// Whether the text around an inline runs right to left.
    /// </summary>
    public bool IsRightToLeft(Markdig.Syntax.Inlines.Inline inline) =>
        TextDirection.Detect(inline.Parent) == FlowDirection.RightToLeft;

    /// <summary>
    /// A link's URL, resolved against <see cref="BaseUrl"/> when relative.
    /// </summary>
    public string ResolveUrl(string url) =>
        BaseUrl is null || url.StartsWith('#') || Uri.IsWellFormedUriString(url, UriKind.Absolute) || !Uri.TryCreate(BaseUrl, url, out var resolved)
            ? url
            : resolved.ToString();

    private static (Type, int) FoldKey(Block block) => (block.GetType(), block.Span.Start);

    /// <summary>
    /// The fold state of a block from an earlier render, else <paramref name="defaultValue"/>.
    /// </summary>
    public bool GetFoldState(Block block, bool defaultValue) => FoldStates.GetValueOrDefault(FoldKey(block), defaultValue);

    /// <summary>
    /// Keeps the fold state the user gives the block for the next renders.
    /// </summary>
    public Action<bool> FoldStateRecorder(Block block)
    {
        var key = FoldKey(block);
        return expanded => FoldStates[key] = expanded;
    }

    /// <summary>
    /// How long a thinking block took: from when it was first seen thinking to when it closed; null
    /// when it never streamed.
    /// </summary>
    internal TimeSpan? MeasureThinking(ThinkingBlock block, bool thinking)
    {
        if (thinking)
        {
            _thinkingStarts.TryAdd(block.Span.Start, DateTime.UtcNow);
            return null;
        }

        return _thinkingStarts.TryGetValue(block.Span.Start, out var start) ? DateTime.UtcNow - start : null;
    }

    #endregion
}
