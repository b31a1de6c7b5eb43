using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Input;
using MarkView.Avalonia.Rendering.Inlines;

namespace MarkView.Avalonia.Rendering;

/// <summary>
/// A link inside a text block as a keyboard tab stop: Enter activates it.
/// </summary>
internal sealed class LinkFocusTarget : Control
{
    public LinkFocusTarget(TextBlock textBlock, MarkdownHyperlink link)
    {
        TextBlock = textBlock;
        Link = link;
        Focusable = true;
    }

    public TextBlock TextBlock { get; }

    public MarkdownHyperlink Link { get; }
}

/// <summary>
/// The document's links, as keyboard tab stops, and its anchor targets.
/// </summary>
internal sealed class LinkFocusLayer
{
    private readonly Action<MarkdownHyperlink> _activateLink;
    private readonly List<LinkFocusTarget> _stops = new();
    private readonly List<Control> _targets = new();

    public LinkFocusLayer(Action<MarkdownHyperlink> activateLink) => _activateLink = activateLink;

    public int StopCount => _stops.Count;

    public int TargetCount => _targets.Count;

    public IReadOnlyList<LinkFocusTarget> Stops => _stops;

    /// <summary>
    /// Takes the links of the text blocks in <paramref name="control"/> as stops, and the controls
    /// with a name as anchor targets.
    /// </summary>
    public void Collect(Control control)
    {
        foreach (var visual in control.GetSelfAndVisualDescendants().Prepend(control).Distinct().OfType<Control>())
        {
            if (!string.IsNullOrEmpty(visual.Name)) _targets.Add(visual);
            if (visual is not TextBlock { Inlines: { } inlines } textBlock) continue;
            foreach (var link in Links(inlines)) _stops.Add(new LinkFocusTarget(textBlock, link));
        }
    }

    private static IEnumerable<MarkdownHyperlink> Links(InlineCollection inlines) =>
        inlines.SelectMany(inline => inline switch
        {
            MarkdownHyperlink link => [link],
            Span span => Links(span.Inlines),
            _ => []
        });

    public void Activate(LinkFocusTarget target) => _activateLink(target.Link);

    public void TruncateTo(int stops, int targets)
    {
        _stops.RemoveRange(stops, _stops.Count - stops);
        _targets.RemoveRange(targets, _targets.Count - targets);
    }
}
