using Avalonia.Interactivity;

namespace MarkView.Avalonia;

/// <summary>Provides selection activity information for a Markdown viewer.</summary>
public sealed class MarkdownSelectionChangedEventArgs : RoutedEventArgs
{
    /// <summary>Gets a value indicating whether selection activity is ongoing rather than complete.</summary>
    public bool IsSelecting { get; init; }
}
