using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using Markdig.Extensions.Abbreviations;
using Markdig.Extensions.Footnotes;
using Markdig.Syntax;
using MarkView.Avalonia.Rendering;
using MarkView.Avalonia.Rendering.Blocks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MarkView.Avalonia.Rendering;

/// <summary>
/// Owns the per-document render state (the renderer, the selection layer,
/// the link-focus layer) and one record per top-level block, so an update
/// keeps the unchanged leading blocks and rewrites only the rest.
/// </summary>
internal sealed class LiveDocument
{
    private readonly List<BlockRecord> _records = new();
    private List<string> _invalidationKeys = new();

    public LiveDocument(AvaloniaRenderer renderer, Action<Inlines.MarkdownHyperlink> activateLink)
    {
        Renderer = renderer;
        renderer.BeginDocument();
        SelectionLayer = new DocumentSelectionLayer();
        LinkLayer = new LinkFocusLayer(activateLink);
    }

    public AvaloniaRenderer Renderer { get; }
    public DocumentSelectionLayer SelectionLayer { get; }
    public LinkFocusLayer LinkLayer { get; }
    public StackPanel RootPanel => Renderer.RootPanel;

    public MarkdownDocument? Document { get; private set; }

    public int BlockCount => _records.Count;

    /// <summary>
    /// Update the render tree from a freshly parsed document,
    /// reusing the existing render tree for blocks that have not
    /// changed since the last parse.
    /// </summary>
    /// <param name="document">The new MarkdownDocument.</param>
    /// <param name="focusedElement">
    /// Element owning keyboard focus before this render. If it lives in a
    /// discarded subtree, it is reported separately from the cut index so
    /// the caller can move focus out along with the eviction. null when
    /// focus is outside the document (e.g. on the source editor).
    /// </param>
    /// <returns>
    /// Where eviction ended and why, and whether focus was discarded.
    /// </returns>
    public UpdateResult Update(MarkdownDocument document, IInputElement? focusedElement = null)
    {
        var invalidationKeys = CollectInvalidationKeys(document);
        var keysMatch = invalidationKeys.SequenceEqual(_invalidationKeys, StringComparer.Ordinal);
        var reusable = keysMatch ? ReusablePrefix(_records, document) : 0;
        // A growing tail is only considered when every block but the last was kept, so the tail is
        // the last record; keys that differ make every later inline suspect, so nothing is reused.
        var growingTail = keysMatch && reusable == _records.Count - 1
            ? GrowingTailFor(_records[reusable], document, reusable)
            : null;
        // Children of the tail are compared against the new container's children the same way
        // top-level blocks are, so a list that gained one item keeps all its earlier items.
        var reusableTailChildren = growingTail is null
            ? 0 : ReusablePrefix(growingTail.Children, (ContainerBlock)document[reusable]);

        var surviving = Sum(_records, reusable);
        var cutChild = surviving.Children;
        var cutEntry = 0;
        if (growingTail is not null)
        {
            var tailSurviving = Sum(growingTail.Children, reusableTailChildren);
            // The shell's own root-panel children stay, so the root cut moves past them and the
            // cut inside the tail's panel takes over.
            cutChild += growingTail.Shell.Children;
            cutEntry = tailSurviving.Children;
            surviving += growingTail.Shell + tailSurviving;
        }
        // Focus is checked before anything is removed, since once the controls leave the tree
        // their ancestors can no longer be walked.
        var focusMoved = IsInDiscarded(focusedElement,
            RootPanel.Children.Skip(cutChild).Concat(
                growingTail?.Panel.Children.Skip(cutEntry) ?? Array.Empty<Control>()));
        // Taken before truncation so a render that discards and re-adds the same number of
        // headings is still told apart from one that changed nothing.
        var headingsDiscarded = Renderer.HeadingCount - surviving.Headings;

        // Every per-document sequence is cut to the surviving totals, so the counts recorded per
        // block must add up exactly to what each write appended.
        RootPanel.Children.RemoveRange(cutChild, RootPanel.Children.Count - cutChild);
        growingTail?.Panel.Children.RemoveRange(cutEntry, growingTail.Panel.Children.Count - cutEntry);
        SelectionLayer.TruncateTo(surviving.Entries);
        LinkLayer.TruncateTo(surviving.Stops, surviving.Targets);
        Renderer.TruncateAnchors(surviving.Anchors);
        Renderer.TruncateHeadings(surviving.Headings);
        Renderer.SlugGenerator.TruncateTo(surviving.Slugs);

        if (growingTail is { } tail)
        {
            var block = (ContainerBlock)document[reusable];
            // The tail record is rebuilt from the surviving children, so its stale children are
            // dropped before writing resumes at the cut.
            tail.Children.RemoveRange(reusableTailChildren, tail.Children.Count - reusableTailChildren);
            WriteChildren(block, tail, reusableTailChildren);
            _records[reusable] = TailRecord(block, tail);
            // The tail now counts as kept, so the loop below starts with the first block after it.
            reusable++;
        }

        _records.RemoveRange(reusable, _records.Count - reusable);
        for (var i = reusable; i < document.Count; i++)
        {
            var block = document[i];
            // Only the last block may be written as a growing shell; any earlier block is followed
            // by more content and will not grow.
            var record = i == document.Count - 1
                && block is ContainerBlock container
                && GrowingRendererFor(container) is { } growingRenderer
                    ? WriteGrowing(container, growingRenderer)
                    : Write(block, RootPanel, Renderer.WriteTopLevel);
            _records.Add(record);
        }

        HeadingFold.Apply(RootPanel);
        Renderer.ApplyHeadingFolds();

        Document = document;
        _invalidationKeys = invalidationKeys;
        return new(
            Kept: reusable - (growingTail is null ? 0 : 1),
            HeadingsChanged: headingsDiscarded > 0 || Renderer.HeadingCount != surviving.Headings,
            FocusLost: focusMoved);
    }

    private BlockRecord Write(Block block, Panel panel, Action<Block> write)
    {
        // Counts are taken before and after the write; the difference is what this block added.
        // Example: 4 children before and 6 after gives 2.
        var child = Snapshot(panel);
        write(block);
        MarkdownViewer.RegisterBlocks(SelectionLayer, panel, child.Children);
        for (var i = child.Children; i < panel.Children.Count; i++)
            LinkLayer.Collect(panel.Children[i]);
        return new(
            block.GetType(),
            block.Span.Start,
            block.Span.End,
            block.IsOpen,
            Renderer.IsProvisional(block),
            Snapshot(panel) - child);
    }

    /// <summary>
    /// Write the container as a shell and its children one by one into the
    /// shell's panel, so a later update can resume inside it.
    /// </summary>
    private BlockRecord WriteGrowing(ContainerBlock container, IGrowingBlockRenderer growingRenderer)
    {
        Panel? panel = null;
        var shell = Write(container, RootPanel, _ =>
            panel = growingRenderer.WriteShell(Renderer, container));
        if (panel is null)
            return shell;
        var tail = new GrowingTail(
            growingRenderer,
            growingRenderer.ShellKey(Renderer, container),
            panel,
            shell.Counts,
            new());
        WriteChildren(container, tail, 0);
        return TailRecord(container, tail);
    }

    /// <summary>
    /// Write the container's children from <paramref name="start"/> on into
    /// the tail's panel, recording each one.
    /// </summary>
    private void WriteChildren(ContainerBlock container, GrowingTail tail, int start)
    {
        // Children are written into the shell's panel rather than the root panel, and Pop must
        // follow so later top-level blocks go back to the root.
        Renderer.Push(tail.Panel);
        for (var i = start; i < container.Count; i++)
            tail.Children.Add(Write(container[i], tail.Panel, Renderer.Write));
        Renderer.Pop();

        HeadingFold.Apply(tail.Panel);
    }

    private BlockRecord TailRecord(ContainerBlock container, GrowingTail tail) =>
        new(
            container.GetType(),
            container.Span.Start,
            container.Span.End,
            container.IsOpen,
            Renderer.IsProvisional(container),
            // Every count includes the children except Children itself: the
            // children live in the shell's panel, not in the root panel.
            (tail.Shell + Sum(tail.Children, tail.Children.Count)) with
            {
                Children = tail.Shell.Children
            },
            tail);

    private GrowingTail? GrowingTailFor(BlockRecord record, MarkdownDocument document, int index)
    {
        if (record.Tail is not { } tail
            || index >= document.Count
            || document[index] is not ContainerBlock container)
            return null;
        if (record.BlockType != container.GetType()
            || record.SpanStart != container.Span.Start
            || !Equals(tail.Renderer.ShellKey(Renderer, container), tail.Key))
            return null;
        return tail;
    }

    private IGrowingBlockRenderer? GrowingRendererFor(ContainerBlock container)
    {
        foreach (var renderer in Renderer.ObjectRenderers)
        {
            // The first renderer that accepts the type decides; if it cannot grow, no later
            // renderer is tried.
            if (renderer.Accept(Renderer, container.GetType()))
                return renderer as IGrowingBlockRenderer;
        }
        return null;
    }

    private Counts Snapshot(Panel panel) => new(
        panel.Children.Count,
        SelectionLayer.EntryCount,
        LinkLayer.StopCount,
        LinkLayer.TargetCount,
        Renderer.AnchorCount,
        Renderer.HeadingCount,
        Renderer.SlugGenerator.Count);

    private static Counts Sum(List<BlockRecord> records, int count)
    {
        var result = default(Counts);
        for (var i = 0; i < count; i++)
            result += records[i].Counts;
        return result;
    }

    /// <summary>
    /// Reference definitions, footnote labels, and the abbreviation table
    /// change what every later inline renders as.
    /// </summary>
    private static List<string> CollectInvalidationKeys(MarkdownDocument document)
    {
        // The keys are compared in order and ordinally, so reordering definitions also counts as a
        // change.
        var result = new List<string>();
        foreach (var block in document)
        {
            switch (block)
            {
                case LinkReferenceDefinitionGroup links:
                    foreach (var definition in links.OfType<LinkReferenceDefinition>())
                        result.Add($"{definition.Label}\0{definition.Url}\0{definition.Title}");
                    break;
                case FootnoteGroup footnotes:
                    foreach (var footnote in footnotes.OfType<Footnote>())
                        result.Add(footnote.Label ?? "");
                    break;
            }
        }
        if (document.GetAbbreviations() is { } abbreviations)
        {
            foreach (var (term, abbreviation) in abbreviations)
                result.Add($"{term}\0{abbreviation.Text}");
        }
        return result;
    }

    /// <summary>
    /// The number of leading records whose blocks are unchanged, so their
    /// controls can be kept.
    /// </summary>
    private static int ReusablePrefix(List<BlockRecord> records, ContainerBlock blocks)
    {
        var limit = Math.Min(records.Count, blocks.Count);
        var last = records.Count - 1;
        var reusable = 0;
        while (reusable < limit)
        {
            var record = records[reusable];
            var block = blocks[reusable];
            // A provisional or still-open last block may change once more text arrives, and an end
            // offset that moved means the content changed, so any of these stops reuse there.
            if (record.WasProvisional
                || record.WasOpen && reusable == last
                || record.SpanEnd != block.Span.End
                || record.BlockType != block.GetType()
                || record.SpanStart != block.Span.Start)
            {
                break;
            }
            reusable++;
        }
        return reusable;
    }

    /// <summary>
    /// Whether the focused element lies in one of the discarded controls;
    /// a focused link counts by its text block.
    /// </summary>
    private static bool IsInDiscarded(IInputElement? focused, IEnumerable<Control> discarded)
    {
        var visual = focused is LinkFocusTarget target ? target.TextBlock : focused as Visual;
        if (visual is null)
            return false;
        var set = discarded.ToHashSet();
        // The element counts as discarded when it or any ancestor is one of the removed controls.
        return visual.GetSelfAndVisualAncestors().Any(v => v is Control c && set.Contains(c));
    }

    /// <summary>
    /// How much a block added to each per-document sequence: panel children,
    /// selection entries, link stops and targets, anchors, headings and slugs.
    /// </summary>
    private readonly record struct Counts(
        int Children, int Entries, int Stops, int Targets,
        int Anchors, int Headings, int Slugs)
    {
        public static Counts operator +(Counts a, Counts b) => new(
            a.Children + b.Children, a.Entries + b.Entries, a.Stops + b.Stops, a.Targets + b.Targets,
            a.Anchors + b.Anchors, a.Headings + b.Headings, a.Slugs + b.Slugs);

        public static Counts operator -(Counts a, Counts b) => new(
            a.Children - b.Children, a.Entries - b.Entries, a.Stops - b.Stops, a.Targets - b.Targets,
            a.Anchors - b.Anchors, a.Headings - b.Headings, a.Slugs - b.Slugs);
    }

    /// <summary>
    /// What is known about one written block: its type and span, whether it
    /// was still open or rendered provisionally, and what it added.
    /// </summary>
    /// <param name="Tail">
    /// Set when this block was written as a shell with its children in their
    /// own panel, so an update can resume inside it instead of discarding it.
    /// </param>
    private readonly record struct BlockRecord(
        Type BlockType, int SpanStart, int SpanEnd, bool WasOpen, bool WasProvisional, Counts Counts,
        GrowingTail? Tail = null);

    private sealed record GrowingTail(
        IGrowingBlockRenderer Renderer, object Key, Panel Panel, Counts Shell, List<BlockRecord> Children);
}
