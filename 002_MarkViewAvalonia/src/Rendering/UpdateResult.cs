namespace MarkView.Avalonia.Rendering;

/// <summary>
/// What an update of a live document kept: how many leading top-level blocks, whether the
/// headings changed, and whether the focused element was discarded.
/// </summary>
internal readonly record struct UpdateResult(int Kept, bool HeadingsChanged, bool FocusLost);
