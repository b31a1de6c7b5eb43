/*
 * Presents a control implementing IFoldButton through Avalonia's expand/collapse pattern, mapping
 * IsExpanded to the state, Toggle to the commands and AccessibleName to the name.
 */
using Avalonia.Automation.Peers;
using Avalonia.Automation.Provider;

namespace MarkView.Avalonia.Automation;

/// <summary>
/// Exposes a fold button to assistive technology as an expand/collapse control.
/// </summary>
internal sealed class FoldButtonAutomationPeer : ControlAutomationPeer, IExpandCollapseProvider
{
    private readonly IFoldButton _button;

    /// <summary>
    /// The cast throws when the owner is not an IFoldButton.
    /// </summary>
    public FoldButtonAutomationPeer(Control owner) : base(owner) => _button = (IFoldButton)owner;

    public ExpandCollapseState ExpandCollapseState => _button.IsExpanded ? ExpandCollapseState.Expanded : ExpandCollapseState.Collapsed;

    public bool ShowsMenu => false;

    public void Expand()
    {
        // Toggle flips the state, so Expand and Collapse check it first, and repeating either call
        // changes nothing.
        if (!_button.IsExpanded) _button.Toggle();
    }

    public void Collapse()
    {
        if (_button.IsExpanded) _button.Toggle();
    }

    protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Button;

    protected override string? GetNameCore() => _button.AccessibleName;
}
