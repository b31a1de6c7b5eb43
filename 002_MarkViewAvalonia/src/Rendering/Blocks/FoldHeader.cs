using Avalonia.Automation;
using Avalonia.Automation.Peers;
using MarkView.Avalonia.Automation;

namespace MarkView.Avalonia.Rendering.Blocks;

// The header is an inline-built TextBlock because the summary carries parsed inlines, which a
// template-based Button cannot host; the automation peer carries the button shape instead.
internal sealed class FoldHeader : StyledInlinesTextBlock, IFoldButton
{
    /// <summary>
    /// Must be set before any member below is used; they dereference it with the null-forgiving
    /// operator and throw otherwise.
    /// </summary>
    internal CollapsibleAlert? Fold { get; set; }

    public bool IsExpanded => Fold!.IsExpanded;

    /// <summary>
    /// Reuses the border's automation name so the button and its group announce the same text.
    /// </summary>
    public string? AccessibleName => AutomationProperties.GetName(Fold!.Border);

    public void Toggle() => Fold!.Toggle();

    protected override AutomationPeer OnCreateAutomationPeer() => new FoldButtonAutomationPeer(this);
}
