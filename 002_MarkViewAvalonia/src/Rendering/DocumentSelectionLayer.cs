using Avalonia.Controls;
using Markdig.Syntax;

namespace MarkView.Avalonia.Rendering;

/// <summary>
/// One selectable text unit of the document, at its offsets in the document's plain text.
/// </summary>
internal sealed class IndexEntry
{
    public required Control Element { get; init; }

    public TextBlock? TextBlock => Element as TextBlock;

    public required int AbsStart { get; init; }

    public int AbsEnd => AbsStart + PlainText.Length;

    public required string PlainText { get; init; }

    /// <summary>
    /// The copy text of embedded controls, by their character index; 0 for a control that carries one.
    /// </summary>
    public IReadOnlyDictionary<int, string>? EmbeddedText { get; init; }

    public Block? TopLevelBlock { get; init; }

    /// <summary>
    /// A list item's marker.
    /// </summary>
    public bool IsMarker { get; init; }
}

/// <summary>
/// The document's selectable text, in reading order: one entry a text block.
/// </summary>
internal sealed class DocumentSelectionLayer
{
    private readonly List<IndexEntry> _entries = new();

    public IReadOnlyList<IndexEntry> Entries => _entries;

    public int EntryCount => _entries.Count;

    /// <summary>
    /// The selected characters of the document's plain text, or null.
    /// </summary>
    public (int Start, int End)? SelectedRange { get; set; }

    /// <summary>
    /// Whether the entry is hidden under a fold.
    /// </summary>
    public bool IsHidden(IndexEntry entry) => entry.Element.GetSelfAndVisualAncestors().OfType<Control>().Any(control => !control.IsVisible);

    public void Add(Control element, string plainText, Block? topLevelBlock, bool isMarker = false,
        IReadOnlyDictionary<int, string>? embeddedText = null) =>
        _entries.Add(new IndexEntry
        {
            Element = element, PlainText = plainText, TopLevelBlock = topLevelBlock, IsMarker = isMarker, EmbeddedText = embeddedText,
            // One separator between entries.
            AbsStart = _entries.Count == 0 ? 0 : _entries[^1].AbsEnd + 1
        });

    public void TruncateTo(int count) => _entries.RemoveRange(count, _entries.Count - count);
}
