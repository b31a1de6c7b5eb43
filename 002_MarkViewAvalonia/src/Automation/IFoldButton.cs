namespace MarkView.Avalonia.Automation;

/// <summary>
/// Common shape of the fold/unfold button types.
/// </summary>
internal interface IFoldButton
{
    /// <summary>
    /// Reports the fold state that Toggle flips.
    /// </summary>
    bool IsExpanded { get; }

    string AccessibleName { get; }

    /// <summary>
    /// Flips IsExpanded between its two states.
    /// </summary>
    void Toggle();
}
