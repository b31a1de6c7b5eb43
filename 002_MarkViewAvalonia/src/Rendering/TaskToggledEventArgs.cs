/*
 * Routed event arguments that carry a task's new checked state together with its source start,
 * source length and line, all set once through the constructor.
 */
using Avalonia.Interactivity;

namespace MarkView.Avalonia.Rendering;

/// <summary>
/// Event args for task-toggled notifications.
/// </summary>
public sealed class TaskToggledEventArgs : RoutedEventArgs
{
    public TaskToggledEventArgs(bool isChecked, int sourceStart, int sourceLength, int line)
    {
        IsChecked = isChecked;
        SourceStart = sourceStart;
        SourceLength = sourceLength;
        Line = line;
    }

    public bool IsChecked { get; }
    public int SourceStart { get; }
    public int SourceLength { get; }
    public int Line { get; }
}
