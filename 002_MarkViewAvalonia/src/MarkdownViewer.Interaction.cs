using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Markdig.Extensions.TaskLists;
using MarkView.Avalonia.Extensions;
using MarkView.Avalonia.Rendering;
using MarkView.Avalonia.Rendering.Blocks;

namespace MarkView.Avalonia;

public partial class MarkdownViewer
{
    #region Events

    public static readonly RoutedEvent<TaskToggledEventArgs> TaskToggledEvent =
        RoutedEvent.Register<MarkdownViewer, TaskToggledEventArgs>(nameof(TaskToggled), RoutingStrategies.Bubble);

    public static readonly RoutedEvent<CopyingToClipboardEventArgs> CopyingToClipboardEvent =
        RoutedEvent.Register<MarkdownViewer, CopyingToClipboardEventArgs>(nameof(CopyingToClipboard), RoutingStrategies.Bubble);

    /// <summary>
    /// A task list item was ticked or unticked; the source is patched already.
    /// </summary>
    public event EventHandler<TaskToggledEventArgs>? TaskToggled
    {
        add => AddHandler(TaskToggledEvent, value);
        remove => RemoveHandler(TaskToggledEvent, value);
    }

    /// <summary>
    /// Text is about to be copied: a handler may change it or cancel.
    /// </summary>
    public event EventHandler<CopyingToClipboardEventArgs>? CopyingToClipboard
    {
        add => AddHandler(CopyingToClipboardEvent, value);
        remove => RemoveHandler(CopyingToClipboardEvent, value);
    }

    #endregion

    #region Images

    public static readonly RoutedEvent<SavingImageEventArgs> SavingImageEvent =
        RoutedEvent.Register<MarkdownViewer, SavingImageEventArgs>(nameof(SavingImage), RoutingStrategies.Bubble);

    /// <summary>
    /// The lightbox's save button was pressed: the host writes the image where the user wants it.
    /// </summary>
    public event EventHandler<SavingImageEventArgs>? SavingImage
    {
        add => AddHandler(SavingImageEvent, value);
        remove => RemoveHandler(SavingImageEvent, value);
    }

    /// <summary>
    /// The lightbox open over the document, or null.
    /// </summary>
    internal ImageLightbox? Lightbox { get; private set; }

    /// <summary>
    /// Shows an image of the document in the lightbox, over the document, to zoom and pan; Escape closes it.
    /// </summary>
    public void OpenLightbox(Image picture)
    {
        if (picture.Source is not { } source) return;
        CloseLightbox();
        var lightbox = Lightbox = new ImageLightbox(picture, this);
        lightbox.CloseRequested += CloseLightbox;
        lightbox.SaveRequested += () => RaiseEvent(new SavingImageEventArgs(
            ImageExport.GetFileName(picture) ?? ImageExport.DefaultFileName, ImageExport.GetFormats(source),
            (format, stream) => ImageExport.WriteAsync(source, ImageZoom.GetBackground(picture), format, stream)) { RoutedEvent = SavingImageEvent });
        lightbox.KeyDown += (_, e) =>
        {
            if (e.Key != Key.Escape) return;
            CloseLightbox();
            e.Handled = true;
        };
        _root.Children.Add(lightbox);
        lightbox.Focus();
    }

    public void CloseLightbox()
    {
        if (Lightbox is null) return;
        _root.Children.Remove(Lightbox);
        Lightbox = null;
        Focus();
    }

    /// <summary>
    /// Loaders for image URLs that files and HTTP can't serve, tried before the defaults' loaders.
    /// </summary>
    public IList<IImageLoader> ImageLoaders { get; } = new List<IImageLoader>();

    internal IEnumerable<IImageLoader> AllImageLoaders => ImageLoaders.Concat(MarkdownViewerDefaults.ImageLoaders);

    #endregion

    #region Contents and navigation

    /// <summary>
    /// The document's headings as a tree, down to <paramref name="maxDepth"/>.
    /// </summary>
    public IReadOnlyList<TocEntry> GetTableOfContents(int maxDepth = 6) =>
        TocEntry.BuildTree(_document?.Renderer.Headings.OfType<TextBlock>().Select(heading => (
            Level: Enumerable.Range(1, 6).First(level => heading.Classes.Contains($"markdown-h{level}")),
            Text: Rendering.MarkdownSelectableTextBlock.ExtractPlainText(heading.Inlines).Trim('\uFFFC', ' '),
            Slug: heading.Name ?? string.Empty)).ToList() ?? [], maxDepth);

    /// <summary>
    /// Scrolls to a heading or footnote by its anchor ("#slug" or "slug"), unfolding what hides it.
    /// </summary>
    /// <returns>False when the document has no such anchor.</returns>
    public bool ScrollToAnchor(string anchor)
    {
        var id = anchor.TrimStart('#');
        if (_document?.Renderer.Anchors.FirstOrDefault(pair => pair.Id == id).Target is not { } target) return false;
        HeadingFold.Reveal(target);
        ScrollTo(target);
        return true;
    }

    private SmoothScroll? _smoothScroll;

    /// <summary>
    /// Scrolls smoothly until <paramref name="target"/> is at the top of the view.
    /// </summary>
    private void ScrollTo(Control target)
    {
        _smoothScroll?.Stop();
        if (TopLevel.GetTopLevel(this) is not { } topLevel)
        {
            target.BringIntoView();
            return;
        }

        _smoothScroll = new SmoothScroll(_scrollViewer, () => target.BoundsIn(_content) is { } bounds
            ? Math.Clamp(bounds.Y, 0, Math.Max(0, _scrollViewer.Extent.Height - _scrollViewer.Viewport.Height))
            : null);
        _smoothScroll.Start(topLevel);
    }

    /// <summary>
    /// Follows a link: to its anchor in the document, else tells <see cref="LinkActivated"/>.
    /// </summary>
    internal void ActivateLink(Uri uri)
    {
        if (uri.OriginalString.StartsWith('#') && ScrollToAnchor(uri.OriginalString)) return;
        LinkActivated?.Invoke(this, uri);
    }

    #endregion

    #region Task lists

    private void OnTaskToggled(TaskList task, bool isChecked)
    {
        var source = Markdown ?? string.Empty;
        var start = task.Span.Start;
        var length = task.Span.Length;
        if (start < 0 || start + length > source.Length) return;
        var replacement = isChecked ? "[x]" : "[ ]";
        if (_session is not null) _session.PatchText(start, length, replacement);
        SetCurrentValue(MarkdownProperty, source.Remove(start, length).Insert(start, replacement));
        RaiseEvent(new TaskToggledEventArgs(isChecked, start, replacement.Length, task.Line) { RoutedEvent = TaskToggledEvent });
    }

    #endregion

    #region Selection and copy

    /// <summary>
    /// The selected characters of the document's plain text, or null.
    /// </summary>
    public (int Start, int End)? Selection => _document?.SelectionLayer.SelectedRange;

    public static readonly RoutedEvent<MarkdownSelectionChangedEventArgs> SelectionChangedEvent =
        RoutedEvent.Register<MarkdownViewer, MarkdownSelectionChangedEventArgs>(nameof(SelectionChanged), RoutingStrategies.Bubble);

    public event EventHandler<MarkdownSelectionChangedEventArgs>? SelectionChanged
    {
        add => AddHandler(SelectionChangedEvent, value);
        remove => RemoveHandler(SelectionChangedEvent, value);
    }

    private int? _dragStart;

    /// <summary>
    /// Where the selection that the keyboard extends started.
    /// </summary>
    private int? _selectionAnchor;

    /// <summary>
    /// Selects the characters from <paramref name="start"/> to <paramref name="end"/> of the document's plain text.
    /// </summary>
    public void Select(int start, int end)
    {
        if (_document is null) return;
        _document.SelectionLayer.SelectedRange = (Math.Min(start, end), Math.Max(start, end));
        _highlights.InvalidateVisual();
        RaiseEvent(new MarkdownSelectionChangedEventArgs { RoutedEvent = SelectionChangedEvent, IsSelecting = _dragStart is not null });
    }

    /// <summary>
    /// The document offset of the character under a point of the viewer, or null off the text.
    /// </summary>
    private int? OffsetAt(Point point)
    {
        foreach (var entry in _document?.SelectionLayer.Entries ?? [])
        {
            if (entry.TextBlock is not { IsEffectivelyVisible: true } text || text.BoundsIn(this) is not { } bounds
                || !bounds.Contains(point)) continue;
            var hit = text.TextLayout.HitTestPoint(point - bounds.Position - new Point(text.Padding.Left, text.Padding.Top));
            return entry.AbsStart + Math.Clamp(hit.TextPosition + (hit.IsTrailing ? 1 : 0), 0, entry.PlainText.Length);
        }

        return null;
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed || e.Handled) return;
        _dragStart = _selectionAnchor = OffsetAt(e.GetPosition(this));
        if (_dragStart is { } start) Select(start, start);
        Focus();
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        if (_dragStart is { } start && OffsetAt(e.GetPosition(this)) is { } end) Select(start, end);
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);
        _dragStart = null;
    }

    public void SelectAll()
    {
        if (_document?.SelectionLayer.Entries is { Count: > 0 } entries) Select(0, entries[^1].AbsEnd);
    }

    /// <summary>
    /// The selection as Markdown; all of it gives the source as it is.
    /// </summary>
    public string GetSelectedMarkdown() =>
        _document is null ? string.Empty : SelectionMarkdownWriter.Write(_document.SelectionLayer, _document.RootPanel, null, Markdown);

    /// <summary>
    /// The selection as plain text, a line a shown text block; an embedded control gives its copy text, and the text inside it no line of its own.
    /// </summary>
    public string GetSelectedText() => _document?.SelectionLayer.SelectedRange is not { } range ? string.Empty
        : string.Join("\n", _document.SelectionLayer.Entries.Where(entry => entry.AbsEnd > range.Start && entry.AbsStart < range.End
                && !_document.SelectionLayer.IsHidden(entry) && !entry.Element.GetLogicalAncestors().OfType<TextBlock>().Any())
            .Select(entry => SelectionMarkdownWriter.RawText(entry, Math.Max(0, range.Start - entry.AbsStart), Math.Min(entry.PlainText.Length, range.End - entry.AbsStart))));

    /// <summary>
    /// Copies the selection as plain text, after <see cref="CopyingToClipboard"/>.
    /// </summary>
    public Task CopySelectionAsTextAsync() => CopyAsync(MarkdownCopyOrigin.Selection, GetSelectedText(), null);

    /// <summary>
    /// Copies the selection as Markdown, with its HTML, after <see cref="CopyingToClipboard"/>.
    /// </summary>
    public Task CopySelectionAsMarkdownAsync()
    {
        var markdown = GetSelectedMarkdown();
        return CopyAsync(MarkdownCopyOrigin.SelectionAsMarkdown, markdown, Markdig.Markdown.ToHtml(markdown, EffectivePipeline));
    }

    /// <summary>
    /// Copies a table of the document: as tab-separated values, or as Markdown.
    /// </summary>
    public Task CopyTableAsync(Grid table, bool asMarkdown)
    {
        if (_document is null) return Task.CompletedTask;
        return asMarkdown
            ? CopyAsync(MarkdownCopyOrigin.TableAsMarkdown, SelectionMarkdownWriter.WriteTable(_document.SelectionLayer, table), null)
            : CopyAsync(MarkdownCopyOrigin.Table, TableCopy.ToTabSeparatedValues(table, _document.SelectionLayer), null);
    }

    /// <summary>
    /// Puts text, and its HTML when given, on the clipboard, unless a <see cref="CopyingToClipboard"/> handler cancels.
    /// </summary>
    private async Task CopyAsync(MarkdownCopyOrigin origin, string text, string? html)
    {
        var args = new CopyingToClipboardEventArgs(origin, text, html) { RoutedEvent = CopyingToClipboardEvent };
        RaiseEvent(args);
        if (args.Cancel || args.Text.Length == 0 || TopLevel.GetTopLevel(this)?.Clipboard is not { } clipboard) return;
        var item = new DataTransferItem();
        item.SetText(args.Text);
        if (args.Html is { } htmlText && HtmlClipboardFormat.IsSupported) HtmlClipboardFormat.Set(item, htmlText);
        var data = new DataTransfer();
        data.Add(item);
        await clipboard.SetDataAsync(data);
    }

    protected override async void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (e.Key == Key.Tab && _document?.LinkLayer.Stops is { Count: > 0 } stops)
        {
            // Tab and Shift+Tab step through the links; Enter follows the focused one.
            var step = e.KeyModifiers.HasFlag(KeyModifiers.Shift) ? -1 : 1;
            var index = ((_highlights.FocusedLink is { } current ? IndexOf(stops, current) : -step) + step + stops.Count) % stops.Count;
            _highlights.FocusedLink = stops[index];
            HeadingFold.Reveal(stops[index].TextBlock);
            ScrollTo(stops[index].TextBlock);
            _highlights.InvalidateVisual();
            e.Handled = true;
            return;
        }

        if (e.KeyModifiers.HasFlag(KeyModifiers.Shift) && Selection is { } range && _document is not null
            && e.Key is Key.Left or Key.Right or Key.Up or Key.Down)
        {
            // Shift and the arrows move the selection's end: by a character, or to the start or end of the text block.
            var anchor = _selectionAnchor ??= range.Start;
            var end = range.Start == anchor ? range.End : range.Start;
            var entries = _document.SelectionLayer.Entries;
            var index = Math.Max(0, entries.Count(candidate => candidate.AbsStart <= end) - 1);
            var entry = entries[index];
            end = e.Key switch
            {
                Key.Left => end - 1,
                Key.Right => end + 1,
                Key.Up => end > entry.AbsStart ? entry.AbsStart : entries[Math.Max(0, index - 1)].AbsStart,
                _ => end < entry.AbsEnd ? entry.AbsEnd : entries[Math.Min(entries.Count - 1, index + 1)].AbsEnd
            };
            Select(anchor, Math.Clamp(end, 0, entries[^1].AbsEnd));
            e.Handled = true;
            return;
        }

        if (e.Key == Key.Enter && _highlights.FocusedLink is { } link)
        {
            _document?.LinkLayer.Activate(link);
            e.Handled = true;
            return;
        }

        if (!e.KeyModifiers.HasFlag(KeyModifiers.Control)) return;
        if (e.Key == Key.A) SelectAll();
        else if (e.Key == Key.C && e.KeyModifiers.HasFlag(KeyModifiers.Shift)) await CopySelectionAsTextAsync();
        else if (e.Key == Key.C) await CopySelectionAsMarkdownAsync();
        else return;
        e.Handled = true;
    }

    #endregion

    #region Find

    /// <summary>
    /// The matches of the last <see cref="Find"/>, drawn highlighted.
    /// </summary>
    internal IReadOnlyList<FindMatch> Matches => _highlights.Matches;

    /// <summary>
    /// Finds <paramref name="text"/> in the document: highlights every match and scrolls to the
    /// first, unfolding what hides it.
    /// </summary>
    /// <returns>How many matches.</returns>
    public int Find(string text, MarkdownFindOptions options = MarkdownFindOptions.None)
    {
        var matches = new List<FindMatch>();
        if (_document is not null && text.Length > 0)
        {
            var comparison = options.HasFlag(MarkdownFindOptions.MatchCase) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            foreach (var entry in _document.SelectionLayer.Entries.Where(entry => entry.TextBlock is not null))
            {
                for (var at = entry.PlainText.IndexOf(text, comparison); at >= 0; at = entry.PlainText.IndexOf(text, at + text.Length, comparison))
                {
                    if (options.HasFlag(MarkdownFindOptions.WholeWord) && (IsWordAt(entry.PlainText, at - 1) || IsWordAt(entry.PlainText, at + text.Length))) continue;
                    matches.Add(new FindMatch(entry, at, text.Length));
                }
            }
        }

        _highlights.Show(matches);
        if (matches.Count > 0)
        {
            HeadingFold.Reveal(matches[0].Entry.Element);
            ScrollTo(matches[0].Entry.Element);
        }

        return matches.Count;
    }

    private static int IndexOf(IReadOnlyList<LinkFocusTarget> stops, LinkFocusTarget stop)
    {
        for (var i = 0; i < stops.Count; i++)
            if (ReferenceEquals(stops[i].Link, stop.Link)) return i;
        return -1;
    }

    private static bool IsWordAt(string text, int index) => index >= 0 && index < text.Length && char.IsLetterOrDigit(text[index]);

    /// <summary>
    /// Draws the find matches over the document.
    /// </summary>
    private sealed class HighlightLayer : Control
    {
        /// <summary>
        /// The selection it draws, or null.
        /// </summary>
        public DocumentSelectionLayer? Selection { get; set; }

        /// <summary>
        /// The link Tab moved to, framed; null for none.
        /// </summary>
        public LinkFocusTarget? FocusedLink { get; set; }

        public IReadOnlyList<FindMatch> Matches { get; private set; } = [];

        public HighlightLayer()
        {
            IsHitTestVisible = false;
            // The highlights follow the text when the layout moves it (a fold, a resize, an image loaded).
            LayoutUpdated += (_, _) => InvalidateVisual();
        }

        public void Show(IReadOnlyList<FindMatch> matches)
        {
            Matches = matches;
            InvalidateVisual();
        }

        public override void Render(DrawingContext context)
        {
            var brush = new SolidColorBrush(Colors.Orange, 0.4);
            var selection = Selection?.SelectedRange is { } range && range.End > range.Start
                ? Selection.Entries.Where(entry => entry.AbsEnd > range.Start && entry.AbsStart < range.End)
                    .Select(entry => new FindMatch(entry, Math.Max(0, range.Start - entry.AbsStart),
                        Math.Min(entry.PlainText.Length, range.End - entry.AbsStart) - Math.Max(0, range.Start - entry.AbsStart)))
                : [];
            foreach (var match in selection)
            {
                if (match.Entry.TextBlock is not { } text || match.GetBounds() is not { } bounds
                    || text.TranslatePoint(bounds.Position, this) is not { } origin) continue;
                context.FillRectangle(new SolidColorBrush(Colors.DodgerBlue, 0.35), new Rect(origin, bounds.Size));
            }

            if (FocusedLink is { TextBlock: var linkText } focused && LinkRange(linkText.Inlines, focused.Link) is { } linkRange)
            {
                foreach (var rectangle in linkText.TextLayout.HitTestTextRange(linkRange.Start, linkRange.Length))
                {
                    if (linkText.TranslatePoint(rectangle.Position + new Vector(linkText.Padding.Left, linkText.Padding.Top), this) is { } origin)
                        context.DrawRectangle(null, new Pen(Brushes.DodgerBlue, 2), new Rect(origin, rectangle.Size).Inflate(2));
                }
            }

            foreach (var match in Matches)
            {
                if (match.Entry.TextBlock is not { } text || match.GetBounds() is not { } bounds
                    || text.TranslatePoint(bounds.Position, this) is not { } origin) continue;
                context.FillRectangle(brush, new Rect(origin, bounds.Size));
            }
        }
    }

    /// <summary>
    /// Where a link's text starts in its text block, and its length.
    /// </summary>
    private static (int Start, int Length)? LinkRange(InlineCollection? inlines, Span link)
    {
        var position = 0;
        bool Walk(InlineCollection collection)
        {
            foreach (var inline in collection)
            {
                if (ReferenceEquals(inline, link)) return true;
                if (inline is Span span && Walk(span.Inlines)) return true;
                if (inline is not Span) position += inline is Run run ? run.Text?.Length ?? 0 : 1;
            }

            return false;
        }

        return inlines is not null && Walk(inlines)
            ? (position, Rendering.MarkdownSelectableTextBlock.ExtractPlainText(link.Inlines).Length)
            : null;
    }

    #endregion
}
